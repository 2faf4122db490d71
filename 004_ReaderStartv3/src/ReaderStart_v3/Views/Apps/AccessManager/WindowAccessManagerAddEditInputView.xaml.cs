/*
 * Code-behind for the access manager's add/edit input view; it has no logic beyond building its
 * XAML tree in the constructor.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.AccessManager
{
    /// <summary>
    /// Interaction logic for WindowAccessManagerAddEditInputView.xaml
    /// </summary>
    public partial class WindowAccessManagerAddEditInputView : UserControl
    {
        public WindowAccessManagerAddEditInputView()
        {
            InitializeComponent();
        }
    }
}
