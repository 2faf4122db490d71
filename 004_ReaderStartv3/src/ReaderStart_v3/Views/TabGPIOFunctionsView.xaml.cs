/*
 * GPIO functions tab code-behind; the constructor only builds its XAML.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    public partial class TabGPIOFunctionsView : UserControl
    {
        public TabGPIOFunctionsView()
        {
            InitializeComponent();
        }
    }
}
