/*
 * Code-behind for the access manager's read point add/edit view; the constructor only builds the
 * XAML tree via InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.AccessManager
{
    /// <summary>
    /// Interaction logic for WindowAccessManagerAddEditReadPointView.xaml
    /// </summary>
    public partial class WindowAccessManagerAddEditReadPointView : UserControl
    {
        public WindowAccessManagerAddEditReadPointView()
        {
            InitializeComponent();
        }
    }
}
