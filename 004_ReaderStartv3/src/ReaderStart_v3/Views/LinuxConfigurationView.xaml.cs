using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for LinuxConfigurationView.xaml: an interface of the Linux module (LinuxConfigurationClass),
    /// shown by the connection tab for the selected entry of GlobalReader.LinuxModuleConfigurations
    /// </summary>
    public partial class LinuxConfigurationView : UserControl
    {
        public LinuxConfigurationView()
        {
            InitializeComponent();
        }
    }
}
