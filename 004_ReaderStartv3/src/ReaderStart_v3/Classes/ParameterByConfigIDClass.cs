/*
 * Wraps one RRU4DotNet tConfigId value as a display item. The constructor derives a text key, a
 * sort number and a group name from the id once. Equality, hashing and the == and != operators use
 * only the wrapped enum value, so a new wrapper for the same id matches an existing one in a list
 * or set.
 */
using RRU4DotNet;

namespace ReaderStartV3.Classes
{
    public class ParameterByConfigIDClass
    {
        public ParameterByConfigIDClass(tConfigId configID)
        {
            // Replace with null removes every "CID_" in the name, not only a leading one, so an id
            // named CID_Antenna gets the key "Antenna".
            Key = configID.ToString().Replace("CID_", null);
            Value = configID;
            // Keeps the low 16 bits of the id. The group bits masked below (0xF000) lie inside
            // those 16 bits, so sorting by Sort also keeps ids of one group together.
            Sort = (uint)configID & 0xFFFF;
            // A masked value that matches none of the listed tConfigIdGroup constants gives
            // "Other".
            Group = (((uint)configID) & 0xF000) switch
            {
                (uint)tConfigIdGroup.Global => "Global",
                (uint)tConfigIdGroup.RFInterface => "RFInterface",
                (uint)tConfigIdGroup.TagComm => "TagComm",
                (uint)tConfigIdGroup.ObservedList => "ObservedList",
                (uint)tConfigIdGroup.HostComm => "HostComm",
                (uint)tConfigIdGroup.ETSI => "ETSI",
                (uint)tConfigIdGroup.CommStandard => "CommStandard",
                (uint)tConfigIdGroup.EVSANEX => "EVSANEX",
                (uint)tConfigIdGroup.GPIO => "GPIO",
                (uint)tConfigIdGroup.LED => "LED",
                (uint)tConfigIdGroup.Reserved => "Reserved",
                _ => "Other",
            };
        }

        public string Key { get; }
        public tConfigId Value { get; }
        public uint Sort { get; }
        public string Group { get; }

        private bool Equals(ParameterByConfigIDClass other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Comparing exact runtime types means an instance of a derived type never equals an
            // instance of this type.
            return obj.GetType() == GetType() && Equals((ParameterByConfigIDClass)obj);
        }

        public override int GetHashCode()
        {
            return (int)Value;
        }

        public static bool operator ==(ParameterByConfigIDClass left, ParameterByConfigIDClass right)
        {
            // The static object.Equals returns true when both sides are null and false when only
            // one is null; otherwise it calls the instance override.
            return Equals(left, right);
        }

        public static bool operator !=(ParameterByConfigIDClass left, ParameterByConfigIDClass right)
        {
            return !Equals(left, right);
        }
    }
}
