/*
 * Converts between hex strings and byte or ushort lists through string extension methods, plus
 * list and array methods that format values back to hex. Parsing first checks the whole string
 * against HexStringRegex, pads it on the left to whole bytes or words, then reads fixed-width
 * chunks from the left. The optional reverse flag and the minimum word count are applied to the
 * parsed list afterwards. Formatting always pads each value to its full width in uppercase, so
 * parsing "abc" as words and formatting the result gives "0ABC".
 */
using RRU4DotNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace ReaderHelperClass
{
    public static class ReaderHelper
    {
        /// <summary>
        /// The anchors and the + mean the whole string must be one or more hex digits. Null, empty
        /// strings, "0x" prefixes, spaces and separators all fail the check, and the parsers then
        /// return an empty list.
        /// </summary>
        public static readonly Regex HexStringRegex = new Regex("^[0-9a-fA-F]+$");

        /// <summary>
        /// Parses in the order the digits are written, with no reversing.
        /// </summary>
        public static List<byte> HexToByteList(this string input)
        {
            return HexToByteList(input, false);
        }

        /// <summary>
        /// An extension method to convert a hex-based string into byte list 
        /// </summary>
        /// <param name="input">hex-based string</param>
        /// <param name="reverseList">the reverse of list is required</param>
        /// <returns>byte list</returns>
        public static List<byte> HexToByteList(this string input, bool reverseList)
        {
            // An input that fails validation skips the parse, so the caller still gets this empty
            // list, reversed or not.
            List<byte> list = new List<byte>();

            if (input != null && HexStringRegex.IsMatch(input))
            {
                // This rounds the length up to an even number: "ABC" has length 3, (3+1)/2*2 = 4,
                // so it becomes "0ABC" and yields [0x0A, 0xBC].
                input = input.PadLeft((input.Length + 2 - 1) / 2 * 2, '0');

                while (input.Length > 0)
                {
                    // The regex check has already passed, so each two-character chunk parses; the
                    // chunk is removed afterwards so the loop ends once the string is empty.
                    if (Byte.TryParse(input.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out byte result))
                    {
                        list.Add(result);
                    }
                    input = input.Remove(0, 2);
                }
            }
            if (reverseList == true)
            {
                // With reversal, "0ABC" gives [0xBC, 0x0A] instead.
                list.Reverse();
            }
            return list;
        }
        public static List<ushort> HexToUshortList(this string input)
        {
            return HexToUshortList(input, false);
        }
        /// <summary>
        /// padding left with 0 if number of words in input are less than count
        /// </summary>
        /// <param name="input"></param>
        /// <param name="count"></param>
        /// <returns>list with minimal words, specified by count</returns>
        public static List<ushort> HexToUshortList(this string input, byte count)
        {
            // Fills leading zero words up to count without reversing, e.g. "1" with count 2 gives
            // [0x0000, 0x0001].
            return HexToUshortList(input, false, count);
        }
        public static List<ushort> HexToUshortList(this string input, bool reverseList)
        {
            return HexToUshortList(input, reverseList, 0);
        }
        /// <summary>
        /// An extension method to convert a hex-based string into Ushort list
        /// </summary>
        /// <param name="input">hex-based string</param>
        /// <param name="reverseList">the reverse of list is required</param>
        /// <returns>ushort list</returns>
        public static List<ushort> HexToUshortList(this string input, bool reverseList, byte count)
        {
            List<ushort> list = new List<ushort>();

            if (input != null && HexStringRegex.IsMatch(input))
            {
                // This rounds up to a multiple of four digits: "12345" has length 5, (5+3)/4*4 =
                // 8, so it becomes "00012345" and yields [0x0001, 0x2345].
                input = input.PadLeft((input.Length + 4 - 1) / 4 * 4, '0');

                while (input.Length > 0)
                {
                    if (UInt16.TryParse(input.Substring(0, 4), System.Globalization.NumberStyles.HexNumber, null, out ushort result))
                    {
                        list.Add(result);
                    }
                    input = input.Remove(0, 4);
                }
            }

            // Zero words are inserted at the front before any reversal, so with reverseList they
            // end up at the back. Input that failed validation produces count zero words. Because
            // count is a byte, at most 255 words are guaranteed.
            while (list.Count < count)
            {
                list.Insert(0, 0);
            }
            if (reverseList == true)
            {
                list.Reverse();
            }
            return new List<ushort>(list);
        }
        public static string ByteListToHex(this List<byte> list)
        {
            return ByteListToHex(list, null);
        }
        public static string ByteListToHex(this List<byte> list, string separator)
        {
            return ByteListToHex(list, separator, false);
        }
        public static string ByteListToHex(this List<byte> list, string separator, bool reverseList)
        {
            if (reverseList == true)
            {
                // The list is copied first so that reversing it leaves the caller's list
                // unchanged.
                list = new List<byte>(list);
                list.Reverse();
            }
            // String.Join treats a null separator as empty, so [0x0A, 0xBC] with no separator
            // gives "0ABC", and with "-" gives "0A-BC".
            return String.Join(separator, list.Select(c => c.ToString("X2")));
        }
        public static string UshortListToHex(this List<ushort> list)
        {
            return UshortListToHex(list, null);
        }
        public static string UshortListToHex(this List<ushort> list, string separator)
        {
            return UshortListToHex(list, separator, false);
        }
        public static string UshortArrayToHex(this ushort[] array)
        {
            return array.UshortArrayToHex(null);
        }
        public static string UshortArrayToHex(this ushort[] array, string separator)
        {
            // The array is wrapped in a new list, so the caller's array is never reordered, and
            // the values are formatted in array order.
            return (new List<ushort>(array)).UshortListToHex(separator);
        }
        public static string UshortListToHex(this List<ushort> list, string separator, bool reverseList)
        {
            if (reverseList == true)
            {
                list = new List<ushort>(list);
                list.Reverse();
            }
            // "X4" always gives four uppercase digits, so 0x1 is written as "0001".
            return String.Join(separator, list.Select(c => c.ToString("X4")));
        }
    }
}
