/*
 * Defines a fixed set of reader messages as display items. Each item pairs an EnumReaderMessage
 * value with a caption loaded from the resources under the enum member's name. There are
 * twenty-five static instances: one no-free-channel message and three groups of eight per-antenna
 * messages for antenna error, ETSI power check and EVSANEX over-current. The constructor is
 * private, so these are the only instances, and ReaderMessages lists them in enum order. Equality
 * and hashing follow the enum value.
 */
using System.Collections.Generic;

namespace ReaderStartV3.Classes
{
    internal class ReaderMessageClass
    {
        /// <summary>
        /// The single message that is not tied to an antenna; its enum value is 0.
        /// </summary>
        public static ReaderMessageClass ReaderMessageNoFreeChannel { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageNoFreeChannel);

        /// <summary>
        /// Antenna errors for antennas 1 to 8. Each enum value equals the antenna number, so
        /// antenna 5 is 5.
        /// </summary>
        public static ReaderMessageClass ReaderMessageAntennaError1 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageAntennaError1);
        public static ReaderMessageClass ReaderMessageAntennaError2 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageAntennaError2);
        public static ReaderMessageClass ReaderMessageAntennaError3 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageAntennaError3);
        public static ReaderMessageClass ReaderMessageAntennaError4 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageAntennaError4);
        public static ReaderMessageClass ReaderMessageAntennaError5 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageAntennaError5);
        public static ReaderMessageClass ReaderMessageAntennaError6 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageAntennaError6);
        public static ReaderMessageClass ReaderMessageAntennaError7 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageAntennaError7);
        public static ReaderMessageClass ReaderMessageAntennaError8 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageAntennaError8);

        /// <summary>
        /// The ETSI power check for antenna N has value 8 + N, so antenna 1 is 9 and antenna 8 is
        /// 16.
        /// </summary>
        public static ReaderMessageClass ReaderMessageETSIPowerCheckAntenna1 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageETSIPowerCheckAntenna1);
        public static ReaderMessageClass ReaderMessageETSIPowerCheckAntenna2 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageETSIPowerCheckAntenna2);
        public static ReaderMessageClass ReaderMessageETSIPowerCheckAntenna3 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageETSIPowerCheckAntenna3);
        public static ReaderMessageClass ReaderMessageETSIPowerCheckAntenna4 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageETSIPowerCheckAntenna4);
        public static ReaderMessageClass ReaderMessageETSIPowerCheckAntenna5 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageETSIPowerCheckAntenna5);
        public static ReaderMessageClass ReaderMessageETSIPowerCheckAntenna6 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageETSIPowerCheckAntenna6);
        public static ReaderMessageClass ReaderMessageETSIPowerCheckAntenna7 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageETSIPowerCheckAntenna7);
        public static ReaderMessageClass ReaderMessageETSIPowerCheckAntenna8 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageETSIPowerCheckAntenna8);

        /// <summary>
        /// EVSANEX over-current for antenna N has value 16 + N, which runs from 17 to 24.
        /// </summary>
        public static ReaderMessageClass ReaderMessageEVSANEXOverCurrent1 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageEVSANEXOverCurrent1);
        public static ReaderMessageClass ReaderMessageEVSANEXOverCurrent2 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageEVSANEXOverCurrent2);
        public static ReaderMessageClass ReaderMessageEVSANEXOverCurrent3 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageEVSANEXOverCurrent3);
        public static ReaderMessageClass ReaderMessageEVSANEXOverCurrent4 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageEVSANEXOverCurrent4);
        public static ReaderMessageClass ReaderMessageEVSANEXOverCurrent5 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageEVSANEXOverCurrent5);
        public static ReaderMessageClass ReaderMessageEVSANEXOverCurrent6 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageEVSANEXOverCurrent6);
        public static ReaderMessageClass ReaderMessageEVSANEXOverCurrent7 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageEVSANEXOverCurrent7);
        public static ReaderMessageClass ReaderMessageEVSANEXOverCurrent8 { get; } = new ReaderMessageClass(EnumReaderMessage.ReaderMessageEVSANEXOverCurrent8);

        /// <summary>
        /// The list follows the enum order, so index i holds the item with value i, as long as both
        /// orders stay the same. It must stay below the instances, because static initializers run
        /// in textual order and an earlier list would hold nulls.
        /// </summary>
        public static List<ReaderMessageClass> ReaderMessages { get; } = new List<ReaderMessageClass>
                                                                              {
                                                                                  ReaderMessageNoFreeChannel,
                                                                                  ReaderMessageAntennaError1,
                                                                                  ReaderMessageAntennaError2,
                                                                                  ReaderMessageAntennaError3,
                                                                                  ReaderMessageAntennaError4,
                                                                                  ReaderMessageAntennaError5,
                                                                                  ReaderMessageAntennaError6,
                                                                                  ReaderMessageAntennaError7,
                                                                                  ReaderMessageAntennaError8,

                                                                                  ReaderMessageETSIPowerCheckAntenna1,
                                                                                  ReaderMessageETSIPowerCheckAntenna2,
                                                                                  ReaderMessageETSIPowerCheckAntenna3,
                                                                                  ReaderMessageETSIPowerCheckAntenna4,
                                                                                  ReaderMessageETSIPowerCheckAntenna5,
                                                                                  ReaderMessageETSIPowerCheckAntenna6,
                                                                                  ReaderMessageETSIPowerCheckAntenna7,
                                                                                  ReaderMessageETSIPowerCheckAntenna8,

                                                                                  ReaderMessageEVSANEXOverCurrent1,
                                                                                  ReaderMessageEVSANEXOverCurrent2,
                                                                                  ReaderMessageEVSANEXOverCurrent3,
                                                                                  ReaderMessageEVSANEXOverCurrent4,
                                                                                  ReaderMessageEVSANEXOverCurrent5,
                                                                                  ReaderMessageEVSANEXOverCurrent6,
                                                                                  ReaderMessageEVSANEXOverCurrent7,
                                                                                  ReaderMessageEVSANEXOverCurrent8,
                                                                              };

        /// <summary>
        /// The constructor is private, so no item can exist beyond the twenty-five created above.
        /// </summary>
        private ReaderMessageClass(EnumReaderMessage readerMessage)
        {
            // The resource key is the enum member name, for example "ReaderMessageAntennaError3".
            // GetString returns null when no such entry exists, and Key is then null.
            Key = Properties.Resources.ResourceManager.GetString(readerMessage.ToString(), Properties.Resources.Culture);
            Value = readerMessage;
        }

        /// <summary>
        /// The localized caption to show for the message.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// The enum value that identifies the message and decides equality.
        /// </summary>
        public EnumReaderMessage Value { get; }

        private bool Equals(ReaderMessageClass other)
        {
            // Compares the enum values only. Because each value has one shared instance, this
            // matches reference equality for the static items.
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

            // A derived type never compares equal, because the exact runtime types must match
            // first.
            return obj.GetType() == GetType() && Equals((ReaderMessageClass)obj);
        }

        public override int GetHashCode()
        {
            // The hash is the enum number, from 0 to 24, and stays consistent with Equals.
            return (int)Value;
        }

        public static bool operator ==(ReaderMessageClass left, ReaderMessageClass right)
        {
            // The static object.Equals returns true when both sides are null and false when only
            // one is.
            return Equals(left, right);
        }

        public static bool operator !=(ReaderMessageClass left, ReaderMessageClass right)
        {
            // The inverse of ==, with the same handling of null.
            return !Equals(left, right);
        }
    }

    /// <summary>
    /// The numbers are explicit, so the 8 + N and 16 + N layout of the antenna groups does not
    /// depend on the order of the members.
    /// </summary>
    public enum EnumReaderMessage
    {
        /// <summary>
        /// Zero is also the default of the enum, so an EnumReaderMessage that was never assigned
        /// reads as NoFreeChannel.
        /// </summary>
        ReaderMessageNoFreeChannel = 0,
        ReaderMessageAntennaError1 = 1,
        ReaderMessageAntennaError2 = 2,
        ReaderMessageAntennaError3 = 3,
        ReaderMessageAntennaError4 = 4,
        ReaderMessageAntennaError5 = 5,
        ReaderMessageAntennaError6 = 6,
        ReaderMessageAntennaError7 = 7,
        ReaderMessageAntennaError8 = 8,
        /// <summary>
        /// The power-check block starts right after the eight antenna errors.
        /// </summary>
        ReaderMessageETSIPowerCheckAntenna1 = 9,
        ReaderMessageETSIPowerCheckAntenna2 = 10,
        ReaderMessageETSIPowerCheckAntenna3 = 11,
        ReaderMessageETSIPowerCheckAntenna4 = 12,
        ReaderMessageETSIPowerCheckAntenna5 = 13,
        ReaderMessageETSIPowerCheckAntenna6 = 14,
        ReaderMessageETSIPowerCheckAntenna7 = 15,
        ReaderMessageETSIPowerCheckAntenna8 = 16,
        /// <summary>
        /// The over-current block starts right after the eight power checks.
        /// </summary>
        ReaderMessageEVSANEXOverCurrent1 = 17,
        ReaderMessageEVSANEXOverCurrent2 = 18,
        ReaderMessageEVSANEXOverCurrent3 = 19,
        ReaderMessageEVSANEXOverCurrent4 = 20,
        ReaderMessageEVSANEXOverCurrent5 = 21,
        ReaderMessageEVSANEXOverCurrent6 = 22,
        ReaderMessageEVSANEXOverCurrent7 = 23,
        ReaderMessageEVSANEXOverCurrent8 = 24
    }
}
