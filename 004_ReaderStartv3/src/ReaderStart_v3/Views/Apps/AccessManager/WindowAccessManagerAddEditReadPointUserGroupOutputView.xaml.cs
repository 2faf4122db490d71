/*
 * Code-behind for the access manager's read point user group output add/edit view; it holds no
 * logic beyond building its XAML.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.AccessManager
{
    /// <summary>
    /// Interaction logic for WindowAccessManagerAddEditReadPointUserGroupOutputView.xaml
    /// </summary>
    public partial class WindowAccessManagerAddEditReadPointUserGroupOutputView : UserControl
    {
        public WindowAccessManagerAddEditReadPointUserGroupOutputView()
        {
            InitializeComponent();
        }
    }
}
