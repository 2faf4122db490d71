/*
 * Code-behind for the TorvozoEthernet priority add/edit view; the constructor only calls
 * InitializeComponent to build the XAML layout.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.TorvozoEthernet
{
    /// <summary>
    /// Interaction logic for AppTorvozoEthernetAddEditPriorityView.xaml
    /// </summary>
    public partial class AppTorvozoEthernetAddEditPriorityView : UserControl
    {
        public AppTorvozoEthernetAddEditPriorityView()
        {
            InitializeComponent();
        }
    }
}
