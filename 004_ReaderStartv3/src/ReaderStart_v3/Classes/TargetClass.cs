/*
 * Represents four fixed targets as a class-based enum, where each static instance pairs an enum
 * value with a display key looked up from the resources, and Targets lists them in enum order.
 * Equality and hashing use only the enum value, so an instance built through the public
 * constructor with any key equals the static instance of the same value.
 */
using System.Collections.Generic;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    public class TargetClass
    {
        public enum EnumTarget
        {
            TargetA = 0,
            TargetB = 1,
            TargetDualSpecificA = 2,
            TargetDualSpecificB = 3,
        }

        public string Key { get; }
        public EnumTarget Value { get; }

        private TargetClass(EnumTarget value)
        {
            // The enum member name is used as the resource name; GetString returns null if no such
            // resource exists.
            Key = Resources.ResourceManager.GetString(value.ToString(), Resources.Culture);
            Value = value;
        }

        public TargetClass(EnumTarget value, string key)
        {
            Key = key;
            Value = value;
        }

        public static TargetClass TargetA { get; } = new TargetClass(EnumTarget.TargetA);

        public static TargetClass TargetB { get; } = new TargetClass(EnumTarget.TargetB);

        public static TargetClass TargetDualSpecificA { get; } = new TargetClass(EnumTarget.TargetDualSpecificA);

        public static TargetClass TargetDualSpecificB { get; } = new TargetClass(EnumTarget.TargetDualSpecificB);

        /// <summary>
        /// Static initializers run in text order, so this list must stay below the four properties
        /// or it would hold nulls.
        /// </summary>
        public static List<TargetClass> Targets { get; } = new List<TargetClass>()
        {
            TargetA,
            TargetB,
            TargetDualSpecificA,
            TargetDualSpecificB,
        };

        private bool Equals(TargetClass other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requiring the exact type stops a subclass instance from equaling a base instance.
            return obj.GetType() == this.GetType() && Equals((TargetClass) obj);
        }

        public override int GetHashCode()
        {
            // For example, TargetB hashes to 1, which stays consistent with value-based Equals.
            return (int) Value;
        }

        public static bool operator ==(TargetClass left, TargetClass right)
        {
            // This calls the static object.Equals, which handles null operands before it reaches
            // the override.
            return Equals(left, right);
        }

        public static bool operator !=(TargetClass left, TargetClass right)
        {
            return !Equals(left, right);
        }
    }
}
