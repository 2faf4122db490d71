/*
 * Code-behind for the view that loads a reader configuration from a file; the constructor only
 * calls InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowLoadReaderConfigurationFromFileView.xaml
    /// </summary>
    public partial class WindowLoadReaderConfigurationFromFileView : UserControl
    {
        public WindowLoadReaderConfigurationFromFileView()
        {
            InitializeComponent();
        }
    }
}
