/*
 * Code-behind for the MoBiLEAxess app view; the constructor only builds its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.MoBiLEAxess
{
    /// <summary>
    /// Interaction logic for AppMoBiLEAxessView.xaml
    /// </summary>
    public partial class AppMoBiLEAxessView : UserControl
    {
        public AppMoBiLEAxessView()
        {
            InitializeComponent();
        }
    }
}
