using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for TabSpectralScanView.xaml
    /// </summary>
    public partial class TabSpectralScanView : UserControl
    {
        public TabSpectralScanView()
        {
            InitializeComponent();
        }
    }
}
