/*
 * Exposes the two UntraceableUEnum values, DeassertU and AssertU, as shared objects with a
 * localized Key. The private constructor limits instances to the two static properties, and
 * UntraceableUs lists both in enum order. All comparisons go through Value.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    internal class UntraceableUClass : PropertyChangedBase
    {
        public string Key { get; }
        public UntraceableUEnum Value { get; }

        private UntraceableUClass(UntraceableUEnum untraceableU)
        {
            // The resource lookup uses the member name, so "AssertU" must exist as a resource key
            // for Key to be non-null.
            Key = Resources.ResourceManager.GetString(untraceableU.ToString());
            Value = untraceableU;
        }

        protected bool Equals(UntraceableUClass other)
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

            return obj.GetType() == GetType() && Equals((UntraceableUClass)obj);
        }

        public override int GetHashCode()
        {
            return (int)Value;
        }

        public static bool operator ==(UntraceableUClass left, UntraceableUClass right)
        {
            // This calls the static object.Equals, so comparing against null works without an
            // exception: null == null is true and an instance == null is false.
            return Equals(left, right);
        }

        public static bool operator !=(UntraceableUClass left, UntraceableUClass right)
        {
            return !Equals(left, right);
        }

        public static UntraceableUClass UntraceableUDeassertU { get; } = new UntraceableUClass(UntraceableUEnum.DeassertU);

        public static UntraceableUClass UntraceableUAssertU { get; } = new UntraceableUClass(UntraceableUEnum.AssertU);

        /// <summary>
        /// Must follow the two instance properties; an initializer placed earlier would read them
        /// before they are assigned and store nulls.
        /// </summary>
        public static List<UntraceableUClass> UntraceableUs { get; } = new()
        {
            UntraceableUDeassertU,
            UntraceableUAssertU,
        };

        internal enum UntraceableUEnum
        {
            DeassertU,
            AssertU
        }
    }
}
