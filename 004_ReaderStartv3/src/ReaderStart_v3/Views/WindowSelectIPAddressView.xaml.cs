/*
 * Code-behind for the IP address selection view; the constructor only calls InitializeComponent to
 * load the XAML.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowSelectIPAddressView.xaml
    /// </summary>
    public partial class WindowSelectIPAddressView : UserControl
    {
        public WindowSelectIPAddressView()
        {
            InitializeComponent();
        }
    }
}
