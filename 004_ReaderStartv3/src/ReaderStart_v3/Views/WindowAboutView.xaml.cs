using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowAboutView.xaml
    /// </summary>
    public partial class WindowAboutView : UserControl
    {
        public WindowAboutView()
        {
            InitializeComponent();
        }
    }
}
