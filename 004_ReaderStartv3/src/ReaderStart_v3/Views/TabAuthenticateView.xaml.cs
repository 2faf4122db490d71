using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for TabAuthenticateView.xaml
    /// </summary>
    public partial class TabAuthenticateView : UserControl
    {
        public TabAuthenticateView()
        {
            // Loads the elements declared in TabAuthenticateView.xaml; without this call the tab
            // shows nothing.
            InitializeComponent();
        }
    }
}
