/*
 * Maps the values of a MultiBinding to a Visibility for one-way bindings only, because ConvertBack
 * throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ConverterLibrary
{
    /// <summary>Visible when every bound value is true, else Collapsed.</summary>
    public class MultiBindingAndConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Visible only if each value is a boxed true. Null, false,
            // DependencyProperty.UnsetValue or any non-bool value gives Collapsed, and an empty
            // array gives Visible, since All holds for no elements.
            return values.All(c => c is true) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
