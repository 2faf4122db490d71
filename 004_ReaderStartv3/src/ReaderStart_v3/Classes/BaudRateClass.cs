using System;
using System.Collections.Generic;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// Baud rate constants
    /// </summary>
    [Serializable]
    public class BaudRateClass
    {
        #region Constructor

        /// <summary>
        /// Private so the static properties below are the only instances created here; equality
        /// compares Value, so a deserialized copy still equals the static one.
        /// </summary>
        private BaudRateClass(EnumBaudRates value)
        {
            // The enum member name is the resource key, e.g. "BaudRate9600Bps"; renaming a member
            // changes the text looked up, and ResourceManager returns null when no entry has that
            // name.
            Key = Resources.ResourceManager.GetString(value.ToString(), Resources.Culture);
            Value = value;
        }

        #endregion

        #region Object Boilerplate code

        /// <summary>
        /// Checks if these two objects are the same
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        private bool Equals(BaudRateClass other)
        {
            // Only called from Equals(object) after the type check, so other is never null here.
            return Value == other.Value;
        }

        /// <summary>
        /// Overrides Equals Method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance.
            return obj.GetType() == GetType() && Equals((BaudRateClass) obj);
        }

        public override int GetHashCode()
        {
            // The hash is the rate itself, e.g. 9600, which matches Equals comparing Value.
            return (int) Value;
        }

        public static bool operator ==(BaudRateClass left, BaudRateClass right)
        {
            // Calls object.Equals(object, object), which handles null on either side before
            // calling the override, so this operator does not call itself.
            return Equals(left, right);
        }

        public static bool operator !=(BaudRateClass left, BaudRateClass right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Baud Rates

        public static BaudRateClass BaudRate300Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate300Bps);
        public static BaudRateClass BaudRate600Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate600Bps);
        public static BaudRateClass BaudRate1200Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate1200Bps);
        public static BaudRateClass BaudRate2400Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate2400Bps);
        public static BaudRateClass BaudRate4800Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate4800Bps);
        public static BaudRateClass BaudRate9600Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate9600Bps);
        public static BaudRateClass BaudRate14400Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate14400Bps);
        public static BaudRateClass BaudRate19200Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate19200Bps);
        public static BaudRateClass BaudRate38400Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate38400Bps);
        public static BaudRateClass BaudRate57600Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate57600Bps);

        public static BaudRateClass BaudRate115200Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate115200Bps);

        public static BaudRateClass BaudRate230400Bps { get; } = new BaudRateClass(EnumBaudRates.BaudRate230400Bps);

        /// <summary>
        /// Static initializers run in textual order, so this list must stay below the properties it
        /// names or it would hold nulls. List order runs from slowest to fastest, and a new rate
        /// needs both a property and an entry here.
        /// </summary>
        public static List<BaudRateClass> BaudRates { get; } = new List<BaudRateClass>
        {
            BaudRate300Bps,
            BaudRate600Bps,
            BaudRate1200Bps,
            BaudRate2400Bps,
            BaudRate4800Bps,
            BaudRate9600Bps,
            BaudRate14400Bps,
            BaudRate19200Bps,
            BaudRate38400Bps,
            BaudRate57600Bps,
            BaudRate115200Bps,
            BaudRate230400Bps
        };

        #endregion

        public string Key { get; }

        public EnumBaudRates Value { get; }

        /// <summary>
        /// Each member's number is the rate in bits per second, so (int)Value gives it directly,
        /// e.g. 115200.
        /// </summary>
        public enum EnumBaudRates
        {
            BaudRate300Bps = 300,
            BaudRate600Bps = 600,
            BaudRate1200Bps = 1200,
            BaudRate2400Bps = 2400,
            BaudRate4800Bps = 4800,
            BaudRate9600Bps = 9600,
            BaudRate14400Bps = 14400,
            BaudRate19200Bps = 19200,
            BaudRate38400Bps = 38400,
            BaudRate57600Bps = 57600,
            BaudRate115200Bps = 115200,
            BaudRate230400Bps = 230400
        }
    }
}
