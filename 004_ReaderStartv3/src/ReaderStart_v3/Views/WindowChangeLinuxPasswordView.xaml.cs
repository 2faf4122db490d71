/*
 * Code-behind for the Linux password change view; its constructor just builds the declared XAML
 * via InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowChangeLinuxPasswordView.xaml
    /// </summary>
    public partial class WindowChangeLinuxPasswordView : UserControl
    {
        public WindowChangeLinuxPasswordView()
        {
            InitializeComponent();
        }
    }
}
