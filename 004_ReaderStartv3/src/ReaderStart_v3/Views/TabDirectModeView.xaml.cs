using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for TabDirectModeView.xaml
    /// </summary>
    public partial class TabDirectModeView : UserControl
    {
        public TabDirectModeView()
        {
            // Loads the elements declared in TabDirectModeView.xaml; without this call the tab
            // shows nothing.
            InitializeComponent();
        }
    }
}
