/*
 * Code-behind for the access manager's add/edit output view; the constructor only calls
 * InitializeComponent to build the XAML layout.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.AccessManager
{
    /// <summary>
    /// Interaction logic for WindowAccessManagerAddEditOutputView.xaml
    /// </summary>
    public partial class WindowAccessManagerAddEditOutputView : UserControl
    {
        public WindowAccessManagerAddEditOutputView()
        {
            InitializeComponent();
        }
    }
}
