/*
 * Tracks one tag across inventory cycles. Its EPC and the combined port and property byte are
 * fixed at construction and form its identity, while the caller updates the reading metadata and
 * counters, which notify bindings only on change. Equals and == need the same byte and EPCs equal
 * under CEPC.Compare; EPCComparer drops the byte so that one EPC matches across ports. Both hash
 * codes depend only on the fixed members, so updating a tag does not move it within a hash set.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using ReaderStartV3.Helper;
using RRU4DotNet;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// A tag seen by the reader: its EPC, the port (low nibble) and EVSANEX antenna property (high nibble) it answered on,
    /// and the metadata of its last reading. Equal tags have the same EPC on the same port and property.
    /// </summary>
    public class TagClass : PropertyChangedBase
    {
        #region Constructors

        /// <summary>
        /// Uses port byte 0, meaning port 0 and property 0.
        /// </summary>
        public TagClass(CEPC pEPC) : this(pEPC, 0)
        {
        }

        public TagClass(CEPC pEPC, byte ubPort)
        {
            EPC = pEPC;
            PortAndProperty = ubPort;
        }

        #endregion Constructors

        #region Identity

        public CEPC EPC { get; }
        public string EPCAsString => EPC?.ToString();
        public string EPCAsFormattedString => EPC?.FormatNullEPC(" ");
        public byte PortAndProperty { get; }
        /// <summary>
        /// For example, 0x23 gives port 3 and property 2; both range from 0 to 15.
        /// </summary>
        public int Port => PortAndProperty & 0x0F;
        public int Property => PortAndProperty >> 4;

        #endregion Identity

        #region Metadata of the last reading

        private ushort? _pc;
        /// <summary>
        /// Set stores the value and notifies only if it differs, and null stays distinct from 0.
        /// </summary>
        public ushort? PC { get => _pc; set => Set(ref _pc, value); }

        private ushort? _xpcw1;
        public ushort? XPCW1 { get => _xpcw1; set => Set(ref _xpcw1, value); }

        private ushort? _xpcw2;
        public ushort? XPCW2 { get => _xpcw2; set => Set(ref _xpcw2, value); }

        private byte _rssi;
        public byte RSSI { get => _rssi; set => Set(ref _rssi, value); }

        private short _rssiDBM;
        public short RSSIDBM { get => _rssiDBM; set => Set(ref _rssiDBM, value); }

        private double _frequency;
        public double Frequency { get => _frequency; set => Set(ref _frequency, value); }

        private double _tagPhase;
        public double TagPhase { get => _tagPhase; set => Set(ref _tagPhase, value); }

        private uint _timestamp;
        public uint Timestamp { get => _timestamp; set => Set(ref _timestamp, value); }

        private DateTime _lastRead;
        public DateTime LastRead { get => _lastRead; set => Set(ref _lastRead, value); }

        private bool _multipleTag;
        /// <summary>Another tag with the same EPC answered as well.</summary>
        public bool MultipleTag { get => _multipleTag; set => Set(ref _multipleTag, value); }

        #endregion Metadata of the last reading

        #region Counters

        /// <summary>
        /// This is a plain property, so changing it raises no notification, unlike the counters
        /// below.
        /// </summary>
        public bool ReadThisCycle { get; set; }

        private int _colorValue;
        /// <summary>6 when read in this cycle, one less for every cycle without a reading, down to 0.</summary>
        public int ColorValue { get => _colorValue; set => Set(ref _colorValue, value); }

        private int? _cycles;
        public int? Cycles { get => _cycles; set => Set(ref _cycles, value); }

        private int? _reads;
        public int? Reads { get => _reads; set => Set(ref _reads, value); }

        private int _nonReads;
        public int NonReads { get => _nonReads; set => Set(ref _nonReads, value); }

        /// <summary>
        /// A null count is treated as 0, so the first call gives 1.
        /// </summary>
        public void IncrementCycles() => Cycles = (Cycles ?? 0) + 1;

        public void IncrementReads() => Reads = (Reads ?? 0) + 1;

        public void IncrementNonReads() => NonReads++;

        public void ClearNonReads() => NonReads = 0;

        /// <summary>
        /// Lowers the value by one and stops at 0; raising it again is left to the caller.
        /// </summary>
        public void DecrementColorValue()
        {
            if (ColorValue > 0)
                ColorValue--;
        }

        #endregion Counters

        #region Operators

        /// <summary>Compares tags by their EPC only.</summary>
        public static IEqualityComparer<TagClass> EPCComparer { get; } = new EPCEqualityComparer();

        private sealed class EPCEqualityComparer : IEqualityComparer<TagClass>
        {
            /// <summary>
            /// Two nulls, or the same object, are equal, while a null tag or one without an EPC
            /// never equals a different object.
            /// </summary>
            public bool Equals(TagClass x, TagClass y) => ReferenceEquals(x, y) || (x?.EPC != null && x.EPC.Compare(y?.EPC));

            /// <summary>
            /// Tags equal under Compare need the same EPC text for this hash to stay consistent; a
            /// missing tag or EPC hashes to 0.
            /// </summary>
            public int GetHashCode(TagClass obj) => obj?.EPCAsString?.GetHashCode() ?? 0;
        }

        private bool Equals(TagClass other)
        {
            return PortAndProperty == other.PortAndProperty && EPCComparer.Equals(this, other);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            return obj is TagClass other && Equals(other);
        }

        /// <summary>
        /// XOR with the byte gives the same EPC on different ports different hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return EPCComparer.GetHashCode(this) ^ PortAndProperty;
        }

        public static bool operator ==(TagClass left, TagClass right)
        {
            // This resolves to the static object.Equals, which handles null and identity before
            // calling the override, so == does not recurse.
            return Equals(left, right);
        }

        public static bool operator !=(TagClass left, TagClass right)
        {
            return !Equals(left, right);
        }

        #endregion Operators
    }
}
