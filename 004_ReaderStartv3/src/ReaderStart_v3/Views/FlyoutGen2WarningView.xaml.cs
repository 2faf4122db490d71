using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for FlyoutGen2WarningView.xaml
    /// </summary>
    public partial class FlyoutGen2WarningView : UserControl
    {
        public FlyoutGen2WarningView()
        {
            InitializeComponent();
        }
    }
}
