/*
 * Catalogue of selectable antenna types, each fixing a description, order number, gain, optional
 * maximum input and range category. The private constructor allows only the static entries below;
 * AntennaTypes lists all 25 of them in display order, custom entry first. IsCustomAntenna is
 * derived from the range, so only the entry with the Custom range reports true. Gain is the only
 * settable property, and since entries are shared static objects, a change to it is seen by every
 * holder of that entry.
 */
using System;
using System.Collections.Generic;
using System.Resources;

namespace ReaderStartV3.Classes
{
    public class AntennaTypeClass
    {
        #region Public Enumerations

        /// <summary>
        /// Category used to group entries; Custom is used only by the custom entry.
        /// </summary>
        public enum EnumAntennaTypeRange
        {
            Custom,
            WideRange,
            MidRange,
            LowRange,
            SMSH
        }

        #endregion Public Enumerations

        #region Private Constructors

        /// <summary>
        /// toolTip defaults to null and none of the entries below passes one, so ToolTip stays null
        /// for all of them.
        /// </summary>
        private AntennaTypeClass(string description,
                                 string orderNumber,
                                 double gain,
                                 double? maxInput,
                                 EnumAntennaTypeRange antennaTypeRange,
                                 string toolTip = null)
        {
            Description = description;
            OrderNumber = orderNumber;
            Gain = gain;
            MaxInput = maxInput;
            AntennaTypeRange = antennaTypeRange;
            // Derived from the range rather than passed in, so a new entry with the Custom range
            // would also count as a custom antenna.
            IsCustomAntenna = antennaTypeRange == EnumAntennaTypeRange.Custom;
            ToolTip = toolTip;
        }

        #endregion Private Constructors

        #region Public Properties

        /// <summary>
        /// Has no order number and no maximum input; its 5.25 gain is only a starting value that
        /// can be overwritten through the Gain setter.
        /// </summary>
        public static AntennaTypeClass AntennaTypeCustomAntenna { get; } = new AntennaTypeClass(Properties.Resources.CustomAntenna,
                                                                                                null,
                                                                                                5.25,
                                                                                                null,
                                                                                                EnumAntennaTypeRange.Custom);

        /// <summary>
        /// Carries the same gain (8.5) and maximum input (29.65) as the WRA 7070 ETSI entry; only
        /// description and order number tell them apart.
        /// </summary>
        public static AntennaTypeClass AntennaType52010078 { get; } = new AntennaTypeClass("Gen2 Wide Range ETSI 70°",
                                                                                           "52010078",
                                                                                           8.5,
                                                                                           29.65,
                                                                                           EnumAntennaTypeRange.WideRange);

        /// <summary>
        /// ETSI half of a pair with the next entry: gain 11.5 and maximum 26.65 here against 11.0
        /// and 28 for the FCC one.
        /// </summary>
        public static AntennaTypeClass AntennaType52010086 { get; } = new AntennaTypeClass("Wide Range ETSI 30°/70°",
                                                                                           "52010086",
                                                                                           11.5,
                                                                                           26.65,
                                                                                           EnumAntennaTypeRange.WideRange);

        /// <summary>
        /// Integer literals such as 28 convert implicitly to the nullable double parameter.
        /// </summary>
        public static AntennaTypeClass AntennaType52010087 { get; } = new AntennaTypeClass("Wide Range FCC 30°/70°",
                                                                                           "52010087",
                                                                                           11.0,
                                                                                           28,
                                                                                           EnumAntennaTypeRange.WideRange);

        /// <summary>
        /// Linear ETSI/FCC pair with the next entry: 14.0 and 24.15 here against 13.0 and 26 there.
        /// </summary>
        public static AntennaTypeClass AntennaType52010248 { get; } = new AntennaTypeClass("Wide Range ETSI 30°/70° linear",
                                                                                           "52010248",
                                                                                           14.0,
                                                                                           24.15,
                                                                                           EnumAntennaTypeRange.WideRange);

        public static AntennaTypeClass AntennaType52010249 { get; } = new AntennaTypeClass("Wide Range FCC 30°/70° linear",
                                                                                           "52010249",
                                                                                           13.0,
                                                                                           26,
                                                                                           EnumAntennaTypeRange.WideRange);

