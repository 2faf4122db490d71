/*
 * Wraps the data-bit settings 5 to 8 as four fixed instances, each pairing an enum value with a
 * display text looked up in the resource table under the enum member's name. Equality, hashing and
 * the == and != operators compare only Value, so a separately constructed or deserialized instance
 * still matches the static one. DataBits lists the instances in the order 5, 6, 7, 8.
 */
using System;
using System.Collections.Generic;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    [Serializable]
    public class DataBitsClass
    {
        public static DataBitsClass DataBits5 { get; } = new DataBitsClass(EnumDataBit.DataBits5);
        public static DataBitsClass DataBits6 { get; } = new DataBitsClass(EnumDataBit.DataBits6);
        public static DataBitsClass DataBits7 { get; } = new DataBitsClass(EnumDataBit.DataBits7);
        public static DataBitsClass DataBits8 { get; } = new DataBitsClass(EnumDataBit.DataBits8);

        public static List<DataBitsClass> DataBits { get; } = new List<DataBitsClass>
            {DataBits5, DataBits6, DataBits7, DataBits8};

        public string Key { get; }
        public EnumDataBit Value { get; }

        private DataBitsClass(EnumDataBit dataBit)
        {
            // The lookup key is the enum member name, e.g. "DataBits7"; if the resource table has
            // no such entry, GetString returns null and Key stays null.
            Key = Resources.ResourceManager.GetString(dataBit.ToString(), Resources.Culture);
            Value = dataBit;
        }

        #region Boilerplate

        private bool Equals(DataBitsClass other)
        {
            // other is never null here, because the only caller is Equals(object), which has
            // already checked null and type.
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((DataBitsClass) obj);
        }

        public override int GetHashCode()
        {
            // The hash is the enum number itself (5 to 8), so it agrees with the Value-based
            // equality.
            return (int) Value;
        }

        public static bool operator ==(DataBitsClass left, DataBitsClass right)
        {
            // The static object.Equals treats two nulls as equal and one null as unequal, and
            // otherwise calls the Equals override.
            return Equals(left, right);
        }

        public static bool operator !=(DataBitsClass left, DataBitsClass right)
        {
            return !Equals(left, right);
        }

        #endregion

        public enum EnumDataBit
        {
            DataBits5 = 5,
            DataBits6 = 6,
            DataBits7 = 7,
            DataBits8 = 8
        }
    }
}
