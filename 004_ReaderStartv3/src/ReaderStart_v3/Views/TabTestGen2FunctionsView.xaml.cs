/*
 * Code-behind for the Gen2 functions test tab; the constructor only builds its XAML via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for TabTestGen2FunctionsView.xaml
    /// </summary>
    public partial class TabTestGen2FunctionsView : UserControl
    {
        public TabTestGen2FunctionsView()
        {
            InitializeComponent();
        }
    }
}
