/*
 * Defines a fixed catalog of antenna settings, each pairing a display key with a byte value and
 * the EVSANEX type it belongs to. The private constructor makes the static properties the only
 * instances. AntennaProperties gathers those nine instances into one list, five for WiRa70 and
 * four for WiRa30CSB. Because the key "All" and the byte 0 occur under both types, an entry is
 * identified by its key together with EVSANEXType rather than by its key alone.
 */
using System.Collections.Generic;

namespace ReaderStartV3.Classes
{
    internal class EVSANEXAntennaPropertyClass
    {
        public string Key { get; }
        public byte Value { get; }
        public EVSANEXAntennaClass.EnumEVSANEXType EVSANEXType { get; }
        /// <summary>
        /// Private, so no other code can create entries, and the set stays closed at the static
        /// properties below.
        /// </summary>
        private EVSANEXAntennaPropertyClass(string key, byte value, EVSANEXAntennaClass.EnumEVSANEXType evsanexType)
        {
            this.Key = key;
            this.Value = value;
            this.EVSANEXType = evsanexType;
        }

        /// <summary>
        /// Value 0 belongs only to the two "All" entries; every other entry uses a non-zero byte.
        /// </summary>
        public static EVSANEXAntennaPropertyClass WiRa_70_EVSANEXAntennaProperty_All { get; } = new EVSANEXAntennaPropertyClass(
                "All", // 이 값은 Key로 쓰이기때문에 null과 중복되지 않도록.
                0,
                EVSANEXAntennaClass.EnumEVSANEXType.WiRa70);
        public static EVSANEXAntennaPropertyClass WiRa_70_EVSANEXAntennaProperty_RHCP { get; } = new EVSANEXAntennaPropertyClass(
                "RHCP", 
                252, 
                EVSANEXAntennaClass.EnumEVSANEXType.WiRa70);
        public static EVSANEXAntennaPropertyClass WiRa_70_EVSANEXAntennaProperty_LHCP { get; } = new EVSANEXAntennaPropertyClass(
                "LHCP", 
                240, 
                EVSANEXAntennaClass.EnumEVSANEXType.WiRa70);
        public static EVSANEXAntennaPropertyClass WiRa_70_EVSANEXAntennaProperty_HP { get; } = new EVSANEXAntennaPropertyClass(
                "HP", 
                249, 
                EVSANEXAntennaClass.EnumEVSANEXType.WiRa70);
        /// <summary>
        /// The same byte can repeat across types: 249 here for HP is also the value of the R entry
        /// under WiRa30CSB.
        /// </summary>
        public static EVSANEXAntennaPropertyClass WiRa_70_EVSANEXAntennaProperty_VP { get; } = new EVSANEXAntennaPropertyClass(
                "VP", 
                250, 
                EVSANEXAntennaClass.EnumEVSANEXType.WiRa70);

        public static EVSANEXAntennaPropertyClass WiRa_30_CSB_EVSANEXAntennaProperty_All { get; } = new EVSANEXAntennaPropertyClass(
                "All", 
                0, 
                EVSANEXAntennaClass.EnumEVSANEXType.WiRa30CSB);
        public static EVSANEXAntennaPropertyClass WiRa_30_CSB_EVSANEXAntennaProperty_L { get; } = new EVSANEXAntennaPropertyClass(
                "L", 
                251, 
                EVSANEXAntennaClass.EnumEVSANEXType.WiRa30CSB);
        public static EVSANEXAntennaPropertyClass WiRa_30_CSB_EVSANEXAntennaProperty_C { get; } = new EVSANEXAntennaPropertyClass(
                "C",
                246,
                EVSANEXAntennaClass.EnumEVSANEXType.WiRa30CSB);

        public static EVSANEXAntennaPropertyClass WiRa_30_EVSANEXAntennaProperty_R { get; } = new EVSANEXAntennaPropertyClass(
                "R",
                249,
                EVSANEXAntennaClass.EnumEVSANEXType.WiRa30CSB);


        /// <summary>
        /// Static initializers run in textual order, so this list must stay after the properties it
        /// reads. If it were moved above them, it would be filled with nulls.
        /// </summary>
        public static List<EVSANEXAntennaPropertyClass> AntennaProperties { get; } = new List<EVSANEXAntennaPropertyClass>
        {
            EVSANEXAntennaPropertyClass.WiRa_70_EVSANEXAntennaProperty_All,
            EVSANEXAntennaPropertyClass.WiRa_70_EVSANEXAntennaProperty_RHCP,
            EVSANEXAntennaPropertyClass.WiRa_70_EVSANEXAntennaProperty_LHCP,
            EVSANEXAntennaPropertyClass.WiRa_70_EVSANEXAntennaProperty_HP,
            EVSANEXAntennaPropertyClass.WiRa_70_EVSANEXAntennaProperty_VP,
            EVSANEXAntennaPropertyClass.WiRa_30_CSB_EVSANEXAntennaProperty_All,
            EVSANEXAntennaPropertyClass.WiRa_30_CSB_EVSANEXAntennaProperty_L,
            EVSANEXAntennaPropertyClass.WiRa_30_CSB_EVSANEXAntennaProperty_C,
            EVSANEXAntennaPropertyClass.WiRa_30_EVSANEXAntennaProperty_R
        };
    }
}