        /// <summary>
        /// In this pair the FCC entry has the higher gain, 16.0 against 15.5 here, and also the
        /// higher maximum, 23.0 against 22.65.
        /// </summary>
        public static AntennaTypeClass AntennaType52010251 { get; } = new AntennaTypeClass("Wide Range ETSI 40°/40° linear",
                                                                                           "52010251",
                                                                                           15.5,
                                                                                           22.65,
                                                                                           EnumAntennaTypeRange.WideRange);

        public static AntennaTypeClass AntennaType52010252 { get; } = new AntennaTypeClass("Wide Range FCC 40°/40° linear",
                                                                                           "52010252",
                                                                                           16.0,
                                                                                           23.0,
                                                                                           EnumAntennaTypeRange.WideRange);

        /// <summary>
        /// Mid range pair with the next entry: both use gain 2.5, and only the maximum differs,
        /// 32.65 here against 30.
        /// </summary>
        public static AntennaTypeClass AntennaType52010082 { get; } = new AntennaTypeClass("Mid Range ETSI 100°/100°",
                                                                                           "52010082",
                                                                                           2.5,
                                                                                           32.65,
                                                                                           EnumAntennaTypeRange.MidRange);

        public static AntennaTypeClass AntennaType52010083 { get; } = new AntennaTypeClass("Mid Range FCC 100°/100°",
                                                                                           "52010083",
                                                                                           2.5,
                                                                                           30,
                                                                                           EnumAntennaTypeRange.MidRange);

        /// <summary>
        /// One entry covers both ETSI and FCC, with gain 5.25 and maximum 30.
        /// </summary>
        public static AntennaTypeClass AntennaType52010172 { get; } = new AntennaTypeClass("Short Mid Range ETSI/FCC 100°/100°",
                                                                                           "52010172",
                                                                                           5.25,
                                                                                           30,
                                                                                           EnumAntennaTypeRange.MidRange);

        /// <summary>
        /// The ETSI and FCC low range entries have identical figures, 5.25 and 27; only description
        /// and order number differ.
        /// </summary>
        public static AntennaTypeClass AntennaType52010084 { get; } = new AntennaTypeClass("Low Range ETSI",
                                                                                           "52010084",
                                                                                           5.25,
                                                                                           27,
                                                                                           EnumAntennaTypeRange.LowRange);

        public static AntennaTypeClass AntennaType52010085 { get; } = new AntennaTypeClass("Low Range FCC",
                                                                                           "52010085",
                                                                                           5.25,
                                                                                           27,
                                                                                           EnumAntennaTypeRange.LowRange);

        /// <summary>
        /// Filed under LowRange despite the separate description, with maximum 30 rather than the
        /// 27 of the other two low range entries.
        /// </summary>
        public static AntennaTypeClass AntennaType52010092 { get; } = new AntennaTypeClass("Ultra Low Range ETSI / FCC",
                                                                                           "52010092",
                                                                                           5.25,
                                                                                           30,
                                                                                           EnumAntennaTypeRange.LowRange);

        public static AntennaTypeClass AntennaType52010333 { get; } = new AntennaTypeClass("WRA 7070 ETSI",
                                                                                           "52010333",
                                                                                           8.5,
                                                                                           29.65,
                                                                                           EnumAntennaTypeRange.WideRange);

        /// <summary>
        /// Differs from its ETSI counterpart only in maximum input, 30 against 29.65.
        /// </summary>
        public static AntennaTypeClass AntennaType52010334 { get; } = new AntennaTypeClass("WRA 7070 FCC",
                                                                                           "52010334",
                                                                                           8.5,
                                                                                           30,
                                                                                           EnumAntennaTypeRange.WideRange);

        /// <summary>
        /// First of five SMSH entries; this one covers both ETSI and FCC with gain 5.25 and maximum
        /// 30.
        /// </summary>
        public static AntennaTypeClass AntennaType52010219 { get; } = new AntennaTypeClass("Smart Shelf ETSI / FCC",
                                                                                           "52010219",
                                                                                           5.25,
                                                                                           30,
                                                                                           EnumAntennaTypeRange.SMSH);

        /// <summary>
        /// High gain pair with the next entry: 4.5 and 33.65 here against 5.00 and 30 for FCC.
        /// </summary>
        public static AntennaTypeClass AntennaType52010260 { get; } = new AntennaTypeClass("Smart Shelf High Gain ETSI",
                                                                                           "52010260",
                                                                                           4.5,
                                                                                           33.65,
                                                                                           EnumAntennaTypeRange.SMSH);

