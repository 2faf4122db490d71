/*
 * Creates one instance per select filter number by enumerating the enum, with the number as the
 * text of Key. Filter 0 is exposed as a default taken from that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReaderStartV3.Classes
{
    /// <summary>Number of one of the reader's select filters (it answers for up to 32).</summary>
    public enum EnumSelectFilter : byte
    {
        /// <summary>
        /// Values are implicit, 0 to 31 in order, and a member added here appears in SelectFilters
        /// on its own.
        /// </summary>
        SelectFilter0, SelectFilter1, SelectFilter2, SelectFilter3, SelectFilter4, SelectFilter5, SelectFilter6, SelectFilter7,
        SelectFilter8, SelectFilter9, SelectFilter10, SelectFilter11, SelectFilter12, SelectFilter13, SelectFilter14, SelectFilter15,
        SelectFilter16, SelectFilter17, SelectFilter18, SelectFilter19, SelectFilter20, SelectFilter21, SelectFilter22, SelectFilter23,
        SelectFilter24, SelectFilter25, SelectFilter26, SelectFilter27, SelectFilter28, SelectFilter29, SelectFilter30, SelectFilter31
    }

    public class SelectFilterClass
    {
        public string Key { get; }
        public EnumSelectFilter Value { get; }

        private SelectFilterClass(EnumSelectFilter value)
        {
            Key = ((byte)value).ToString();
            Value = value;
        }

        /// <summary>
        /// Enum.GetValues returns the values sorted by number, so index n holds filter n, and
        /// SelectFilter12 gets Key "12".
        /// </summary>
        public static List<SelectFilterClass> SelectFilters { get; } = Enum.GetValues(typeof(EnumSelectFilter)).Cast<EnumSelectFilter>().Select(c => new SelectFilterClass(c)).ToList();

        /// <summary>
        /// This must stay below SelectFilters, which static initialization fills first; otherwise
        /// indexing a null list fails when the type is initialized.
        /// </summary>
        public static SelectFilterClass SelectFilter0 { get; } = SelectFilters[0];
    }
}
