/*
 * Code-behind for the Linux module NTP settings view; the constructor only builds its XAML via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowLinuxModuleNTPSettingsView.xaml
    /// </summary>
    public partial class WindowLinuxModuleNTPSettingsView : UserControl
    {
        public WindowLinuxModuleNTPSettingsView()
        {
            InitializeComponent();
        }
    }
}
