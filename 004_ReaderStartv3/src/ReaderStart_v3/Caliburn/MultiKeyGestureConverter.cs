/*
 * Parses gesture text into a MultiKeyGesture. The text is split at commas into key sequences, each
 * sequence at plus signs into trimmed parts, and each part is sorted into modifiers or keys by
 * whether the WPF modifier converter accepts it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace ReaderStartV3.Caliburn
{
    /// <summary>
    /// Converts a gesture text into a MultiKeyGesture: key sequences separated by ',', each of modifiers and keys
    /// joined by '+' (e.g. "Ctrl+Shift+S" or "Ctrl+K,Ctrl+C")
    /// </summary>
    public class MultiKeyGestureConverter : TypeConverter
    {
        private static readonly KeyConverter KeyConverter = new KeyConverter();
        private static readonly ModifierKeysConverter ModifierKeysConverter = new ModifierKeysConverter();

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string text))
            {
                return base.ConvertFrom(context, culture, value);
            }

            // For example, "Ctrl+K, Ctrl+C" gives two KeySequences, each with Control as its
            // modifier and one key, K and then C. Parts left empty after trimming are dropped.
            return new MultiKeyGesture(text.Split(',').Select(sequence =>
            {
                var parts = sequence.Split('+').Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
                var modifiers = parts.Where(p => ModifierKeysConverter.IsValid(p))
                                     .Aggregate(ModifierKeys.None, (m, p) => m | (ModifierKeys)ModifierKeysConverter.ConvertFrom(context, culture, p));
                // Any part that is not a modifier name goes to KeyConverter, which throws on text
                // it cannot parse. The keys are evaluated when KeySequence copies them into its
                // list.
                var keys = parts.Where(p => !ModifierKeysConverter.IsValid(p))
                                .Select(p => (Key)KeyConverter.ConvertFrom(context, culture, p));
                return new KeySequence(modifiers, keys);
            }));
        }
    }
}
