/*
 * Defines the functions an EVSANEX antenna's LED can take and wraps each one in a fixed instance
 * that pairs the enum value with a display text. The constructor is private, so the eleven static
 * instances below are the only ones that exist. KRAILEDFunctions gathers them in enum order for a
 * selection list, so any item picked from that list is one of these same shared instances.
 */
using System.Collections.Generic;
using System.Diagnostics;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    /// <summary>Functions of an EVSANEX (KRAI) antenna's LED, numbered like the outputs' functions (<see cref="OutputFunctionClass"/>).</summary>
    public enum EnumKRAILEDFunction : byte
    {
        /// <summary>
        /// The values run from 0 to 10 without gaps, so a byte from the reader maps straight to a
        /// member by a cast. A number above 10 casts to an unnamed value.
        /// </summary>
        KRAILEDFunctionOff = 0,
        KRAILEDFunctionOn = 1,
        KRAILEDFunctionFrequency1Hz = 2,
        KRAILEDFunctionFrequency2Hz = 3,
        KRAILEDFunctionFrequency4Hz = 4,
        KRAILEDFunctionFrequency8Hz = 5,
        KRAILEDFunctionRFOn = 6,
        KRAILEDFunctionAntennaError = 7,
        KRAILEDFunctionTagFound = 8,
        KRAILEDFunctionTagOperationSuccess = 9,
        KRAILEDFunctionProtocolAccess = 10
    }

    /// <summary>
    /// The debugger shows the enum Value instead of the type name.
    /// </summary>
    [DebuggerDisplay("{" + nameof(Value) + "}")]
    public class EVSANEXAntennaLEDFunctionClass
    {
        public string Key { get; }
        public EnumKRAILEDFunction Value { get; }

        /// <summary>The LED functions share the texts of the outputs' functions.</summary>
        private EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction value)
        {
            // The resource name is the enum name with its prefix swapped: KRAILEDFunctionTagFound
            // looks up OutputFunctionTagFound in the current culture. When the resource manager
            // returns null, the raw enum name, such as KRAILEDFunctionTagFound, is shown instead.
            Key = Resources.ResourceManager.GetString(value.ToString().Replace("KRAILEDFunction", "OutputFunction"), Resources.Culture) ?? value.ToString();
            Value = value;
        }

        /// <summary>
        /// Static property initializers run in text order, so these instances exist before
        /// KRAILEDFunctions below collects them. Moving the list above them would fill it with
        /// nulls.
        /// </summary>
        public static EVSANEXAntennaLEDFunctionClass KRAILEDFunctionOff { get; } = new EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction.KRAILEDFunctionOff);
        public static EVSANEXAntennaLEDFunctionClass KRAILEDFunctionOn { get; } = new EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction.KRAILEDFunctionOn);
        public static EVSANEXAntennaLEDFunctionClass KRAILEDFunctionFrequency1Hz { get; } = new EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction.KRAILEDFunctionFrequency1Hz);
        public static EVSANEXAntennaLEDFunctionClass KRAILEDFunctionFrequency2Hz { get; } = new EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction.KRAILEDFunctionFrequency2Hz);
        public static EVSANEXAntennaLEDFunctionClass KRAILEDFunctionFrequency4Hz { get; } = new EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction.KRAILEDFunctionFrequency4Hz);
        public static EVSANEXAntennaLEDFunctionClass KRAILEDFunctionFrequency8Hz { get; } = new EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction.KRAILEDFunctionFrequency8Hz);
        public static EVSANEXAntennaLEDFunctionClass KRAILEDFunctionRFOn { get; } = new EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction.KRAILEDFunctionRFOn);
        public static EVSANEXAntennaLEDFunctionClass KRAILEDFunctionAntennaError { get; } = new EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction.KRAILEDFunctionAntennaError);
        public static EVSANEXAntennaLEDFunctionClass KRAILEDFunctionTagFound { get; } = new EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction.KRAILEDFunctionTagFound);
        public static EVSANEXAntennaLEDFunctionClass KRAILEDFunctionTagOperationSuccess { get; } = new EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction.KRAILEDFunctionTagOperationSuccess);
        public static EVSANEXAntennaLEDFunctionClass KRAILEDFunctionProtocolAccess { get; } = new EVSANEXAntennaLEDFunctionClass(EnumKRAILEDFunction.KRAILEDFunctionProtocolAccess);

        /// <summary>
        /// The order matches the enum, so each member's index in this list equals its numeric
        /// Value.
        /// </summary>
        public static List<EVSANEXAntennaLEDFunctionClass> KRAILEDFunctions { get; } = new List<EVSANEXAntennaLEDFunctionClass>
        {
            KRAILEDFunctionOff,
            KRAILEDFunctionOn,
            KRAILEDFunctionFrequency1Hz,
            KRAILEDFunctionFrequency2Hz,
            KRAILEDFunctionFrequency4Hz,
            KRAILEDFunctionFrequency8Hz,
            KRAILEDFunctionRFOn,
            KRAILEDFunctionAntennaError,
            KRAILEDFunctionTagFound,
            KRAILEDFunctionTagOperationSuccess,
            KRAILEDFunctionProtocolAccess
        };
    }
}
