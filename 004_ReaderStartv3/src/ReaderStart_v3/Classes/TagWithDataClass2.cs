using System;
using Caliburn.Micro;
using RRU4DotNet;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// A tag of the basic reading list: kept apart by port and property, EVSANEX antenna property and the PC's toggle bit (PC_T),
    /// with every distinct data content read from it (Data2).
    /// </summary>
    public class TagWithDataClass2 : TagWithDataClass
    {
        public TagWithDataClass2(CEPC pEPC, byte ubPort, string propertyAsString, bool pc_t) : base(pEPC, ubPort)
        {
            PropertyAsString = propertyAsString;
            PC_T = pc_t;
            FirstRead = DateTime.Now;
            PropertyChanged += (_, e) => { if (e.PropertyName == nameof(RSSIDBM)) NotifyOfPropertyChange(nameof(RSSIDBMDouble)); };
        }

        public string PropertyAsString { get; }
        public bool PC_T { get; }
        public DateTime FirstRead { get; }
        public int EPCBitCount => (EPC?.GetEPCWordLength() ?? 0) * 16;

        /// <summary>The reader reports the RSSI in dBm as tenths.</summary>
        public double RSSIDBMDouble => RSSIDBM / 10.0;

        public BindableCollection<TagDataClass2> Data2 { get; } = new BindableCollection<TagDataClass2>();
    }
}
