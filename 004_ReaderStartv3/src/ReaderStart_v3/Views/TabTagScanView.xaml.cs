/*
 * Tag scan tab code-behind; once loaded, it hands its own DataContext to the RSSISeries and
 * PhaseSeries elements so their bindings resolve against the tab's view model.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for TabTagScanView.xaml
    /// </summary>
    public partial class TabTagScanView : UserControl
    {
        public TabTagScanView()
        {
            InitializeComponent();
            Loaded += (sender, e) => RSSISeries.DataContext = PhaseSeries.DataContext = DataContext;
        }
    }
}
