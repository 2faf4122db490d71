using System;
using System.Linq;
using System.Text;

namespace ReaderStartV3.Classes
{
    /// <summary>Conversions between tag data (bytes, Gen2 words) and text.</summary>
    public static class DataToString
    {
        /// <summary>The first <paramref name="size"/> bytes of <paramref name="data"/> as text in the given format.</summary>
        public static string Format(uint size, byte[] data, BlockFormat format)
        {
            var bytes = data.Take((int)size);

            switch (format)
            {
                case BlockFormat.ASCII:
                    return new string(bytes.Select(b => b >= 0x20 && b < 0x7F ? (char)b : '.').ToArray());

                case BlockFormat.DEC:
                    return string.Join(" ", bytes.Select(b => b.ToString()));

                case BlockFormat.BIN:
                    return string.Join(" ", bytes.Select(b => Convert.ToString(b, 2).PadLeft(8, '0')));

                case BlockFormat.OCT:
                    return string.Join(" ", bytes.Select(b => Convert.ToString(b, 8).PadLeft(3, '0')));

                default:
                    return string.Join(" ", bytes.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>A hex text ("0A1B", "0A 1B") as bytes.</summary>
        public static byte[] DataStringHexToData(string hex)
        {
            return Convert.FromHexString(hex.Replace(" ", string.Empty));
        }

        /// <summary>A text as its ASCII bytes.</summary>
        public static byte[] ConvertStringToByteArray(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        /// <summary>Bytes as Gen2 words, two bytes per word, high byte first; an odd last byte fills the high byte.</summary>
        public static ushort[] ToUShort(this byte[] data)
        {
            var words = new ushort[(data.Length + 1) / 2];

            for (var i = 0; i < data.Length; i++)
                words[i / 2] |= (ushort)(data[i] << (i % 2 == 0 ? 8 : 0));

            return words;
        }
    }
}
