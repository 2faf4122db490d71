/*
 * Expert settings tab code-behind; the constructor only builds its XAML layout.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    public partial class TabExpertSettings1View : UserControl
    {
        public TabExpertSettings1View()
        {
            InitializeComponent();
        }
    }
}
