/*
 * Shows a byte array as comma-separated numbers. Any other value, or an empty array, gives an
 * empty string, and converting back throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ReaderStartV3.Converter
{
    internal class ProfileListToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = string.Empty;
            if (value is byte[] items)
            {
                str = items.Aggregate(str, (string total, byte current) => $"{total}{current}, ");
                // Strips the trailing separator left after the last item, so bytes 1, 2, 3 give
                // "1, 2, 3".
                str = str.TrimEnd(", ".ToCharArray());
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
