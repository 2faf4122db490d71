using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowInstallAppView.xaml
    /// </summary>
    public partial class WindowInstallAppView : UserControl
    {
        public WindowInstallAppView()
        {
            InitializeComponent();
        }
    }
}
