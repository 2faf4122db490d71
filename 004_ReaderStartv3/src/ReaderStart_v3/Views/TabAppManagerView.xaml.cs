using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for TabAppManagerView.xaml
    /// </summary>
    public partial class TabAppManagerView : UserControl
    {
        public TabAppManagerView()
        {
            InitializeComponent();
        }
    }
}
