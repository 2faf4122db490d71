/*
 * Wraps the two-member UntraceableEPCEnum in fixed display objects, each pairing the enum value
 * with a localized string. The constructor is private, so the two static instances are the only
 * ones; callers select from the UntraceableEPCs list. Equals, GetHashCode and both operators
 * compare only Value.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    internal class UntraceableEPCClass : PropertyChangedBase
    {
        public string Key { get; }
        public UntraceableEPCEnum Value { get; }

        private UntraceableEPCClass(UntraceableEPCEnum untraceableEPC)
        {
            // The enum member name, such as "ShowMemoryAboveEPC", is the resource key;
            // ResourceManager.GetString returns null when the resources hold no entry under that
            // name.
            Key = Resources.ResourceManager.GetString(untraceableEPC.ToString());
            Value = untraceableEPC;
        }

        protected bool Equals(UntraceableEPCClass other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            return obj.GetType() == GetType() && Equals((UntraceableEPCClass)obj);
        }

        public override int GetHashCode()
        {
            // The hash is the enum's integer, so ShowMemoryAboveEPC gives 0 and HideMemoryAboveEPC
            // gives 1, which agrees with Equals comparing only Value.
            return (int)Value;
        }

        public static bool operator ==(UntraceableEPCClass left, UntraceableEPCClass right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(UntraceableEPCClass left, UntraceableEPCClass right)
        {
            return !Equals(left, right);
        }

        public static UntraceableEPCClass UntraceableEPCShowMemoryAboveEPC { get; } = new(UntraceableEPCEnum.ShowMemoryAboveEPC);

        public static UntraceableEPCClass UntraceableEPCHideMemoryAboveEPC { get; } = new(UntraceableEPCEnum.HideMemoryAboveEPC);

        /// <summary>
        /// Static initializers run in textual order, so this list has to stay below the two
        /// instances; placed above them it would capture null entries.
        /// </summary>
        public static List<UntraceableEPCClass> UntraceableEPCs { get; } = new()
        {
            UntraceableEPCShowMemoryAboveEPC,
            UntraceableEPCHideMemoryAboveEPC
        };

        internal enum UntraceableEPCEnum { ShowMemoryAboveEPC, HideMemoryAboveEPC }
    }
}
