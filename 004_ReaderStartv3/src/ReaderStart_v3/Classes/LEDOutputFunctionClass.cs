/*
 * Gives each LED function code a display text and one shared instance, plus a list of those
 * instances to choose from. The constructor takes the text from the application resources, reusing
 * the entries of the output functions, and falls back to the enum name when no entry exists. The
 * static instances are built when the class is first used, and the list is filled from them, so
 * both hold the same objects.
 */
using System.Collections.Generic;
using System.Diagnostics;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    /// <summary>Functions of an LED of the reader, numbered like the outputs' functions (<see cref="OutputFunctionClass"/>).</summary>
    public enum EnumLEDOutputFunction : uint
    {
        LEDOutputFunctionOff = 0,
        LEDOutputFunctionOn = 1,
        LEDOutputFunctionFrequency1Hz = 2,
        LEDOutputFunctionFrequency2Hz = 3,
        LEDOutputFunctionFrequency4Hz = 4,
        LEDOutputFunctionFrequency8Hz = 5,
        LEDOutputFunctionRFOn = 6,
        LEDOutputFunctionAntennaError = 7,
        LEDOutputFunctionTagFound = 8,
        LEDOutputFunctionTagOperationSuccess = 9,
        LEDOutputFunctionProtocolAccess = 10
    }

    /// <summary>
    /// The debugger shows the function's enum value instead of the type name.
    /// </summary>
    [DebuggerDisplay("{" + nameof(Value) + "}")]
    public class LEDOutputFunctionClass
    {
        public string Key { get; }
        public EnumLEDOutputFunction Value { get; }

        /// <summary>The LED functions share the texts of the outputs' functions.</summary>
        public LEDOutputFunctionClass(EnumLEDOutputFunction value)
        {
            // The resource key is the enum name with its LED prefix swapped. For example,
            // LEDOutputFunctionTagFound looks up OutputFunctionTagFound in the culture set on
            // Resources, and if that lookup returns null, Key becomes LEDOutputFunctionTagFound
            // itself. A code without a named member, such as 12, prints as "12", so Replace
            // changes nothing, and without a resource of that name Key is "12".
            Key = Resources.ResourceManager.GetString(value.ToString().Replace("LEDOutputFunction", "OutputFunction"), Resources.Culture) ?? value.ToString();
            Value = value;
        }

        /// <summary>
        /// These instances must stay declared above LEDOutputFunctions, because static initializers
        /// run in text order and the list would otherwise be filled with nulls.
        /// </summary>
        public static LEDOutputFunctionClass LEDOutputFunctionOff { get; } = new LEDOutputFunctionClass(EnumLEDOutputFunction.LEDOutputFunctionOff);
        public static LEDOutputFunctionClass LEDOutputFunctionOn { get; } = new LEDOutputFunctionClass(EnumLEDOutputFunction.LEDOutputFunctionOn);
        public static LEDOutputFunctionClass LEDOutputFunctionFrequency1Hz { get; } = new LEDOutputFunctionClass(EnumLEDOutputFunction.LEDOutputFunctionFrequency1Hz);
        public static LEDOutputFunctionClass LEDOutputFunctionFrequency2Hz { get; } = new LEDOutputFunctionClass(EnumLEDOutputFunction.LEDOutputFunctionFrequency2Hz);
        public static LEDOutputFunctionClass LEDOutputFunctionFrequency4Hz { get; } = new LEDOutputFunctionClass(EnumLEDOutputFunction.LEDOutputFunctionFrequency4Hz);
        public static LEDOutputFunctionClass LEDOutputFunctionFrequency8Hz { get; } = new LEDOutputFunctionClass(EnumLEDOutputFunction.LEDOutputFunctionFrequency8Hz);
        public static LEDOutputFunctionClass LEDOutputFunctionRFOn { get; } = new LEDOutputFunctionClass(EnumLEDOutputFunction.LEDOutputFunctionRFOn);
        public static LEDOutputFunctionClass LEDOutputFunctionAntennaError { get; } = new LEDOutputFunctionClass(EnumLEDOutputFunction.LEDOutputFunctionAntennaError);
        public static LEDOutputFunctionClass LEDOutputFunctionTagFound { get; } = new LEDOutputFunctionClass(EnumLEDOutputFunction.LEDOutputFunctionTagFound);
        public static LEDOutputFunctionClass LEDOutputFunctionTagOperationSuccess { get; } = new LEDOutputFunctionClass(EnumLEDOutputFunction.LEDOutputFunctionTagOperationSuccess);
        public static LEDOutputFunctionClass LEDOutputFunctionProtocolAccess { get; } = new LEDOutputFunctionClass(EnumLEDOutputFunction.LEDOutputFunctionProtocolAccess);

        /// <summary>The known functions; functions the reader reports beyond them are added.</summary>
        public static List<LEDOutputFunctionClass> LEDOutputFunctions { get; } = new List<LEDOutputFunctionClass>
        {
            LEDOutputFunctionOff,
            LEDOutputFunctionOn,
            LEDOutputFunctionFrequency1Hz,
            LEDOutputFunctionFrequency2Hz,
            LEDOutputFunctionFrequency4Hz,
            LEDOutputFunctionFrequency8Hz,
            LEDOutputFunctionRFOn,
            LEDOutputFunctionAntennaError,
            LEDOutputFunctionTagFound,
            LEDOutputFunctionTagOperationSuccess,
            LEDOutputFunctionProtocolAccess
        };
    }
}
