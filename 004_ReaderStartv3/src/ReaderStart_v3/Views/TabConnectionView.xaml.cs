using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for TabConnectionView.xaml
    /// </summary>
    public partial class TabConnectionView : UserControl
    {
        public TabConnectionView()
        {
            InitializeComponent();
        }
    }
}
