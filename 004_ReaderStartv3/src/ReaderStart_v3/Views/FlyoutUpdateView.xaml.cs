using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for FlyoutUpdateView.xaml
    /// </summary>
    public partial class FlyoutUpdateView : UserControl
    {
        public FlyoutUpdateView()
        {
            InitializeComponent();
        }
    }
}
