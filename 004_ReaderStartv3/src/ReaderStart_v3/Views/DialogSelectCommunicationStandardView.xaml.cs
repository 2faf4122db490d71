/*
 * Code-behind for the dialog that selects a communication standard; the constructor only builds
 * its XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for DialogSelectCommunicationStandardView.xaml
    /// </summary>
    public partial class DialogSelectCommunicationStandardView : UserControl
    {
        public DialogSelectCommunicationStandardView()
        {
            InitializeComponent();
        }
    }
}
