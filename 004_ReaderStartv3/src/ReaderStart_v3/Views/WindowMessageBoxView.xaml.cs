using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowMessageBoxView.xaml
    /// </summary>
    public partial class WindowMessageBoxView : UserControl
    {
        public WindowMessageBoxView()
        {
            InitializeComponent();
        }
    }
}
