/*
 * Code-behind for the access manager's user group add/edit view; it contains no logic except
 * building its XAML in the constructor.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.AccessManager
{
    /// <summary>
    /// Interaction logic for WindowAccessManagerAddEditUserGroupView.xaml
    /// </summary>
    public partial class WindowAccessManagerAddEditUserGroupView : UserControl
    {
        public WindowAccessManagerAddEditUserGroupView()
        {
            InitializeComponent();
        }
    }
}
