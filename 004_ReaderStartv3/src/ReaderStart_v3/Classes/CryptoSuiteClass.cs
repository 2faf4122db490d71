/*
 * Represents a fixed set of crypto suite choices as shared objects, each pairing an enum value
 * with a display label read from localized resources. Outside code cannot create instances, so it
 * reaches them through the static properties or the CryptoSuites list. Equality and hashing depend
 * only on the enum value.
 */
using ReaderStartV3.Properties;
using System;
using System.Collections.Generic;

namespace ReaderStartV3.Classes
{
    class CryptoSuiteClass : IEquatable<CryptoSuiteClass>
    {
        public string Key { get; }
        public EnumCryptoSuite Value { get; }

        /// <summary>
        /// The label comes from the resource entry named after the enum member, in the current
        /// resource culture. If that entry is missing, the label is built from the name instead, so
        /// a missing entry for XOR gives the Key "CryptoSuite XOR".
        /// </summary>
        private CryptoSuiteClass(EnumCryptoSuite cryptoSuite)
        {
            string name = Resources.ResourceManager.GetString(cryptoSuite.ToString(), Resources.Culture);

            Key = name ?? $"CryptoSuite {cryptoSuite.ToString()}";
            Value = cryptoSuite;
        }
        
        public bool Equals(CryptoSuiteClass other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return (Value ==  other.Value);
        }

        // must override Equals(object), GetHashCode and ==/!= when implementing IEquatable<T>
        // (see https://msdn.microsoft.com/en-us/library/ms131190.aspx)
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The cast runs only after an exact type match, so it cannot throw.
            return obj.GetType() == GetType() && Equals((CryptoSuiteClass)obj);
        }

        public override int GetHashCode()
        {
            // The hash code is the enum's integer, so RAMON hashes to 9. Objects with equal Values
            // always get equal hashes.
            return (int)Value;
        }

        public static bool operator ==(CryptoSuiteClass left, CryptoSuiteClass right)
        {
            // This calls the static object.Equals, which handles nulls on either side before
            // reaching the override. Two nulls compare equal.
            return Equals(left, right);
        }

        public static bool operator !=(CryptoSuiteClass left, CryptoSuiteClass right)
        {
            return !Equals(left, right);
        }


        public static CryptoSuiteClass AES128 { get; } = new CryptoSuiteClass(EnumCryptoSuite.AES128);
        public static CryptoSuiteClass PRESENT80 { get; } = new CryptoSuiteClass(EnumCryptoSuite.PRESENT80);
        public static CryptoSuiteClass ECCDH { get; } = new CryptoSuiteClass(EnumCryptoSuite.ECCDH);
        public static CryptoSuiteClass Grain128A { get; } = new CryptoSuiteClass(EnumCryptoSuite.Grain128A);
        public static CryptoSuiteClass AESOFB { get; } = new CryptoSuiteClass(EnumCryptoSuite.AESOFB);
        public static CryptoSuiteClass XOR { get; } = new CryptoSuiteClass(EnumCryptoSuite.XOR);
        public static CryptoSuiteClass ECDSAECDH { get; } = new CryptoSuiteClass(EnumCryptoSuite.ECDSAECDH);
        public static CryptoSuiteClass CryptoGPS { get; } = new CryptoSuiteClass(EnumCryptoSuite.CryptoGPS);
        public static CryptoSuiteClass Hummingbird2 { get; } = new CryptoSuiteClass(EnumCryptoSuite.Hummingbird2);
        public static CryptoSuiteClass RAMON { get; } = new CryptoSuiteClass(EnumCryptoSuite.RAMON);


        
        /// <summary>
        /// Static initializers run in the order they appear in the text. This list must come after
        /// the properties it reads, or it would hold nulls.
        /// </summary>
        public static List<CryptoSuiteClass> CryptoSuites { get; } = new List<CryptoSuiteClass>()
        {
            AES128, PRESENT80, ECCDH, Grain128A, AESOFB, XOR, ECDSAECDH, CryptoGPS, Hummingbird2, RAMON
        };

        public enum EnumCryptoSuite
        {
            AES128 = 0,
            PRESENT80 = 1,
            ECCDH = 2,
            Grain128A = 3,
            AESOFB = 4,
            XOR = 5,
            ECDSAECDH = 6,
            CryptoGPS = 7,
            Hummingbird2 = 8,
            RAMON = 9
        }
    }
}
