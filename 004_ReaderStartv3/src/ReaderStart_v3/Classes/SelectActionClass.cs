/*
 * Offers the eight values of the three-bit Select action field as shared instances, plus a list to
 * choose from. Each instance's Key shows its bit pattern, and the private constructor means these
 * eight are the only instances.
 */
using System.Collections.Generic;

namespace ReaderStartV3.Classes
{
    /// <summary>Action field of the Gen2 Select command (three bits): how matching and non-matching tags change the target flag.</summary>
    public enum EnumSelectAction : byte
    {
        SelectAction000 = 0,
        SelectAction001 = 1,
        SelectAction010 = 2,
        SelectAction011 = 3,
        SelectAction100 = 4,
        SelectAction101 = 5,
        SelectAction110 = 6,
        SelectAction111 = 7
    }

    public class SelectActionClass
    {
        public string Key { get; }
        public EnumSelectAction Value { get; }

        private SelectActionClass(EnumSelectAction value)
        {
            // Key is the enum name without its prefix, so SelectAction101 gives "101", the binary
            // form of its value 5. Renaming a member changes its Key.
            Key = value.ToString().Substring("SelectAction".Length);
            Value = value;
        }

        /// <summary>
        /// These are declared above SelectActions because static initializers run in text order and
        /// the list reads these properties.
        /// </summary>
        public static SelectActionClass SelectAction000 { get; } = new SelectActionClass(EnumSelectAction.SelectAction000);

        public static SelectActionClass SelectAction001 { get; } = new SelectActionClass(EnumSelectAction.SelectAction001);

        public static SelectActionClass SelectAction010 { get; } = new SelectActionClass(EnumSelectAction.SelectAction010);

        public static SelectActionClass SelectAction011 { get; } = new SelectActionClass(EnumSelectAction.SelectAction011);

        public static SelectActionClass SelectAction100 { get; } = new SelectActionClass(EnumSelectAction.SelectAction100);

        public static SelectActionClass SelectAction101 { get; } = new SelectActionClass(EnumSelectAction.SelectAction101);

        public static SelectActionClass SelectAction110 { get; } = new SelectActionClass(EnumSelectAction.SelectAction110);

        public static SelectActionClass SelectAction111 { get; } = new SelectActionClass(EnumSelectAction.SelectAction111);

        /// <summary>
        /// The list is in ascending value order, so an index into it equals the action value.
        /// </summary>
        public static List<SelectActionClass> SelectActions { get; } = new List<SelectActionClass>
        {
            SelectAction000,
            SelectAction001,
            SelectAction010,
            SelectAction011,
            SelectAction100,
            SelectAction101,
            SelectAction110,
            SelectAction111
        };
    }
}
