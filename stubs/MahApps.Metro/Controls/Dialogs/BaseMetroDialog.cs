// Stands in for MahApps.Metro.Controls.Dialogs.BaseMetroDialog and CustomDialog (MahApps.Metro 1.x, not served here):
// the base of the program's dialog views, a content control with a title above its content.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public abstract class BaseMetroDialog : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(BaseMetroDialog), new PropertyMetadata(default(string)));

        static BaseMetroDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseMetroDialog), new FrameworkPropertyMetadata(typeof(BaseMetroDialog)));
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }

    public class CustomDialog : BaseMetroDialog
    {
    }
}
