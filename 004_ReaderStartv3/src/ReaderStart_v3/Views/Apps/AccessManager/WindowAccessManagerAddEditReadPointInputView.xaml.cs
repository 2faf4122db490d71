/*
 * Code-behind for the access manager's read point input add/edit view; its constructor only calls
 * InitializeComponent to load the XAML.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.AccessManager
{
    /// <summary>
    /// Interaction logic for WindowAccessManagerAddEditReadPointInputView.xaml
    /// </summary>
    public partial class WindowAccessManagerAddEditReadPointInputView : UserControl
    {
        public WindowAccessManagerAddEditReadPointInputView()
        {
            InitializeComponent();
        }
    }
}
