/*
 * LED tab code-behind; the constructor only calls InitializeComponent here.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    public partial class TabLEDView : UserControl
    {
        public TabLEDView()
        {
            InitializeComponent();
        }
    }
}
