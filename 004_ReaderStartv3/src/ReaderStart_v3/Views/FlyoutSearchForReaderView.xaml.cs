/*
 * Code-behind for the search-for-reader flyout; the constructor only calls InitializeComponent to
 * build the XAML.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for FlyoutSearchForReaderView.xaml
    /// </summary>
    public partial class FlyoutSearchForReaderView : UserControl
    {
        public FlyoutSearchForReaderView()
        {
            InitializeComponent();
        }
    }
}
