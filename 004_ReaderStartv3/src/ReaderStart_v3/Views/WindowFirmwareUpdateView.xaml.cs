/*
 * Code-behind for the firmware update view; its constructor just builds the declared XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowFirmwareUpdateView.xaml
    /// </summary>
    public partial class WindowFirmwareUpdateView : UserControl
    {
        public WindowFirmwareUpdateView()
        {
            InitializeComponent();
        }
    }
}
