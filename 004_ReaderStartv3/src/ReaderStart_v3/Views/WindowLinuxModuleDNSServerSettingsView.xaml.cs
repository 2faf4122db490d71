/*
 * Code-behind for the Linux module DNS server settings view; the constructor only calls
 * InitializeComponent to build the XAML.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowLinuxModuleDNSServerSettingsView.xaml
    /// </summary>
    public partial class WindowLinuxModuleDNSServerSettingsView : UserControl
    {
        public WindowLinuxModuleDNSServerSettingsView()
        {
            InitializeComponent();
        }
    }
}
