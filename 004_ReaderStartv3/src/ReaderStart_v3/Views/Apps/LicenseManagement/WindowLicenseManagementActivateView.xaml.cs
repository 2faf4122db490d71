/*
 * Code-behind for the license management activation view; its constructor only calls
 * InitializeComponent to build the XAML layout.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.LicenseManagement
{
    /// <summary>
    /// Interaction logic for WindowLicenseManagementActivateView.xaml
    /// </summary>
    public partial class WindowLicenseManagementActivateView : UserControl
    {
        public WindowLicenseManagementActivateView()
        {
            InitializeComponent();
        }
    }
}
