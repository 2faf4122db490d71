using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for TabRSSILEDBarView.xaml
    /// </summary>
    public partial class TabRSSILEDBarView : UserControl
    {
        public TabRSSILEDBarView()
        {
            InitializeComponent();
        }
    }
}
