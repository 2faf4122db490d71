using System.Windows.Controls;

namespace ReaderStartV3.Views.Apps.TagBlower
{
    /// <summary>
    /// Interaction logic for DialogEditTextView.xaml
    /// </summary>
    public partial class DialogEditTextView : UserControl
    {
        public DialogEditTextView()
        {
            InitializeComponent();
        }
    }
}
