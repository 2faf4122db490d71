using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowLicenseView.xaml
    /// </summary>
    public partial class WindowLicenseView : UserControl
    {
        public WindowLicenseView()
        {
            InitializeComponent();
        }
    }
}
