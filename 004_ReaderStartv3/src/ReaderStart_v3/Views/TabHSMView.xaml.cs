using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for TabHSMView.xaml
    /// </summary>
    public partial class TabHSMView : UserControl
    {
        public TabHSMView()
        {
            // Loads the elements declared in TabHSMView.xaml; without this call the tab shows
            // nothing.
            InitializeComponent();
        }
    }
}
