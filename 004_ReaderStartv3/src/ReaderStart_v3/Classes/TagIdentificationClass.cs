using System.Collections.Generic;

namespace ReaderStartV3.Classes
{
    /// <summary>A tag manufacturer or tag type as coded in the first two TID words (class identifier 0xE2).</summary>
    public class TagIdentificationEntryClass
    {
        public TagIdentificationEntryClass(uint id, string description, uint mask = 0xFFF)
        {
            Id = id;
            Description = description;
            Mask = mask;
        }

        public uint Id { get; }
        public uint Mask { get; }
        public string Description { get; }
    }

    /// <summary>Identifies a Gen2 tag by the 12 bits after the class identifier (XTID/S/F flags + mask designer ID).</summary>
    public class TagIdentificationClass
    {
        public TagIdentificationClass(uint mdid, string manufacturer, List<TagIdentificationEntryClass> tagTypes = null)
        {
            TagManufacturer = new TagIdentificationEntryClass(mdid, manufacturer);
            TagTypes = tagTypes ?? new List<TagIdentificationEntryClass>();
        }

        public TagIdentificationEntryClass TagManufacturer { get; }
        public List<TagIdentificationEntryClass> TagTypes { get; }

        /// <summary>Mask designer IDs (GS1 EPC Tag Data Standard), each with and without the XTID flag (0x800).</summary>
        public static List<TagIdentificationClass> TagIdentifications { get; } = Build(new Dictionary<uint, string>
        {
            { 0x001, "Impinj" },
            { 0x002, "Texas Instruments" },
            { 0x003, "Alien Technology" },
            { 0x004, "Intelleflex" },
            { 0x005, "Atmel" },
            { 0x006, "NXP" },
            { 0x007, "STMicroelectronics" },
            { 0x008, "EP Microelectronics" },
            { 0x009, "Motorola" },
            { 0x00B, "EM Microelectronic" },
            { 0x00C, "Renesas" },
        });

        private static List<TagIdentificationClass> Build(Dictionary<uint, string> manufacturers)
        {
            var list = new List<TagIdentificationClass>();
            foreach (var m in manufacturers)
            {
                list.Add(new TagIdentificationClass(m.Key, m.Value));
                list.Add(new TagIdentificationClass(m.Key | 0x800, m.Value));
            }
            return list;
        }
    }
}
