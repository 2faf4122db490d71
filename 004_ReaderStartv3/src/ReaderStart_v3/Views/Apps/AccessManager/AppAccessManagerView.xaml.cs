/*
 * Code-behind for the access manager app view; the constructor only builds its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.AccessManager
{
    /// <summary>
    /// Interaction logic for AppAccessManagerView.xaml
    /// </summary>
    public partial class AppAccessManagerView : UserControl
    {
        public AppAccessManagerView()
        {
            InitializeComponent();
        }
    }
}
