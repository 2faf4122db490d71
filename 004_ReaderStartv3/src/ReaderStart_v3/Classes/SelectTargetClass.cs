/*
 * Offers the five Select targets as shared instances whose Key is the enum name without its
 * prefix, such as "S2" or "SL". They are listed in value order, so an index equals the target
 * value, and the private constructor allows no other instances.
 */
using System.Collections.Generic;

namespace ReaderStartV3.Classes
{
    /// <summary>Target field of the Gen2 Select command: the session flag or the SL flag it changes.</summary>
    public enum EnumSelectTarget : byte
    {
        SelectTargetS0 = 0,
        SelectTargetS1 = 1,
        SelectTargetS2 = 2,
        SelectTargetS3 = 3,
        /// <summary>
        /// Gen2 codes SL as 100 in the three-bit target field.
        /// </summary>
        SelectTargetSL = 4
    }

    public class SelectTargetClass
    {
        public string Key { get; }
        public EnumSelectTarget Value { get; }

        private SelectTargetClass(EnumSelectTarget value)
        {
            Key = value.ToString().Substring("SelectTarget".Length);
            Value = value;
        }

        /// <summary>
        /// These are declared above SelectTargets, which reads them during static initialization in
        /// text order.
        /// </summary>
        public static SelectTargetClass SelectTargetS0 { get; } = new SelectTargetClass(EnumSelectTarget.SelectTargetS0);

        public static SelectTargetClass SelectTargetS1 { get; } = new SelectTargetClass(EnumSelectTarget.SelectTargetS1);

        public static SelectTargetClass SelectTargetS2 { get; } = new SelectTargetClass(EnumSelectTarget.SelectTargetS2);

        public static SelectTargetClass SelectTargetS3 { get; } = new SelectTargetClass(EnumSelectTarget.SelectTargetS3);

        public static SelectTargetClass SelectTargetSL { get; } = new SelectTargetClass(EnumSelectTarget.SelectTargetSL);

        public static List<SelectTargetClass> SelectTargets { get; } = new List<SelectTargetClass>
        {
            SelectTargetS0,
            SelectTargetS1,
            SelectTargetS2,
            SelectTargetS3,
            SelectTargetSL
        };
    }
}
