/*
 * Provides the Sel field choices as shared instances with display keys; the All key comes from the
 * resources and the SL keys are fixed.
 */
using System.Collections.Generic;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    /// <summary>Sel field of the Gen2 Query command: which tags take part in an inventory round.</summary>
    public class SelectClass
    {
        /// <summary>
        /// Gen2 gives Sel values 0 and 1 the same meaning, all tags, so only 0 is offered.
        /// </summary>
        public enum EnumSelect : byte
        {
            SelectAll = 0,
            SelectNotSL = 2,
            SelectSL = 3
        }

        public string Key { get; }
        public EnumSelect Value { get; }

        public SelectClass(EnumSelect value, string key)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Resources.All is read once, when the class is first used, so a later culture change
        /// leaves this Key as it was.
        /// </summary>
        public static SelectClass SelectAll { get; } = new SelectClass(EnumSelect.SelectAll, Resources.All);

        public static SelectClass SelectNotSL { get; } = new SelectClass(EnumSelect.SelectNotSL, "~SL");

        public static SelectClass SelectSL { get; } = new SelectClass(EnumSelect.SelectSL, "SL");

        public static List<SelectClass> Selects { get; } = new List<SelectClass>
        {
            SelectAll,
            SelectNotSL,
            SelectSL
        };
    }
}
