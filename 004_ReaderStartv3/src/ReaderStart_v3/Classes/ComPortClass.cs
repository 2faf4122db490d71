/*
 * Pairs a text key with a byte value and bases identity on the byte alone: Equals, GetHashCode and
 * the == and != operators compare only Value, so instances with the same byte but different Key
 * text count as equal.
 */
namespace ReaderStartV3.Classes
{
    public class ComPortClass
    {
        public ComPortClass(string key, byte value)
        {
            Key = key;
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
        private bool Equals(ComPortClass other)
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
            // Requires the exact same runtime type, so a derived instance never equals a base one.
            return obj.GetType() == GetType() && Equals((ComPortClass) obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// Object.Equals gives true for two nulls and false for one null, and otherwise calls the
        /// override above.
        /// </summary>
        public static bool operator ==(ComPortClass left, ComPortClass right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ComPortClass left, ComPortClass right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
