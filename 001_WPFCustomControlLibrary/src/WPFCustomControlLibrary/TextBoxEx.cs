using System.Windows.Controls;

namespace WPFCustomControlLibrary
{
    /// <summary>The text box of NumericUpDown's template; NumericUpDown steps its value with the mouse wheel only over a TextBoxEx.</summary>
    public class TextBoxEx : TextBox
    {
    }
}
