/*
 * Code-behind for the Linux module firmware update view; the constructor only builds its XAML via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowFirmwareUpdateLinuxModuleView.xaml
    /// </summary>
    public partial class WindowFirmwareUpdateLinuxModuleView : UserControl
    {
        public WindowFirmwareUpdateLinuxModuleView()
        {
            InitializeComponent();
        }
    }
}
