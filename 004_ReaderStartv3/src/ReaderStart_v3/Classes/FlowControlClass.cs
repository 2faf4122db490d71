/*
 * Wraps the two flow-control settings, none and hardware, as fixed instances, each pairing an enum
 * value with a display text from the resource table keyed by the enum member's name. FlowControls
 * lists both for selection, and equality, hashing and the == and != operators compare only Value,
 * so any instance with the same setting counts as equal.
 */
using System;
using System.Collections.Generic;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    [Serializable]
    public class FlowControlClass
    {
        public static FlowControlClass FlowControlNone { get; } = new FlowControlClass(EnumFlowControl.FlowControlNone);

        public static FlowControlClass FlowControlHardware { get; } =
            new FlowControlClass(EnumFlowControl.FlowControlHardware);

        public static List<FlowControlClass> FlowControls { get; }= new List<FlowControlClass>
            {FlowControlNone, FlowControlHardware};

        public string Key { get; }
        public EnumFlowControl Value { get; }

        private FlowControlClass(EnumFlowControl flowControl)
        {
            // If the resources lack an entry named like the enum member, e.g.
            // "FlowControlHardware", Key is null.
            Key = Resources.ResourceManager.GetString(flowControl.ToString(), Resources.Culture);
            Value = flowControl;
        }

        #region Boilerplate

        private bool Equals(FlowControlClass other)
        {
            // The null-conditional makes this a lifted comparison, so a null other yields false
            // instead of throwing.
            return Value == other?.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((FlowControlClass) obj);
        }

        public override int GetHashCode()
        {
            // Hash is 0 or 1, matching the value-only equality.
            return (int) Value;
        }

        public static bool operator ==(FlowControlClass left, FlowControlClass right)
        {
            // object.Equals handles null operands before calling the override, so comparing with
            // null never throws.
            return Equals(left, right);
        }

        public static bool operator !=(FlowControlClass left, FlowControlClass right)
        {
            return !Equals(left, right);
        }

        #endregion

        public enum EnumFlowControl
        {
            FlowControlNone = 0,
            FlowControlHardware = 1
        }
    }
}
