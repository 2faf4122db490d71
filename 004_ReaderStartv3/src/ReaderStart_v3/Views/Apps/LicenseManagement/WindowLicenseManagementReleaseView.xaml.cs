/*
 * Code-behind for the license management release view; the constructor just builds the declared
 * XAML tree via InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.LicenseManagement
{
    /// <summary>
    /// Interaction logic for WindowLicenseManagementReleaseView.xaml
    /// </summary>
    public partial class WindowLicenseManagementReleaseView : UserControl
    {
        public WindowLicenseManagementReleaseView()
        {
            InitializeComponent();
        }
    }
}
