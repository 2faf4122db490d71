/*
 * Code-behind for a MahApps Metro dialog whose content is defined entirely in its paired XAML
 * markup.
 */
using MahApps.Metro.Controls.Dialogs;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowSetReaderToFactoryDefaultsView.xaml
    /// </summary>
    public partial class WindowSetReaderToFactoryDefaultsView : BaseMetroDialog
    {
        public WindowSetReaderToFactoryDefaultsView()
        {
            // Loads the XAML-declared controls; without this call the dialog would show no
            // content.
            InitializeComponent();
        }        
    }
}
