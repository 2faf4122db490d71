/*
 * Builds a static table of tag manufacturers and their models for identifying a tag from its TID.
 * For each mask designer ID it adds eight entries, one per combination of the XTID, S and F flags,
 * so the 12 bits after the class identifier match as read, flags included. Every entry of a
 * manufacturer refers to that manufacturer's model list from _tagTypes, or to an empty list when
 * it has none. _tagTypes is declared above TagIdentifications because Build reads it while static
 * fields initialize in text order.
 */
using System.Collections.Generic;

namespace ReaderStartV3.Classes
{
    /// <summary>A tag manufacturer or tag type as coded in the first two TID words (class identifier 0xE2).</summary>
    public class TagIdentificationEntryClass
    {
        /// <summary>
        /// Mask defaults to 0xFFF, which covers all twelve bits.
        /// </summary>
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
            // The manufacturer entry's Id includes the flag bits, such as 0x806, and uses the
            // default mask.
            TagManufacturer = new TagIdentificationEntryClass(mdid, manufacturer);
            // A given list is stored, not copied, so the eight entries of one manufacturer share
            // it and changing it changes all eight. Null gives each instance its own empty list.
            TagTypes = tagTypes ?? new List<TagIdentificationEntryClass>();
        }

        public TagIdentificationEntryClass TagManufacturer { get; }
        public List<TagIdentificationEntryClass> TagTypes { get; }

        /// <summary>Tag model numbers (the 12 bits after the mask designer ID) of the manufacturers' public data sheets.</summary>
        private static readonly Dictionary<uint, List<TagIdentificationEntryClass>> _tagTypes = new Dictionary<uint, List<TagIdentificationEntryClass>>
        {
            {
                0x001, new List<TagIdentificationEntryClass>
                {
                    new TagIdentificationEntryClass(0x100, "Monza 4D"),
                    new TagIdentificationEntryClass(0x105, "Monza 4QT"),
                    new TagIdentificationEntryClass(0x10C, "Monza 4E"),
                    new TagIdentificationEntryClass(0x114, "Monza 4i"),
                    new TagIdentificationEntryClass(0x130, "Monza 5"),
                    new TagIdentificationEntryClass(0x160, "Monza R6"),
                    new TagIdentificationEntryClass(0x170, "Monza R6-P"),
                    new TagIdentificationEntryClass(0x190, "M750"),
                    new TagIdentificationEntryClass(0x191, "M730"),
                }
            },
            {
                0x003, new List<TagIdentificationEntryClass>
                {
                    new TagIdentificationEntryClass(0x411, "Higgs-2"),
                    new TagIdentificationEntryClass(0x412, "Higgs-3"),
                    new TagIdentificationEntryClass(0x414, "Higgs-4"),
                }
            },
            {
                0x006, new List<TagIdentificationEntryClass>
                {
                    new TagIdentificationEntryClass(0x003, "UCODE G2XM"),
                    new TagIdentificationEntryClass(0x004, "UCODE G2XL"),
                    new TagIdentificationEntryClass(0x806, "UCODE G2iL"),
                    new TagIdentificationEntryClass(0x807, "UCODE G2iL+"),
                    new TagIdentificationEntryClass(0x80A, "UCODE G2iM"),
                    new TagIdentificationEntryClass(0x80B, "UCODE G2iM+"),
                    new TagIdentificationEntryClass(0x810, "UCODE 7"),
                    new TagIdentificationEntryClass(0x894, "UCODE 8"),
                    new TagIdentificationEntryClass(0x915, "UCODE 9"),
                }
            },
        };

        /// <summary>Mask designer IDs (GS1 EPC Tag Data Standard), each with every combination of the XTID (0x800), S (0x400) and F (0x200) flags.</summary>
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
                // This leaves tagTypes null for manufacturers without models, such as 0x002, and
                // the constructor then supplies an empty list.
                _tagTypes.TryGetValue(m.Key, out var tagTypes);
                // Flags run 0x000, 0x200 and so on up to 0xE00, eight steps. For 0x006 this gives
                // the IDs 0x006, 0x206, 0x406, 0x606, 0x806, 0xA06, 0xC06 and 0xE06, and the
                // eleven manufacturers give 88 entries.
                for (uint flags = 0; flags <= 0xE00; flags += 0x200) // XTID (0x800), S (0x400) and F (0x200) flags
                    list.Add(new TagIdentificationClass(m.Key | flags, m.Value, tagTypes));
            }
            return list;
        }
    }
}
