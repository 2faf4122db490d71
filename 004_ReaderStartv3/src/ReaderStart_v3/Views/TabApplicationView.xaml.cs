/*
 * Tab view code-behind whose constructor only builds its XAML layout.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    public partial class TabApplicationView : UserControl
    {
        public TabApplicationView()
        {
            InitializeComponent();
        }
    }
}
