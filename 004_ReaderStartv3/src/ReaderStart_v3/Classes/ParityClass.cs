/*
 * Offers a fixed list of five serial parity choices. Each choice pairs an EnumParity value with a
 * caption read from the resources under the enum member's name. The constructor is private, so the
 * five static instances are the only ones, and Parities lists them in enum order for selection
 * controls. Equality and hashing follow the enum value, and the class is marked Serializable.
 */
using System;
using System.Collections.Generic;

namespace ReaderStartV3.Classes
{
    [Serializable]
    public class ParityClass
    {
        public static ParityClass ParityNone { get; } = new ParityClass(EnumParity.ParityNone);
        public static ParityClass ParityOdd { get; } = new ParityClass(EnumParity.ParityOdd);
        public static ParityClass ParityEven { get; } = new ParityClass(EnumParity.ParityEven);
        public static ParityClass ParityMark { get; } = new ParityClass(EnumParity.ParityMark);
        public static ParityClass ParitySpace { get; } = new ParityClass(EnumParity.ParitySpace);

        /// <summary>
        /// This list must stay below the five instances, because static initializers run in textual
        /// order and an earlier list would hold nulls.
        /// </summary>
        public static List<ParityClass> Parities { get; } = new List<ParityClass>
                                                                {
                                                                    ParityNone,
                                                                    ParityOdd,
                                                                    ParityEven,
                                                                    ParityMark,
                                                                    ParitySpace
                                                                };

        private ParityClass(EnumParity parity)
        {
            // The resource key is the enum member name, for example "ParityOdd".
            // ResourceManager.GetString returns null when no such entry exists for the culture or
            // its fallbacks, and Key is then null.
            Key = Properties.Resources.ResourceManager.GetString(parity.ToString(), Properties.Resources.Culture);
            Value = parity;
        }

        public string Key { get; }

        public EnumParity Value { get; }

        private bool Equals(ParityClass other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            // ReferenceEquals with null avoids calling the overloaded == operator, which itself
            // calls Equals.
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj.GetType() == GetType() && Equals((ParityClass)obj);
        }

        public override int GetHashCode()
        {
            // The enum values run from 0 to 4, so the hash is simply the enum number.
            return (byte)Value;
        }

        public static bool operator ==(ParityClass left, ParityClass right)
        {
            // The static object.Equals returns true for two nulls and false when only one side is
            // null.
            return Equals(left, right);
        }

        public static bool operator !=(ParityClass left, ParityClass right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// The numbers are explicit, so casts to byte and stored values keep their meaning if the
        /// members are reordered.
        /// </summary>
        public enum EnumParity
        {
            ParityNone = 0,
            ParityOdd = 1,
            ParityEven = 2,
            ParityMark = 3,
            ParitySpace = 4
        }
    }
}
