/*
 * Code-behind for the TorvozoEthernet app view; its constructor only builds the declared XAML via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.TorvozoEthernet
{
    /// <summary>
    /// Interaction logic for AppTorvozoEthernetView.xaml
    /// </summary>
    public partial class AppTorvozoEthernetView : UserControl
    {
        public AppTorvozoEthernetView()
        {
            InitializeComponent();
        }
    }
}
