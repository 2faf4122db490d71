/*
 * Defines a MahApps Metro dialog that adds one dependency property, DialogLeft, which holds any
 * object and defaults to null.
 */
using MahApps.Metro.Controls.Dialogs;
using System.Windows;

namespace ReaderStartV3.Classes
{
    public class IconDialog : BaseMetroDialog
    {
        public static readonly DependencyProperty DialogLeftProperty = DependencyProperty.Register(
            nameof(DialogLeft), typeof(object), typeof(IconDialog), new PropertyMetadata(default(object)));

        public object DialogLeft
        {
            // The wrapper goes only through GetValue and SetValue, so values set by bindings or
            // styles are the ones read here.
            get { return GetValue(DialogLeftProperty); }
            set { SetValue(DialogLeftProperty, value); }
        }
    }
}
