/*
 * Code-behind for the secure connection view; its constructor only builds its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowSecureConnectionView.xaml
    /// </summary>
    public partial class WindowSecureConnectionView : UserControl
    {
        public WindowSecureConnectionView()
        {
            InitializeComponent();
        }
    }
}
