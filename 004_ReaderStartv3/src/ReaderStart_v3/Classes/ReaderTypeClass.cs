/*
 * Keeps a fixed catalogue of reader types, where each entry pairs an eight-digit type number
 * string with a description and two LED flags. The static ReaderTypes list is built once, before
 * the class is first used, and no entry can change after construction because every property is
 * get-only. Type numbers in the table are all distinct. Descriptions repeat, for example "RRU 4500
 * ETSI" under 52010288 and 52010573, so a description alone does not identify an entry. Entries
 * are not in numeric order (52010402 precedes 52010287), so finding a type means searching the
 * list, not relying on position.
 */
using System.Collections.Generic;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class ReaderTypeClass
    {
        #region Types
        /// <summary>
        /// The table falls into two runs. Every entry before 52010287 has both flags false. From
        /// 52010287 on, every entry has the basic flag true, and the high-end flag is true only
        /// where the basic flag is also true: 52010287 is (true, false) and 52010288 is (true,
        /// true). The property has no setter, but it returns the same List instance each time, so
        /// every caller sees any change made to its contents.
        /// </summary>
        public static List<ReaderTypeClass> ReaderTypes { get; } = new List<ReaderTypeClass>
        {
            new ReaderTypeClass("52010009", "RRUI4-RS4-E4", false, false),
            new ReaderTypeClass("52010017", "RRUI4-ETH-E4", false, false),
            new ReaderTypeClass("52010018", "RRUI4-ETG-E4", false, false),
            new ReaderTypeClass("52010019", "RRUI4-RS4-E5", false, false),
            new ReaderTypeClass("52010022", "RRUI4-RS4-E6", false, false),
            new ReaderTypeClass("52010025", "RRUI4-RS4-U4", false, false),
            new ReaderTypeClass("52010027", "RRUI4-ETH-U4", false, false),
            new ReaderTypeClass("52010029", "RRUI4-RS4-U5", false, false),
            new ReaderTypeClass("52010032", "RRUI4-RS4-U6", false, false),
            new ReaderTypeClass("52010093", "RRU4-RS4-E6", false, false),
            new ReaderTypeClass("52010094", "RRU4-ETG-E6", false, false),
            new ReaderTypeClass("52010095", "RRU4-ETL-E6", false, false),
            new ReaderTypeClass("52010096", "RRU4-RS4-U6", false, false),
            new ReaderTypeClass("52010097", "RRU4-ETG-U6", false, false),
            new ReaderTypeClass("52010098", "RRU4-ETL-U6", false, false),
            new ReaderTypeClass("52010099", "ARU4-RS4-E6", false, false),
            new ReaderTypeClass("52010100", "ARU4-ETG-E6", false, false),
            new ReaderTypeClass("52010101", "ARU4-ETL-E6", false, false),
            new ReaderTypeClass("52010103", "ARU4-ETG-U6", false, false),
            new ReaderTypeClass("52010104", "ARU4-ETL-U6", false, false),
            new ReaderTypeClass("52010135", "M-ARU RS232 ETSI", false, false),
            new ReaderTypeClass("52010136", "M-ARU RS232 FCC", false, false),
            new ReaderTypeClass("52010167", "ATEX-RRU4-ETG-E6", false, false),
            new ReaderTypeClass("52010168", "ATEX-ARU4-ETG-E6", false, false),
            new ReaderTypeClass("52010180", "RRU4-ELC-E6", false, false),
            new ReaderTypeClass("52010181", "RRU4-ELC-U6", false, false),
            new ReaderTypeClass("52010190", "ERU4-ETG-E4", false, false),
            new ReaderTypeClass("52010191", "ERU4-ETG-U4", false, false),
            new ReaderTypeClass("52010198", "M-ARU ETH ETSI", false, false),
            new ReaderTypeClass("52010225", "ARU4-ELK-E6", false, false),
            new ReaderTypeClass("52010226", "ARU4-ELK-U6", false, false),
            new ReaderTypeClass("52010263", "ARU4-CSB-ELC-EU", false, false),
            new ReaderTypeClass("52010264", "ARU-CSB-ELC-FCC", false, false),
            new ReaderTypeClass("52010270", "ARU4-ELC-E6", false, false),
            new ReaderTypeClass("52010271", "ARU4-ELC-U6", false, false),
            new ReaderTypeClass("52010339", "M-ARU USB ETSI", false, false),
            new ReaderTypeClass("52010402", "RRU4-ELC-SH6", false, false),
            new ReaderTypeClass("52010403", "RRU4-ELC-SL6", false, false),
            new ReaderTypeClass("52010287", "RRU 4400 ETSI", true, false),
            new ReaderTypeClass("52010288", "RRU 4500 ETSI", true, true),
            new ReaderTypeClass("52010289", "RRU 4560 ETSI", true, true),
            new ReaderTypeClass("52010290", "RRU 4570 ETSI", true, true),
            new ReaderTypeClass("52010291", "ARU 3400 ETSI", true, false),
            new ReaderTypeClass("52010292", "ARU 3500 ETSI", true, true), 
            new ReaderTypeClass("52010293", "ARU 3560 ETSI", true, true),
            new ReaderTypeClass("52010294", "ARU 3570 ETSI", true, true),
            new ReaderTypeClass("52010295", "RRU 4400 FCC", true, false),
            new ReaderTypeClass("52010296", "RRU 4500 FCC", true, true),
            new ReaderTypeClass("52010297", "RRU 4560 FCC", true, true),
            new ReaderTypeClass("52010298", "RRU 4570 FCC", true, true),
            new ReaderTypeClass("52010299", "ARU 3400 FCC", true, false),
            new ReaderTypeClass("52010300", "ARU 3500 FCC", true, true),
            new ReaderTypeClass("52010301", "ARU 3560 FCC", true, true),
            new ReaderTypeClass("52010302", "ARU 3570 FCC", true, true),
            new ReaderTypeClass("52010340", "ARU 8500 ETSI", true, false),
            new ReaderTypeClass("52010348", "ARU 2400 ETSI", true, false),
            new ReaderTypeClass("52010349", "ARU 2400 FCC", true, false),
            new ReaderTypeClass("52010448", "RRU 4500 EGYPT", true, true),
            new ReaderTypeClass("52010454", "RRU 4500 CCC", true, true),
            new ReaderTypeClass("52010482", "RRU 6500 ETSI", true, true),
            new ReaderTypeClass("52010512", "ARU 2400 ETSI", true, false),
            new ReaderTypeClass("52010536", "RRU 4500 SINGAPORE HP HB", true, true),
            new ReaderTypeClass("52010537", "ARU 2400 SINGAPORE LP HB", true, false),
            new ReaderTypeClass("52010551", "RRU 1400 ETSI", true, false),
            new ReaderTypeClass("52010552", "RRU 1400 FCC", true, false),            
            new ReaderTypeClass("52010573", "RRU 4500 ETSI", true, true),
            new ReaderTypeClass("52010574", "ARU 3500 ETSI", true, true),
            new ReaderTypeClass("52010585", "RRU 1400 SINGAPORE", true, false),
            new ReaderTypeClass("52010592", "RRU 7700 ETSI", true, true),
            new ReaderTypeClass("52010593", "ARU 7700 ETSI", true, true),
            new ReaderTypeClass("52010594", "RRU 7700 FCC", true, true),
            new ReaderTypeClass("52010595", "ARU 7700 FCC", true, true),
            new ReaderTypeClass("52010664", "ARU 2401 FCC", true, false),

        };
        #endregion

        /// <summary>
        /// Stores the four arguments exactly as given, without validation, so null or empty strings
        /// are accepted. The argument order is type number, description, basic flag, then high-end
        /// flag, which matches the column order of the table rows above.
        /// </summary>
        public ReaderTypeClass(string typeNumber, string description, bool hasBasicLED, bool hasHighEndLED)
        {
            TypeNumber = typeNumber;
            Description = description;
            HasBasicLED = hasBasicLED;
            HasHighEndLED = hasHighEndLED;
        }

        /// <summary>
        /// Each table value is an eight-digit string beginning with 5201 and appears only once in
        /// ReaderTypes.
        /// </summary>
        public string TypeNumber { get; }
        /// <summary>
        /// Not unique across the table; "ARU 2400 ETSI", for instance, appears under both 52010348
        /// and 52010512.
        /// </summary>
        public string Description { get; }
        /// <summary>
        /// True for every entry from 52010287 onward in the table and false for all entries before
        /// it.
        /// </summary>
        public bool HasBasicLED { get; }
        /// <summary>
        /// In the table this is only true where HasBasicLED is also true, so there is no (false,
        /// true) combination.
        /// </summary>
        public bool HasHighEndLED { get; }
    }
}
