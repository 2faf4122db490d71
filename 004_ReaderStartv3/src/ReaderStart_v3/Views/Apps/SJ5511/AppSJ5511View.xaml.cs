using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.SJ5511
{
    /// <summary>
    /// Interaction logic for AppSJ5511View.xaml
    /// </summary>
    public partial class AppSJ5511View : UserControl
    {
        public AppSJ5511View()
        {
            InitializeComponent();
        }
    }
}
