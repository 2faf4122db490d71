/*
 * Code-behind for the MoBiLEAxess device add/edit/delete view; it has no logic beyond building its
 * XAML in the constructor.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.MoBiLEAxess
{
    /// <summary>
    /// Interaction logic for MoBiLEAxessAddEditDeleteDeviceView.xaml
    /// </summary>
    public partial class MoBiLEAxessAddEditDeleteDeviceView : UserControl
    {
        public MoBiLEAxessAddEditDeleteDeviceView()
        {
            InitializeComponent();
        }
    }
}
