/*
 * Code-behind for the view that saves the reader configuration to a file; the constructor only
 * calls InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowSaveReaderConfigurationToFileView.xaml
    /// </summary>
    public partial class WindowSaveReaderConfigurationToFileView : UserControl
    {
        public WindowSaveReaderConfigurationToFileView()
        {
            InitializeComponent();
        }
    }
}
