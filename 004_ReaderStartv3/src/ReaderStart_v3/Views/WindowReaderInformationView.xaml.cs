/*
 * Code-behind for the reader information view; the constructor only builds the declared XAML via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowReaderInformationView.xaml
    /// </summary>
    public partial class WindowReaderInformationView : UserControl
    {
        public WindowReaderInformationView()
        {
            InitializeComponent();
        }
    }
}
