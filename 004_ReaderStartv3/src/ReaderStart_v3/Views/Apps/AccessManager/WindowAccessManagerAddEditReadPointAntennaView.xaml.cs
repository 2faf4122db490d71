/*
 * Code-behind for the access manager's read point antenna add/edit view; the constructor just
 * builds the declared XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.AccessManager
{
    /// <summary>
    /// Interaction logic for WindowAccessManagerAddEditReadPointAntennaView.xaml
    /// </summary>
    public partial class WindowAccessManagerAddEditReadPointAntennaView : UserControl
    {
        public WindowAccessManagerAddEditReadPointAntennaView()
        {
            InitializeComponent();
        }
    }
}
