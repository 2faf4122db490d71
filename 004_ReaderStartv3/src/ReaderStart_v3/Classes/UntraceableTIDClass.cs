/*
 * Gives each UntraceableTIDEnum value (HideNone, HideSome, HideAll) a single shared object holding
 * the value and a localized Key. Only the static properties construct instances, since the
 * constructor is private. Equality and hashing use Value alone, so two objects with the same enum
 * value compare equal.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    internal class UntraceableTIDClass : PropertyChangedBase
    {
        public string Key { get; }
        public UntraceableTIDEnum Value { get; }

        private UntraceableTIDClass(UntraceableTIDEnum untraceableTID)
        {
            // Key is the resource text stored under the enum member name, for example "HideSome";
            // GetString returns null if that entry is absent.
            Key = Resources.ResourceManager.GetString(untraceableTID.ToString());
            Value = untraceableTID;
        }

        protected bool Equals(UntraceableTIDClass other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // After the null and reference checks, the runtime types must match exactly before the
            // cast, so the cast cannot fail here.
            return obj.GetType() == GetType() && Equals((UntraceableTIDClass)obj);
        }

        public override int GetHashCode()
        {
            // Casting the enum gives the hash directly: HideNone hashes to 0, HideSome to 1,
            // HideAll to 2.
            return (int)Value;
        }

        public static bool operator ==(UntraceableTIDClass left, UntraceableTIDClass right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(UntraceableTIDClass left, UntraceableTIDClass right)
        {
            return !Equals(left, right);
        }

        public static UntraceableTIDClass UntraceableTIDHideNone { get; } = new(UntraceableTIDEnum.HideNone);

        public static UntraceableTIDClass UntraceableTIDHideSome { get; } = new(UntraceableTIDEnum.HideSome);

        public static UntraceableTIDClass UntraceableTIDHideAll { get; } = new(UntraceableTIDEnum.HideAll);

        /// <summary>
        /// Initialized after the three instances because static initializers run in order; each
        /// element's index equals its enum integer.
        /// </summary>
        public static List<UntraceableTIDClass> UntraceableTIDs { get; } = new()
        {
            UntraceableTIDHideNone,
            UntraceableTIDHideSome,
            UntraceableTIDHideAll
        };

        internal enum UntraceableTIDEnum
        {
            HideNone,
            HideSome,
            HideAll
        }
    }
}
