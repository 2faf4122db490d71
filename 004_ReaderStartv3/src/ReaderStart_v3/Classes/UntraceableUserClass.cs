/*
 * Maps the Show and Hide values of UntraceableUserEnum to two shared objects, each holding the
 * value and a localized Key. With a private constructor, no further instances can be made, and
 * UntraceableUsers gathers both. Equality, hashing and the operators depend only on Value.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    internal class UntraceableUserClass : PropertyChangedBase
    {
        public string Key { get; }
        public UntraceableUserEnum Value { get; }

        private UntraceableUserClass(UntraceableUserEnum untraceableUser)
        {
            // The enum name, such as "Hide", selects the localized text in the resources; a
            // missing entry makes GetString return null.
            Key = Resources.ResourceManager.GetString(untraceableUser.ToString());
            Value = untraceableUser;
        }

        protected bool Equals(UntraceableUserClass other)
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

            // The exact-type comparison guards the cast: a derived-type object is unequal even
            // with a matching Value.
            return obj.GetType() == GetType() && Equals((UntraceableUserClass)obj);
        }

        public override int GetHashCode()
        {
            // Show hashes to 0 and Hide to 1, consistent with Equals, which also compares only
            // Value.
            return (int)Value;
        }

        public static bool operator ==(UntraceableUserClass left, UntraceableUserClass right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(UntraceableUserClass left, UntraceableUserClass right)
        {
            return !Equals(left, right);
        }

        public static UntraceableUserClass UntraceableUserShow { get; } = new UntraceableUserClass(UntraceableUserEnum.Show);

        public static UntraceableUserClass UntraceableUserHide { get; } = new UntraceableUserClass(UntraceableUserEnum.Hide);

        /// <summary>
        /// Declared after Show and Hide so that both are already initialized; Show sits at index 0
        /// and Hide at index 1, matching their enum integers.
        /// </summary>
        public static List<UntraceableUserClass> UntraceableUsers { get; } = new()
        {
            UntraceableUserShow,
            UntraceableUserHide,
        };

        internal enum UntraceableUserEnum
        {
            Show,
            Hide
        }
    }
}
