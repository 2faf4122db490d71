using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.ProfinetIO
{
    /// <summary>
    /// Interaction logic for AppProfinetIOView.xaml
    /// </summary>
    public partial class AppProfinetIOView : UserControl
    {
        public AppProfinetIOView()
        {
            InitializeComponent();
        }
    }
}
