using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.Unknown
{
    /// <summary>
    /// Interaction logic for AppUnknownView.xaml
    /// </summary>
    public partial class AppUnknownView : UserControl
    {
        public AppUnknownView()
        {
            InitializeComponent();
        }
    }
}
