/*
 * Code-behind for the access manager's tag user group add/edit view; the constructor just calls
 * InitializeComponent to build the XAML.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.AccessManager
{
    /// <summary>
    /// Interaction logic for WindowAccessManagerAddEditTagUserGroupView.xaml
    /// </summary>
    public partial class WindowAccessManagerAddEditTagUserGroupView : UserControl
    {
        public WindowAccessManagerAddEditTagUserGroupView()
        {
            InitializeComponent();
        }
    }
}