        public static AntennaTypeClass AntennaType52010319 { get; } = new AntennaTypeClass("Smart Shelf High Gain FCC",
                                                                                           "52010319",
                                                                                           5.00,
                                                                                           30,
                                                                                           EnumAntennaTypeRange.SMSH);

        /// <summary>
        /// Pair with the next entry: 5 and 33 here against 4.5 and 30 for FCC, so the ETSI entry
        /// has the higher gain in this pair.
        /// </summary>
        public static AntennaTypeClass AntennaType52010523 { get; } = new AntennaTypeClass("SMSH ETSI",
                                                                                           "52010523",
                                                                                           5,
                                                                                           33,
                                                                                           EnumAntennaTypeRange.SMSH);

        public static AntennaTypeClass AntennaType52010525 { get; } = new AntennaTypeClass("SMSH FCC",
                                                                                           "52010525",
                                                                                           4.5,
                                                                                           30,
                                                                                           EnumAntennaTypeRange.SMSH);

        /// <summary>
        /// Pair with the next entry, both gain 5.5; the maximum is 33 here and 30 for FCC. Both are
        /// WideRange despite the SMSH-like figures.
        /// </summary>
        public static AntennaTypeClass AntennaType52010423 { get; } = new AntennaTypeClass("WRA 6060 ETSI",
                                                                                           "52010423",
                                                                                           5.5,
                                                                                           33,
                                                                                           EnumAntennaTypeRange.WideRange);

        public static AntennaTypeClass AntennaType52010424 { get; } = new AntennaTypeClass("WRA 6060 FCC",
                                                                                           "52010424",
                                                                                           5.5,
                                                                                           30,
                                                                                           EnumAntennaTypeRange.WideRange);

        /// <summary>
        /// Pair with the next entry, both gain 11.5; the maximum is 26.15 here and 27.5 for FCC.
        /// </summary>
        public static AntennaTypeClass AntennaType52010583 { get; } = new AntennaTypeClass("WRA 3070 ETSI",
                                                                                           "52010583",
                                                                                           11.5,
                                                                                           26.15,
                                                                                           EnumAntennaTypeRange.WideRange);

        public static AntennaTypeClass AntennaType52010584 { get; } = new AntennaTypeClass("WRA 3070 FCC",
                                                                                           "52010584",
                                                                                           11.5,
                                                                                           27.5,
                                                                                           EnumAntennaTypeRange.WideRange);

        /// <summary>
        /// Order differs from declaration order: custom first, then ETSI wide range, FCC wide
        /// range, mid, low and SMSH groups. All 25 entries appear once, and the list must stay
        /// after them because static initializers run top to bottom.
        /// </summary>
        public static List<AntennaTypeClass> AntennaTypes { get; } = new List<AntennaTypeClass>
        {
            AntennaTypeCustomAntenna,
            AntennaType52010583,
            AntennaType52010333,
            AntennaType52010423,
            AntennaType52010086,
            AntennaType52010248,
            AntennaType52010251,
            AntennaType52010584,
            AntennaType52010334,
            AntennaType52010424,
            AntennaType52010087,
            AntennaType52010249,
            AntennaType52010252,
            AntennaType52010078,
            AntennaType52010082,
            AntennaType52010083,
            AntennaType52010172,
            AntennaType52010084,
            AntennaType52010085,
            AntennaType52010092,
            AntennaType52010523,
            AntennaType52010525,
            AntennaType52010219,
            AntennaType52010260,
            AntennaType52010319
        };

        public string Description { get; }

        /// <summary>
        /// Settable, unlike every other property, so the custom entry can take a user-entered gain;
        /// because entries are shared, setting it to 7 shows 7 wherever that entry is referenced.
        /// </summary>
        public double Gain { get; set; }

        /// <summary>
        /// Null only for the custom entry; every catalogue entry supplies a number.
        /// </summary>
        public double? MaxInput { get; }

        /// <summary>
        /// Null only for the custom entry.
        /// </summary>
        public string OrderNumber { get; }

        public EnumAntennaTypeRange AntennaTypeRange { get; }

        public bool IsCustomAntenna { get; }

        public string ToolTip { get; }

        #endregion Public Properties
    }
}
