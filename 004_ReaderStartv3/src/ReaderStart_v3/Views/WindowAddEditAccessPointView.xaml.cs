/*
 * Code-behind for the access point add/edit view; the constructor only calls InitializeComponent
 * to build the XAML.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowAddEditAccessPointView.xaml
    /// </summary>
    public partial class WindowAddEditAccessPointView : UserControl
    {
        public WindowAddEditAccessPointView()
        {
            InitializeComponent();
        }
    }
}
