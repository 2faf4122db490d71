/*
 * Code-behind for the view that imports tag user groups from a file; the constructor only builds
 * the XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.AccessManager
{
    /// <summary>
    /// Interaction logic for WindowAccessManagerImportTagUserGroupFromFileView.xaml
    /// </summary>
    public partial class WindowAccessManagerImportTagUserGroupFromFileView : UserControl
    {
        public WindowAccessManagerImportTagUserGroupFromFileView()
        {
            InitializeComponent();
        }
    }
}
