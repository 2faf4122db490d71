using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.CrossTalk
{
    /// <summary>
    /// Interaction logic for AppCrossTalkView.xaml
    /// </summary>
    public partial class AppCrossTalkView : UserControl
    {
        public AppCrossTalkView()
        {
            InitializeComponent();
        }
    }
}
