using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace ReaderStartV3.Converter
{
    /// <summary>
    /// Shows a tag's memory content, given as a hex string (e.g. TagClass.EPCAsString), as text in the coding named by the
    /// converter parameter: "UTF8", or "ISO17367" (the 6-bit coding of ISO/IEC 15962, which ends at the EOT code)
    /// </summary>
    public class HexStringToTextConverter : IValueConverter
    {
        private const int SixBitEOT = 0x21;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string hex))
            {
                return null;
            }

            var bytes = Enumerable.Range(0, hex.Length / 2).Select(i => System.Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            if ((string)parameter == "ISO17367")
            {
                var text = new StringBuilder();
                for (var bit = 0; bit + 6 <= bytes.Length * 8; bit += 6)
                {
                    var code = Enumerable.Range(bit, 6).Aggregate(0, (c, b) => (c << 1) | ((bytes[b / 8] >> (7 - b % 8)) & 1));
                    if (code == SixBitEOT)
                    {
                        break;
                    }
                    // 6-bit codes 0x00..0x1F stand for '@'..'_', 0x20..0x3F for themselves
                    text.Append((char)(code < 0x20 ? code + 0x40 : code));
                }
                return text.ToString();
            }

            return Encoding.UTF8.GetString(bytes).TrimEnd('\0');
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
