/*
 * Holds a fixed catalogue of communication standards, one shared instance per
 * EnumCommunicationStandard member, each pairing the enum value with an ordered list of
 * FrequencyClass entries, a display string looked up in Resources and an optional minimum
 * VersionClass. Static initializers build every instance once, in declaration order, and
 * CommunicationStandardsWithFrequencies then gathers all of them except None and Special, whose
 * frequency lists are null. Identity rests on Value alone: Equals, GetHashCode and the == and !=
 * operators all compare the enum. The only mutable state is FirmwareWarning and its tooltip, which
 * notify bound views through Caliburn.Micro's PropertyChangedBase.
 */
using Caliburn.Micro;
using ReaderStartV3.Properties;
using System.Collections.Generic;
using System.Diagnostics;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// The debugger shows only the enum member, so two instances with the same Value but different
    /// Key or GroupAsString look identical there; expand the object to see those properties when
    /// they matter.
    /// </summary>
    [DebuggerDisplay("{Value}")]
    public class CommunicationStandardClass : PropertyChangedBase
    {
        #region constants

        /// <summary>
        /// These are public static fields, not const or readonly, so any code can reassign them at
        /// run time and every later reader sees the new text. Key and GroupAsString come from
        /// Resources, not from these fields.
        /// </summary>
        public static string StringCommunicationStandards = "CommunicationStandards";
        /// <summary>
        /// The region words here carry no High, Low or LowPower suffix and do not match the enum
        /// member names (for example "FCC" here against CommunicationStandardFCC in the enum).
        /// Enum.Parse on one of these strings therefore does not yield an EnumCommunicationStandard
        /// member.
        /// </summary>
        public static string StringAustralia = "Australia";
        public static string StringBrazil = "Brazil";
        public static string StringChina = "China";
        public static string StringEN302208 = "EN302208";
        public static string StringFCC = "FCC";
        public static string StringGuatemala = "Guatemala";
        public static string StringIndonesia = "Indonesia";
        public static string StringJapan = "Japan";
        public static string StringMalaysia = "Malaysia";
        public static string StringPeru = "Peru";
        public static string StringSingapore = "Singapore";
        public static string StringSouthKorea = "SouthKorea";
        public static string StringThailand = "Thailand";
        public static string StringVietnam = "Vietnam";
        public static string StringSpecial = "Special";
        public static string StringPhilippines = "Philippines";
        public static string StringElSalvador = "ElSalvador";
        public static string StringParaguay = "Paraguay";
        public static string StringHongKong = "HongKong";
        public static string StringSouthAfrica = "SouthAfrica";
        public static string StringMorocco = "Morocco";
        public static string StringIndia = "India";
        public static string StringArgentina = "Argentina";
        public static string StringColombia = "Colombia";
        /// <summary>
        /// Unlike every other field in this group, this one holds a single asterisk rather than a
        /// word.
        /// </summary>
        public static string StringStar = "*";

        #endregion

        #region enums

        /// <summary>
        /// Backed by byte, so every value must fit in 0 to 255. Values are neither contiguous nor
        /// in declaration order: no member has 1, and several are numbered apart from their
        /// neighbours. Casting a byte that matches no member gives a value whose ToString is the
        /// digits, and the constructor would then use that digit string as both resource name and
        /// fallback text.
        /// </summary>
        public enum EnumCommunicationStandard : byte
        {
            /// <summary>
            /// Zero is the default for a field of this enum type, so an uninitialised
            /// EnumCommunicationStandard reads as None, whose static instance has null Frequencies.
            /// Renaming any member changes its ToString and therefore the resource name the
            /// constructor looks up; a member without a matching resource entry shows its raw name
            /// instead.
            /// </summary>
            CommunicationStandardNone = 0,
            /// <summary>
            /// ETSI (2) and ETSIUB (3) are separate members with separate static instances and
            /// separate resource names, since each lookup uses the full member name.
            /// </summary>
            CommunicationStandardETSI = 2,
            CommunicationStandardETSIUB = 3,
            CommunicationStandardFCC = 4,
            CommunicationStandardSpecial = 5,
            CommunicationStandardChina = 6,
            CommunicationStandardThailand = 7,
            CommunicationStandardBrazil = 8,
            CommunicationStandardSouthKorea = 9,
            CommunicationStandardPeru = 10,
            /// <summary>
            /// SingaporeHigh is 11 while SingaporeLow, declared next to it, is 18, so sorting by
            /// value puts SingaporeLow between GuatemalaHigh (17) and Vietnam (19).
            /// </summary>
            CommunicationStandardSingaporeHigh = 11,
            CommunicationStandardSingaporeLow = 18,
            CommunicationStandardAustralia = 12,
            CommunicationStandardJapan = 13,
            CommunicationStandardMalaysia = 14,
            CommunicationStandardIndonesia = 15,
            /// <summary>
            /// IndonesiaLowPower is 24, numerically between HongKong (23) and SouthAfrica (25) even
            /// though it is declared beside Indonesia (15).
            /// </summary>
            CommunicationStandardIndonesiaLowPower = 24,
            CommunicationStandardGuatemalaLow = 16,
            CommunicationStandardGuatemalaHigh = 17,
            CommunicationStandardVietnam = 19,
            CommunicationStandardPhilippines = 20,
            CommunicationStandardElSalvador = 21,
            CommunicationStandardParaguay = 22,
            CommunicationStandardHongKong = 23,
            CommunicationStandardSouthAfrica = 25,
            CommunicationStandardMoroccoLowPower = 26,
            CommunicationStandardMoroccoHighPower = 27,
            CommunicationStandardIndia = 28,
            CommunicationStandardArgentina = 29,
            CommunicationStandardColombia = 30
        }

        #endregion

        #region static properties

        /// <summary>
        /// Has null Frequencies and no minimum version, and is left out of
        /// CommunicationStandardsWithFrequencies, so any code that reads Frequencies from an
        /// arbitrary instance must handle null. Its Key and GroupAsString come from the resource
        /// named CommunicationStandardNone, or that name itself if the resource is absent.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardNone { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardNone, null);

        /// <summary>
        /// Fifteen entries from 865100 to 867900 in steps of 200. The second argument is true on
        /// four of them, 865700, 866300, 866900 and 867500, three steps (600) apart, while the
        /// first and last entries are false. No minimum version is passed, so MinFirmwareVersion
        /// stays null. Each entry repeats this standard's own enum member as its third argument;
        /// copying a block to a new standard means changing that argument on every line.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardETSI { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardETSI, 
            new List<FrequencyClass>
            {
                new FrequencyClass(865100, false, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(865300, false, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(865500, false, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(865700, true, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(865900, false, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(866100, false, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(866300, true, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(866500, false, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(866700, false, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(866900, true, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(867100, false, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(867300, false, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(867500, true, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(867700, false, EnumCommunicationStandard.CommunicationStandardETSI),
                new FrequencyClass(867900, false, EnumCommunicationStandard.CommunicationStandardETSI),
            });

        /// <summary>
        /// Four entries, 916300 to 919900 in steps of 1200, all with true as second argument. The
        /// minimum version (3, 8, 4) is the same as MoroccoLowPower's and is what the firmware
        /// tooltip shows when FirmwareWarning is set on this instance.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardETSIUB { get; } = new CommunicationStandardClass(
            EnumCommunicationStandard.CommunicationStandardETSIUB,
            new List<FrequencyClass>
            {
                new FrequencyClass(916300, true, EnumCommunicationStandard.CommunicationStandardETSIUB),
                new FrequencyClass(917500, true, EnumCommunicationStandard.CommunicationStandardETSIUB),
                new FrequencyClass(918700, true, EnumCommunicationStandard.CommunicationStandardETSIUB),
                new FrequencyClass(919900, true, EnumCommunicationStandard.CommunicationStandardETSIUB)
            }, new VersionClass(3, 8, 4));

        /// <summary>
        /// Fifty-two entries from 902250 to 927750 in steps of 500, true only at 902250, 910250,
        /// 915250 and 927250; the last true value is one step before the final entry, 927750, which
        /// is false. Argentina repeats this list value for value and flag for flag, and Colombia
        /// repeats its tail from 915250 onward.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardFCC { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardFCC, 
            new List<FrequencyClass>
            {
                new FrequencyClass(902250, true, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(902750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(903250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(903750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(904250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(904750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(905250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(905750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(906250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(906750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(907250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(907750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(908250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(908750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(909250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(909750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(910250, true, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(910750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(911250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(911750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(912250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(912750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(913250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(913750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(914250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(914750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(915250, true, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(915750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(916250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(916750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(917250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(917750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(918250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(918750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(919250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(919750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(920250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(921750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(922750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(923250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(923750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(924250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(924750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(925250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(925750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(926250, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(926750, false, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(927250, true, EnumCommunicationStandard.CommunicationStandardFCC),
                new FrequencyClass(927750, false, EnumCommunicationStandard.CommunicationStandardFCC)
            });

        /// <summary>
        /// Like None, carries null Frequencies and no minimum version and is excluded from
        /// CommunicationStandardsWithFrequencies, so only its enum value and resource text
        /// distinguish it.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardSpecial { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardSpecial, null);

        /// <summary>
        /// Sixteen entries from 920625 to 924375 in steps of 250, true on the first, the ninth
        /// (922625) and the last. It has no minimum version.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardChina { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardChina,
            new List<FrequencyClass>
            {
                new FrequencyClass(920625, true, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(920875, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(921125, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(921375, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(921625, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(921875, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(922125, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(922375, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(922625, true, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(922875, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(923125, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(923375, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(923625, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(923875, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(924125, false, EnumCommunicationStandard.CommunicationStandardChina),
                new FrequencyClass(924375, true, EnumCommunicationStandard.CommunicationStandardChina)
            }
        );

        /// <summary>
        /// Ten entries from 920250 to 924750 in steps of 500, true at 920250, 922750 and 924750
        /// (first, sixth, tenth). SingaporeHigh and HongKong repeat these values and flags exactly,
        /// yet the three instances never compare equal because Equals looks only at Value.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardThailand { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardThailand,
            new List<FrequencyClass>
            {
                new FrequencyClass(920250, true, EnumCommunicationStandard.CommunicationStandardThailand),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardThailand),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardThailand),
                new FrequencyClass(921750, false, EnumCommunicationStandard.CommunicationStandardThailand),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardThailand),
                new FrequencyClass(922750, true, EnumCommunicationStandard.CommunicationStandardThailand),
                new FrequencyClass(923250, false, EnumCommunicationStandard.CommunicationStandardThailand),
                new FrequencyClass(923750, false, EnumCommunicationStandard.CommunicationStandardThailand),
                new FrequencyClass(924250, false, EnumCommunicationStandard.CommunicationStandardThailand),
                new FrequencyClass(924750, true, EnumCommunicationStandard.CommunicationStandardThailand)
            });

        /// <summary>
        /// Six entries from 920250 to 922750 in steps of 500, true at 920250, 921750 and 922750
        /// (first, fourth, sixth). The values are the first six of Thailand's, but 921750 is true
        /// here and false there.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardVietnam { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardVietnam,
            new List<FrequencyClass>
            {
                new FrequencyClass(920250, true, EnumCommunicationStandard.CommunicationStandardVietnam),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardVietnam),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardVietnam),
                new FrequencyClass(921750, true, EnumCommunicationStandard.CommunicationStandardVietnam),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardVietnam),
                new FrequencyClass(922750, true, EnumCommunicationStandard.CommunicationStandardVietnam)
            });

        /// <summary>
        /// Fifty-two entries from 915125 to 927875 in steps of 250, true at 915125, 919125, 923125
        /// and 927875. The first three true values are 16 steps (4000) apart and the last is 19
        /// steps (4750) after the third.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardBrazil { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardBrazil,
            new List<FrequencyClass>
            {
                 new FrequencyClass(915125, true, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(915375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(915625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(915875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(916125, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(916375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(916625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(916875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(917125, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(917375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(917625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(917875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(918125, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(918375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(918625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(918875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(919125, true, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(919375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(919625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(919875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(920125, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(920375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(920625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(920875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(921125, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(921375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(921625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(921875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(922125, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(922375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(922625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(922875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(923125, true, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(923375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(923625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(923875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(924125, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(924375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(924625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(924875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(925125, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(925375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(925625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(925875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(926125, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(926375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(926625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(926875, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(927125, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(927375, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(927625, false, EnumCommunicationStandard.CommunicationStandardBrazil),
                 new FrequencyClass(927875, true, EnumCommunicationStandard.CommunicationStandardBrazil)
             });


        /// <summary>
        /// Six entries from 917300 to 920300 in steps of 600, true at 917300, 919100 and 920300,
        /// that is the first, fourth and sixth, the same positions as Vietnam and SingaporeLow.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardSouthKorea { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardSouthKorea,
            new List<FrequencyClass>
            {
                new FrequencyClass(917300, true, EnumCommunicationStandard.CommunicationStandardSouthKorea),
                new FrequencyClass(917900, false, EnumCommunicationStandard.CommunicationStandardSouthKorea),
                new FrequencyClass(918500, false, EnumCommunicationStandard.CommunicationStandardSouthKorea),
                new FrequencyClass(919100, true, EnumCommunicationStandard.CommunicationStandardSouthKorea),
                new FrequencyClass(919700, false, EnumCommunicationStandard.CommunicationStandardSouthKorea),
                new FrequencyClass(920300, true, EnumCommunicationStandard.CommunicationStandardSouthKorea)
            });

        /// <summary>
        /// Twenty-four entries from 916250 to 927750 in steps of 500, true at 916250, 920250,
        /// 924250 and 927750. ElSalvador uses identical values and flags, and GuatemalaHigh uses
        /// the same values with its true flags at 919750 and 923750 instead of 920250 and 924250.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardPeru { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardPeru,
            new List<FrequencyClass>
            {
                new FrequencyClass(916250, true, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(916750, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(917250, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(917750, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(918250, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(918750, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(919250, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(919750, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(920250, true, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(921750, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(922750, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(923250, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(923750, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(924250, true, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(924750, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(925250, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(925750, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(926250, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(926750, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(927250, false, EnumCommunicationStandard.CommunicationStandardPeru),
                new FrequencyClass(927750, true, EnumCommunicationStandard.CommunicationStandardPeru)
            });

        /// <summary>
        /// Same ten values and flags as Thailand, with no minimum version; only the enum member and
        /// resource text set it apart.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardSingaporeHigh { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardSingaporeHigh,
            new List<FrequencyClass>
            {
                new FrequencyClass(920250, true, EnumCommunicationStandard.CommunicationStandardSingaporeHigh),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardSingaporeHigh),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardSingaporeHigh),
                new FrequencyClass(921750, false, EnumCommunicationStandard.CommunicationStandardSingaporeHigh),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardSingaporeHigh),
                new FrequencyClass(922750, true, EnumCommunicationStandard.CommunicationStandardSingaporeHigh),
                new FrequencyClass(923250, false, EnumCommunicationStandard.CommunicationStandardSingaporeHigh),
                new FrequencyClass(923750, false, EnumCommunicationStandard.CommunicationStandardSingaporeHigh),
                new FrequencyClass(924250, false, EnumCommunicationStandard.CommunicationStandardSingaporeHigh),
                new FrequencyClass(924750, true, EnumCommunicationStandard.CommunicationStandardSingaporeHigh)
            });

        /// <summary>
        /// Six entries from 866250 to 868750 in steps of 500, true at 866250, 867750 and 868750.
        /// The range sits near ETSI's rather than near SingaporeHigh's, which starts at 920250.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardSingaporeLow { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardSingaporeLow,
            new List<FrequencyClass>
            {
                new FrequencyClass(866250, true, EnumCommunicationStandard.CommunicationStandardSingaporeLow),
                new FrequencyClass(866750, false, EnumCommunicationStandard.CommunicationStandardSingaporeLow),
                new FrequencyClass(867250, false, EnumCommunicationStandard.CommunicationStandardSingaporeLow),
                new FrequencyClass(867750, true, EnumCommunicationStandard.CommunicationStandardSingaporeLow),
                new FrequencyClass(868250, false, EnumCommunicationStandard.CommunicationStandardSingaporeLow),
                new FrequencyClass(868750, true, EnumCommunicationStandard.CommunicationStandardSingaporeLow)
            });

        /// <summary>
        /// Twelve entries from 920250 to 925750 in steps of 500, true at 920250, 923250 and 925750,
        /// the first, seventh and twelfth.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardAustralia { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardAustralia,
            new List<FrequencyClass>
            {
                new FrequencyClass(920250, true, EnumCommunicationStandard.CommunicationStandardAustralia),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardAustralia),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardAustralia),
                new FrequencyClass(921750, false, EnumCommunicationStandard.CommunicationStandardAustralia),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardAustralia),
                new FrequencyClass(922750, false, EnumCommunicationStandard.CommunicationStandardAustralia),
                new FrequencyClass(923250, true, EnumCommunicationStandard.CommunicationStandardAustralia),
                new FrequencyClass(923750, false, EnumCommunicationStandard.CommunicationStandardAustralia),
                new FrequencyClass(924250, false, EnumCommunicationStandard.CommunicationStandardAustralia),
                new FrequencyClass(924750, false, EnumCommunicationStandard.CommunicationStandardAustralia),
                new FrequencyClass(925250, false, EnumCommunicationStandard.CommunicationStandardAustralia),
                new FrequencyClass(925750, true, EnumCommunicationStandard.CommunicationStandardAustralia)
            });

        /// <summary>
        /// Four entries from 916800 to 920400 in steps of 1200, all true, with no minimum version.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardJapan { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardJapan,
            new List<FrequencyClass>
            {
                new FrequencyClass(916800, true, EnumCommunicationStandard.CommunicationStandardJapan),
                new FrequencyClass(918000, true, EnumCommunicationStandard.CommunicationStandardJapan),
                new FrequencyClass(919200, true, EnumCommunicationStandard.CommunicationStandardJapan),
                new FrequencyClass(920400, true, EnumCommunicationStandard.CommunicationStandardJapan)
            });

        /// <summary>
        /// Four entries from 918250 to 919750 in steps of 500, all true; the minimum version (3, 5,
        /// 2) feeds the tooltip text built in FirmwareWarning.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardPhilippines { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardPhilippines,
            new List<FrequencyClass>
            {
                new FrequencyClass(918250, true, EnumCommunicationStandard.CommunicationStandardPhilippines),
                new FrequencyClass(918750, true, EnumCommunicationStandard.CommunicationStandardPhilippines),
                new FrequencyClass(919250, true, EnumCommunicationStandard.CommunicationStandardPhilippines),
                new FrequencyClass(919750, true, EnumCommunicationStandard.CommunicationStandardPhilippines)
            }, new VersionClass(3, 5, 2));

        /// <summary>
        /// Ten entries from 919250 to 923750 in steps of 500, true at 919250, 921750 and 923750,
        /// the first, sixth and tenth.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardMalaysia { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardMalaysia,
            new List<FrequencyClass>
            {
                new FrequencyClass(919250, true, EnumCommunicationStandard.CommunicationStandardMalaysia),
                new FrequencyClass(919750, false, EnumCommunicationStandard.CommunicationStandardMalaysia),
                new FrequencyClass(920250, false, EnumCommunicationStandard.CommunicationStandardMalaysia),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardMalaysia),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardMalaysia),
                new FrequencyClass(921750, true, EnumCommunicationStandard.CommunicationStandardMalaysia),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardMalaysia),
                new FrequencyClass(922750, false, EnumCommunicationStandard.CommunicationStandardMalaysia),
                new FrequencyClass(923250, false, EnumCommunicationStandard.CommunicationStandardMalaysia),
                new FrequencyClass(923750, true, EnumCommunicationStandard.CommunicationStandardMalaysia)
            });

        /// <summary>
        /// Four entries from 923250 to 924750 in steps of 500, all true. Its minimum version (3, 8
        /// omitted) is (3, 7, 8), the same as IndonesiaLowPower's, though each instance gets its
        /// own VersionClass object.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardIndonesia { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardIndonesia,
            new List<FrequencyClass>
            {
                new FrequencyClass(923250, true, EnumCommunicationStandard.CommunicationStandardIndonesia),
                new FrequencyClass(923750, true, EnumCommunicationStandard.CommunicationStandardIndonesia),
                new FrequencyClass(924250, true, EnumCommunicationStandard.CommunicationStandardIndonesia),
                new FrequencyClass(924750, true, EnumCommunicationStandard.CommunicationStandardIndonesia)
            }, new VersionClass(3, 7, 8));

        /// <summary>
        /// Ten entries from 920375 to 922625 in steps of 250, true on every third entry, 920375,
        /// 921125, 921875 and 922625, which are 750 apart. Minimum version (3, 7, 8).
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardIndonesiaLowPower { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardIndonesiaLowPower,
            new List<FrequencyClass>
            {
                new FrequencyClass(920375, true, EnumCommunicationStandard.CommunicationStandardIndonesiaLowPower),
                new FrequencyClass(920625, false, EnumCommunicationStandard.CommunicationStandardIndonesiaLowPower),
                new FrequencyClass(920875, false, EnumCommunicationStandard.CommunicationStandardIndonesiaLowPower),
                new FrequencyClass(921125, true, EnumCommunicationStandard.CommunicationStandardIndonesiaLowPower),
                new FrequencyClass(921375, false, EnumCommunicationStandard.CommunicationStandardIndonesiaLowPower),
                new FrequencyClass(921625, false, EnumCommunicationStandard.CommunicationStandardIndonesiaLowPower),
                new FrequencyClass(921875, true, EnumCommunicationStandard.CommunicationStandardIndonesiaLowPower),
                new FrequencyClass(922125, false, EnumCommunicationStandard.CommunicationStandardIndonesiaLowPower),
                new FrequencyClass(922375, false, EnumCommunicationStandard.CommunicationStandardIndonesiaLowPower),
                new FrequencyClass(922625, true, EnumCommunicationStandard.CommunicationStandardIndonesiaLowPower)
            }, new VersionClass(3, 7, 8));

        /// <summary>
        /// Eight entries from 902250 to 905750 in steps of 500, starting at the same value as FCC;
        /// true at 902250, 904250 and 905750, the first, fifth and eighth. No minimum version.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardGuatemalaLow { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardGuatemalaLow, 
            new List<FrequencyClass>
            {
                new FrequencyClass(902250, true, EnumCommunicationStandard.CommunicationStandardGuatemalaLow),
                new FrequencyClass(902750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaLow),
                new FrequencyClass(903250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaLow),
                new FrequencyClass(903750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaLow),
                new FrequencyClass(904250, true, EnumCommunicationStandard.CommunicationStandardGuatemalaLow),
                new FrequencyClass(904750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaLow),
                new FrequencyClass(905250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaLow),
                new FrequencyClass(905750, true, EnumCommunicationStandard.CommunicationStandardGuatemalaLow)
            });

        /// <summary>
        /// Twenty-four entries from 916250 to 927750 in steps of 500, true at 916250, 919750,
        /// 923750 and 927750, the first, eighth, sixteenth and last. No minimum version.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardGuatemalaHigh { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardGuatemalaHigh,
            new List<FrequencyClass>
            {
                new FrequencyClass(916250, true, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(916750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(917250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(917750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(918250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(918750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(919250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(919750, true, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(920250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(921750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(922750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(923250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(923750, true, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(924250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(924750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(925250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(925750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(926250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(926750, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(927250, false, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh),
                new FrequencyClass(927750, true, EnumCommunicationStandard.CommunicationStandardGuatemalaHigh)
            });


        /// <summary>
        /// Same values and flags as Peru, plus a minimum version of (3, 5, 4). Because Equals
        /// compares only Value and each FrequencyClass carries its owner's enum, the Peru and
        /// ElSalvador instances and their entries stay distinct despite matching numbers.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardElSalvador { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardElSalvador,
            new List<FrequencyClass>
            {
                new FrequencyClass(916250, true, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(916750, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(917250, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(917750, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(918250, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(918750, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(919250, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(919750, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(920250, true, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(921750, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(922750, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(923250, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(923750, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(924250, true, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(924750, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(925250, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(925750, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(926250, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(926750, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(927250, false, EnumCommunicationStandard.CommunicationStandardElSalvador),
                new FrequencyClass(927750, true, EnumCommunicationStandard.CommunicationStandardElSalvador)
            },
            new VersionClass(3, 5, 4));

        /// <summary>
        /// Twelve entries from 921250 to 926750 in steps of 500, true at 921250, 922750, 924750 and
        /// 926750, the first, fourth, eighth and last. Minimum version (3, 5, 6).
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardParaguay { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardParaguay,
            new List<FrequencyClass>
            {
                new FrequencyClass(921250, true, EnumCommunicationStandard.CommunicationStandardParaguay),
                new FrequencyClass(921750, false, EnumCommunicationStandard.CommunicationStandardParaguay),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardParaguay),
                new FrequencyClass(922750, true, EnumCommunicationStandard.CommunicationStandardParaguay),
                new FrequencyClass(923250, false, EnumCommunicationStandard.CommunicationStandardParaguay),
                new FrequencyClass(923750, false, EnumCommunicationStandard.CommunicationStandardParaguay),
                new FrequencyClass(924250, false, EnumCommunicationStandard.CommunicationStandardParaguay),
                new FrequencyClass(924750, true, EnumCommunicationStandard.CommunicationStandardParaguay),
                new FrequencyClass(925250, false, EnumCommunicationStandard.CommunicationStandardParaguay),
                new FrequencyClass(925750, false, EnumCommunicationStandard.CommunicationStandardParaguay),
                new FrequencyClass(926250, false, EnumCommunicationStandard.CommunicationStandardParaguay),
                new FrequencyClass(926750, true, EnumCommunicationStandard.CommunicationStandardParaguay)
            },
            new VersionClass(3, 5, 6));

        /// <summary>
        /// Same ten values and flags as Thailand and SingaporeHigh, but with a minimum version of
        /// (3, 7, 0), so only this one of the three can show a firmware tooltip with a version.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardHongKong { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardHongKong,
            new List<FrequencyClass>
            {
                new FrequencyClass(920250, true, EnumCommunicationStandard.CommunicationStandardHongKong),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardHongKong),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardHongKong),
                new FrequencyClass(921750, false, EnumCommunicationStandard.CommunicationStandardHongKong),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardHongKong),
                new FrequencyClass(922750, true, EnumCommunicationStandard.CommunicationStandardHongKong),
                new FrequencyClass(923250, false, EnumCommunicationStandard.CommunicationStandardHongKong),
                new FrequencyClass(923750, false, EnumCommunicationStandard.CommunicationStandardHongKong),
                new FrequencyClass(924250, false, EnumCommunicationStandard.CommunicationStandardHongKong),
                new FrequencyClass(924750, true, EnumCommunicationStandard.CommunicationStandardHongKong)
            },
            new VersionClass(3, 7, 0)
        );

        /// <summary>
        /// Seventeen entries from 915600 to 918800 in steps of 200, true at 915600, 916800, 917600
        /// and 918800, the first, seventh, eleventh and last. Minimum version (3, 8, 2).
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardSouthAfrica { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardSouthAfrica,
            new List<FrequencyClass>
            {
                new FrequencyClass(915600, true, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(915800, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(916000, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(916200, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(916400, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(916600, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(916800, true, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(917000, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(917200, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(917400, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(917600, true, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(917800, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(918000, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(918200, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(918400, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(918600, false, EnumCommunicationStandard.CommunicationStandardSouthAfrica),
                new FrequencyClass(918800, true, EnumCommunicationStandard.CommunicationStandardSouthAfrica)
            },
            new VersionClass(3, 8, 2));

        /// <summary>
        /// Two entries, 867700 and 867900, both true. The same two values appear at the end of
        /// ETSI's list, where both are false. Minimum version (3, 8, 4).
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardMoroccoLowPower { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardMoroccoLowPower,
            new List<FrequencyClass>
            {
                new FrequencyClass(867700, true, EnumCommunicationStandard.CommunicationStandardMoroccoLowPower),
                new FrequencyClass(867900, true, EnumCommunicationStandard.CommunicationStandardMoroccoLowPower)
            },
            new VersionClass(3, 8, 4));

        /// <summary>
        /// The only list with a single entry: 865700, true, which is also ETSI's fourth entry and
        /// is true there as well. Minimum version (3, 8, 8).
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardMoroccoHighPower { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardMoroccoHighPower,
            new List<FrequencyClass>
            {
                new FrequencyClass(865700, true, EnumCommunicationStandard.CommunicationStandardMoroccoHighPower)
            },
            new VersionClass(3, 8, 8));

        /// <summary>
        /// Nine entries from 865200 to 866800 in steps of 200, true at 865200, 865800, 866400 and
        /// 866800, the first, fourth, seventh and last. Its values fall on even hundreds while
        /// ETSI's fall on odd hundreds, so the two lists share no value. Minimum version (3, 10,
        /// 0).
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardIndia { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardIndia,
            new List<FrequencyClass>
            {
                new FrequencyClass(865200, true, EnumCommunicationStandard.CommunicationStandardIndia),
                new FrequencyClass(865400, false, EnumCommunicationStandard.CommunicationStandardIndia),
                new FrequencyClass(865600, false, EnumCommunicationStandard.CommunicationStandardIndia),
                new FrequencyClass(865800, true, EnumCommunicationStandard.CommunicationStandardIndia),
                new FrequencyClass(866000, false, EnumCommunicationStandard.CommunicationStandardIndia),
                new FrequencyClass(866200, false, EnumCommunicationStandard.CommunicationStandardIndia),
                new FrequencyClass(866400, true, EnumCommunicationStandard.CommunicationStandardIndia),
                new FrequencyClass(866600, false, EnumCommunicationStandard.CommunicationStandardIndia),
                new FrequencyClass(866800, true, EnumCommunicationStandard.CommunicationStandardIndia)
            },
            new VersionClass(3, 10, 0));

        /// <summary>
        /// Repeats FCC's fifty-two values and four true flags exactly and adds a minimum version of
        /// (3, 10, 6); the entries themselves carry the Argentina enum member, not FCC's.
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardArgentina { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardArgentina,
            new List<FrequencyClass>
            {
                new FrequencyClass(902250, true, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(902750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(903250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(903750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(904250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(904750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(905250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(905750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(906250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(906750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(907250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(907750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(908250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(908750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(909250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(909750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(910250, true, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(910750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(911250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(911750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(912250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(912750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(913250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(913750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(914250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(914750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(915250, true, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(915750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(916250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(916750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(917250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(917750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(918250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(918750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(919250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(919750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(920250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(921750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(922750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(923250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(923750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(924250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(924750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(925250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(925750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(926250, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(926750, false, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(927250, true, EnumCommunicationStandard.CommunicationStandardArgentina),
                new FrequencyClass(927750, false, EnumCommunicationStandard.CommunicationStandardArgentina)
            },
            new VersionClass(3, 10, 6));

        /// <summary>
        /// Twenty-six entries from 915250 to 927750 in steps of 500, true only at 915250 and
        /// 927250. This matches FCC's entries from 915250 onward, including the false final entry
        /// 927750. Minimum version (3, 10, 11).
        /// </summary>
        public static CommunicationStandardClass CommunicationStandardColombia { get; } = new CommunicationStandardClass(EnumCommunicationStandard.CommunicationStandardColombia,
            new List<FrequencyClass>
            {
                new FrequencyClass(915250, true, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(915750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(916250, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(916750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(917250, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(917750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(918250, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(918750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(919250, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(919750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(920250, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(920750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(921250, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(921750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(922250, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(922750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(923250, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(923750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(924250, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(924750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(925250, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(925750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(926250, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(926750, false, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(927250, true, EnumCommunicationStandard.CommunicationStandardColombia),
                new FrequencyClass(927750, false, EnumCommunicationStandard.CommunicationStandardColombia)
            },
            new VersionClass(3, 10, 11));

        /// <summary>
        /// Gathers the 28 instances that have a frequency list, so every element here has non-null
        /// Frequencies; None and Special are the only enum members missing. Static initializers run
        /// in textual order, so this property must stay below every instance it names, or it would
        /// be filled with nulls. A new standard has to be added here by hand, and the list itself
        /// is a shared, modifiable List.
        /// </summary>
        public static List<CommunicationStandardClass> CommunicationStandardsWithFrequencies { get; } = new List<CommunicationStandardClass>
        {
            CommunicationStandardETSI,
            CommunicationStandardETSIUB,
            CommunicationStandardFCC,
            CommunicationStandardChina,
            CommunicationStandardThailand,
            CommunicationStandardBrazil,
            CommunicationStandardSouthKorea,
            CommunicationStandardPeru,
            CommunicationStandardSingaporeHigh,
            CommunicationStandardSingaporeLow,
            CommunicationStandardAustralia,
            CommunicationStandardJapan,
            CommunicationStandardMalaysia,
            CommunicationStandardIndonesia,
            CommunicationStandardIndonesiaLowPower,
            CommunicationStandardGuatemalaLow,
            CommunicationStandardGuatemalaHigh,
            CommunicationStandardVietnam,
            CommunicationStandardPhilippines,
            CommunicationStandardElSalvador,
            CommunicationStandardParaguay,
            CommunicationStandardHongKong,
            CommunicationStandardSouthAfrica,
            CommunicationStandardMoroccoLowPower,
            CommunicationStandardMoroccoHighPower,
            CommunicationStandardIndia,
            CommunicationStandardArgentina,
            CommunicationStandardColombia
        };

        #endregion

        #region public instance properties

        /// <summary>
        /// Set from the resource lookup for instances built through the protected constructor, in
        /// which case it equals GroupAsString. The internal constructor takes any string, including
        /// null, and equality ignores Key entirely.
        /// </summary>
        public string Key { get; }
        /// <summary>
        /// The sole basis of identity: Equals, GetHashCode and both operators read only this value.
        /// </summary>
        public EnumCommunicationStandard Value { get; }
        /// <summary>
        /// The very list passed to the constructor, not a copy, and null for None and Special. Each
        /// static instance's list is shared by all code that reads it, so a change made through one
        /// reference is seen everywhere.
        /// </summary>
        public List<FrequencyClass> Frequencies { get; }
        /// <summary>
        /// Always the resource text for the enum member name, whatever Key was passed. It is
        /// computed once at construction, so a later change to Resources.Culture does not update it
        /// on the static instances.
        /// </summary>
        public string GroupAsString { get; }
        /// <summary>
        /// Null for every standard built without a version argument; in this class it is read only
        /// to build the firmware tooltip.
        /// </summary>
        public VersionClass MinFirmwareVersion { get; }

        /// <summary>
        /// Starts false, so FirmwareWarningToolTip stays null until the setter first receives true.
        /// </summary>
        private bool _firmwareWarning;

        /// <summary>
        /// Settable from outside. Since the static instances are shared, setting this on one of
        /// them changes it for every view bound to that same instance.
        /// </summary>
        public bool FirmwareWarning
        {
            get => _firmwareWarning;
            set
            {
                // Returning early on an unchanged value means a repeated assignment raises no
                // notifications and leaves the tooltip as it is, even if someone has overwritten
                // the tooltip directly.
                if (_firmwareWarning == value) return;
                _firmwareWarning = value;
                // The tooltip is rebuilt before FirmwareWarning is announced, and its own setter
                // notifies first, so listeners see FirmwareWarningToolTip change before
                // FirmwareWarning. True gives the resource prefix, a colon and the version text;
                // false gives null. The ?. keeps a null MinFirmwareVersion from throwing here.
                FirmwareWarningToolTip = _firmwareWarning ? $"{Resources.AvailableFromFirmwareVersion}: {MinFirmwareVersion?.HighLowSubAsString}" : null;
                // Called with no argument, so Caliburn.Micro fills in the calling member name and
                // the event names FirmwareWarning.
                NotifyOfPropertyChange();
            }
        }


        /// <summary>
        /// Backing field for the tooltip; null until FirmwareWarning first becomes true or a caller
        /// sets it.
        /// </summary>
        private string _firmwareWarningToolTip;

        /// <summary>
        /// The setter is public, so outside code can replace the text, but the next change of
        /// FirmwareWarning overwrites whatever was set here.
        /// </summary>
        public string FirmwareWarningToolTip
        {
            get => _firmwareWarningToolTip;
            set
            {
                // String equality compares content, so assigning equal text, or null when already
                // null, raises no notification.
                if (_firmwareWarningToolTip == value) return;
                _firmwareWarningToolTip = value;
                // Like FirmwareWarning, this relies on the caller member name and announces
                // FirmwareWarningToolTip.
                NotifyOfPropertyChange();
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Every static instance is built through this constructor. The enum member's name, for
        /// example "CommunicationStandardFCC", is looked up in Resources with Resources.Culture; a
        /// null culture makes ResourceManager use the current UI culture, and a missing entry falls
        /// back to the name itself. The result becomes Key, and the delegated constructor repeats
        /// the same lookup for GroupAsString.
        /// </summary>
        protected CommunicationStandardClass(EnumCommunicationStandard communicationStandard, List<FrequencyClass> frequencies, VersionClass minFirmwareVersion = null) :
            this(communicationStandard, Resources.ResourceManager.GetString(communicationStandard.ToString(), Resources.Culture) ?? communicationStandard.ToString(), frequencies, minFirmwareVersion)
        {
        }

        /// <summary>
        /// Lets code in the same assembly choose any key while GroupAsString still comes from the
        /// resource lookup. Nothing checks the arguments, so a null key or null frequency list is
        /// stored as given.
        /// </summary>
        internal CommunicationStandardClass(EnumCommunicationStandard communicationStandard, string key, List<FrequencyClass> frequencies, VersionClass minFirmwareVersion = null)
        {
            Key = key;
            Value = communicationStandard;
            // Stores the caller's list reference, so later changes to that list show through this
            // instance.
            Frequencies = frequencies;
            // Uses the enum name rather than the key, so two instances with the same Value always
            // share GroupAsString even when their keys differ.
            GroupAsString = Resources.ResourceManager.GetString(communicationStandard.ToString(), Resources.Culture) ?? communicationStandard.ToString();
            MinFirmwareVersion = minFirmwareVersion;
        }

        #endregion

        #region public instance methods

        /// <summary>
        /// Private helper for the override below. other?.Value turns a null argument into a null
        /// comparison, which makes the result false rather than throwing.
        /// </summary>
        private bool Equals(CommunicationStandardClass other)
        {
            return Value == other?.Value;
        }

        public override bool Equals(object obj)
        {
            // Null is never equal to an instance, matching the static operators below.
            if (ReferenceEquals(null, obj)) return false;
            // Same reference is equal without further checks, which is the usual case because the
            // catalogue uses one shared instance per enum member.
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so an instance of a subclass never equals a
            // base instance with the same Value, and the comparison gives the same answer
            // whichever side it is called on.
            return obj.GetType() == GetType() && Equals((CommunicationStandardClass)obj);
        }

        public override int GetHashCode()
        {
            // Uses the numeric enum value, so equal instances always share a hash code; for
            // example FCC hashes to 4 and None to 0.
            return (int)Value;
        }

       #endregion

        #region public static methods

        public static bool operator ==(CommunicationStandardClass left, CommunicationStandardClass right)
        {
            // Equals(left, right) here binds to the static object.Equals: two nulls give true, one
            // null gives false, and otherwise left.Equals(right) runs. Writing left == right
            // inside this operator would call the operator again and recurse without end.
            return Equals(left, right);
        }

        public static bool operator !=(CommunicationStandardClass left, CommunicationStandardClass right)
        {
            // Negates the same null-aware comparison, so two nulls compare as not unequal and a
            // null against any instance as unequal.
            return !Equals(left, right);
        }

        #endregion

    }
}
