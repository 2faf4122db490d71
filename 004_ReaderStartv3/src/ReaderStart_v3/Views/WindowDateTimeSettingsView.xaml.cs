/*
 * Code-behind for the date and time settings view; the constructor only calls InitializeComponent
 * to load the XAML.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowDateTimeSettingsView.xaml
    /// </summary>
    public partial class WindowDateTimeSettingsView : UserControl
    {
        public WindowDateTimeSettingsView()
        {
            InitializeComponent();
        }
    }
}
