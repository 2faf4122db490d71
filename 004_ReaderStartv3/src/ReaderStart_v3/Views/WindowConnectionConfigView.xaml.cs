/*
 * Code-behind for the connection configuration view; the constructor only builds its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowConnectionConfigView.xaml
    /// </summary>
    public partial class WindowConnectionConfigView : UserControl
    {
        public WindowConnectionConfigView()
        {
            InitializeComponent();
        }
    }
}
