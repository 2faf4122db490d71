/*
 * Code-behind for the special edition flyout; its constructor just builds the declared XAML via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for FlyoutSpecialEditionView.xaml
    /// </summary>
    public partial class FlyoutSpecialEditionView : UserControl
    {
        public FlyoutSpecialEditionView()
        {
            InitializeComponent();
        }
    }
}
