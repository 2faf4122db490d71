/*
 * Holds a byte profile value with a display key on a Caliburn.Micro change-notifying base, though
 * neither get-only property ever raises a notification. Equality, hashing and the operators use
 * only Value, so profiles with the same byte but different text are equal.
 */
using System.Diagnostics;
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// The debugger shows the formatted Key for each instance.
    /// </summary>
    [DebuggerDisplay("{Key}")]
    public class CommunicationProfileClass : PropertyChangedBase
    {
        public CommunicationProfileClass(byte value, string key, bool known = true)
        {
            // Known profiles get the number prefixed, so value 5 with key "Serial" yields "5:
            // Serial"; unknown ones keep the key as given.
            if (known)
                Key = string.Format("{0}: {1}", value, key);
            else
            {
                Key = key;
            }
            Value = value;
        }

        public string Key { get; }

        public byte Value { get; }
        #region Object Boilerplate code

        /// <summary>
        /// Checks if these two objects are the same
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        private bool Equals(CommunicationProfileClass other)
        {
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
            // The exact runtime type must match before Value is compared.
            return obj.GetType() == GetType() && Equals((CommunicationProfileClass) obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// Object.Equals treats two nulls as equal and one null as unequal before calling the
        /// override.
        /// </summary>
        public static bool operator ==(CommunicationProfileClass left, CommunicationProfileClass right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(CommunicationProfileClass left, CommunicationProfileClass right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
