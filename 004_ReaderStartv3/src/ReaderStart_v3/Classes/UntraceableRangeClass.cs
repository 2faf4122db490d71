/*
 * Turns the three-member UntraceableRangeEnum into shared objects that each carry the enum value
 * and its localized label. Instances come only from the static properties, because the constructor
 * is private, and UntraceableRanges collects all three in enum order. Value-based equality lets a
 * copy of one of these objects match the shared instance.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    internal class UntraceableRangeClass : PropertyChangedBase
    {
        public string Key { get; }
        public UntraceableRangeEnum Value { get; }

        private UntraceableRangeClass(UntraceableRangeEnum untraceableRange)
        {
            // Resources are looked up by the enum member name, so renaming a member, for example
            // Reduced, needs a matching resource entry or Key becomes null.
            Key = Resources.ResourceManager.GetString(untraceableRange.ToString());
            Value = untraceableRange;
        }

        protected bool Equals(UntraceableRangeClass other)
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

            // The exact-type check means an instance of a derived type is never equal to this
            // class, even when both hold the same Value.
            return obj.GetType() == GetType() && Equals((UntraceableRangeClass)obj);
        }

        public override int GetHashCode()
        {
            return (int)Value;
        }

        public static bool operator ==(UntraceableRangeClass left, UntraceableRangeClass right)
        {
            // The static object.Equals returns true when both sides are null and false when only
            // one is null; otherwise it calls the Equals override.
            return Equals(left, right);
        }

        public static bool operator !=(UntraceableRangeClass left, UntraceableRangeClass right)
        {
            return !Equals(left, right);
        }

        public static UntraceableRangeClass UntraceableRangeNormal { get; } = new(UntraceableRangeEnum.Normal);

        public static UntraceableRangeClass UntraceableRangeToggleTemporarily { get; } =
            new(UntraceableRangeEnum.ToggleTemporarily);


        public static UntraceableRangeClass UntraceableRangeReduced { get; } = new(UntraceableRangeEnum.Reduced);

        /// <summary>
        /// The list is declared after the three instances because initializers run top to bottom;
        /// at index 2 it holds Reduced, whose enum integer is also 2.
        /// </summary>
        public static List<UntraceableRangeClass> UntraceableRanges { get; } = new()
        {
            UntraceableRangeNormal,
            UntraceableRangeToggleTemporarily,
            UntraceableRangeReduced,
        };

        internal enum UntraceableRangeEnum
        {
            Normal,
            ToggleTemporarily,
            Reduced
        }
    }
}
