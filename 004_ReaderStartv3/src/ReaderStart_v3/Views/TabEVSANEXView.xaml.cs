/*
 * Tab view code-behind; the constructor only calls InitializeComponent here.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    public partial class TabEVSANEXView : UserControl
    {
        public TabEVSANEXView()
        {
            InitializeComponent();
        }
    }
}
