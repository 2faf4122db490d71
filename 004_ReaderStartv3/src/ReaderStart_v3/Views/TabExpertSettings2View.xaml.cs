using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for TabExpertSettings2View.xaml
    /// </summary>
    public partial class TabExpertSettings2View : UserControl
    {
        public TabExpertSettings2View()
        {
            // Loads the elements declared in TabExpertSettings2View.xaml; without this call the
            // tab shows nothing.
            InitializeComponent();
        }
    }
}
