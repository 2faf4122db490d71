using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for TabBasicReadingView.xaml
    /// </summary>
    public partial class TabBasicReadingView : UserControl
    {
        public TabBasicReadingView()
        {
            // Loads the elements declared in TabBasicReadingView.xaml; without this call the tab
            // shows nothing.
            InitializeComponent();
        }
    }
}
