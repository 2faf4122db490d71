/*
 * Describes one antenna port selection: display text, numeric port, enum value and a Faulty flag,
 * plus nullable per-port figures that callers may fill in later. Shared static instances cover
 * Off, All and ports 1 to 4, and two lists offer them in display order, with and without Off.
 * Ports built from a raw integer go through the enum constructor, so a number outside the named
 * range still yields an instance, marked Faulty with "Unknown" text.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    public class AntennaPortClass : PropertyChangedBase
    {
        #region Public Enumerations

        /// <summary>
        /// The explicit -1 shifts the rest, so AntennaPortAll is 0 and AntennaPort1 to AntennaPort4
        /// are 1 to 4, matching the port numbers.
        /// </summary>
        public enum EnumAntennaPort
        {
            AntennaPortOff = -1,
            AntennaPortAll,
            AntennaPort1,
            AntennaPort2,
            AntennaPort3,
            AntennaPort4

        }

        #endregion Public Enumerations

        #region Public Constructors

        /// <summary>
        /// Accepts any integer; it is cast to the enum without a range check, so for 7 the
        /// delegated constructor yields Key "Unknown (7)" (with the localized word), Faulty true
        /// and Port 7.
        /// </summary>
        internal AntennaPortClass(int antennaPort) : this((EnumAntennaPort)antennaPort)
        {
            Port = antennaPort;
        }

        private AntennaPortClass(EnumAntennaPort antennaPort)
        {
            // Named ports show the localized port word followed by the enum's integer, e.g.
            // AntennaPort3 gives "<AntennaPort text> 3"; Off and All use their own localized
            // words.
            Key = antennaPort switch
            {
                EnumAntennaPort.AntennaPortOff => Properties.Resources.Off,
                EnumAntennaPort.AntennaPortAll => Properties.Resources.All,
                EnumAntennaPort.AntennaPort1 => string.Format("{0} {1}", Properties.Resources.AntennaPort, (int)antennaPort),
                EnumAntennaPort.AntennaPort2 => string.Format("{0} {1}", Properties.Resources.AntennaPort, (int)antennaPort),
                EnumAntennaPort.AntennaPort3 => string.Format("{0} {1}", Properties.Resources.AntennaPort, (int)antennaPort),
                EnumAntennaPort.AntennaPort4 => string.Format("{0} {1}", Properties.Resources.AntennaPort, (int)antennaPort),
                _ => string.Format("{0} ({1})", Properties.Resources.Unknown, (int)antennaPort),
            };
            // True only for values outside the six named members, such as -2 or 5.
            Faulty = antennaPort switch
            {
                EnumAntennaPort.AntennaPortOff => false,
                EnumAntennaPort.AntennaPortAll => false,
                EnumAntennaPort.AntennaPort1 => false,
                EnumAntennaPort.AntennaPort2 => false,
                EnumAntennaPort.AntennaPort3 => false,
                EnumAntennaPort.AntennaPort4 => false,
                _ => true,
            };

            Port = (int)antennaPort;
            Value = antennaPort;
        }

        /// <summary>
        /// Takes a caller-chosen display key; Faulty is left at its default of false whatever the
        /// value.
        /// </summary>
        public AntennaPortClass(string key, EnumAntennaPort value)
        {
            Key = key;
            Port = (int)value;
            Value = value;
        }

        #endregion Public Constructors

        #region Public Properties

        public string Key { get; }

        public EnumAntennaPort Value { get; }

        public int Port { get; }

        /// <summary>
        /// These four nullable values start as null and are set from outside, so null means no
        /// figure is known for this port.
        /// </summary>
        public int? KRAIID { get; set; }

        public int? MaxPortPower { get; set; }

        public int? CableLoss { get; set; }

        public int? AntennaGain { get; set; }

        public bool Faulty { get; }

        /// <summary>
        /// Static singletons shared by everyone who picks them, so setting KRAIID or a power figure
        /// on one changes it for all holders.
        /// </summary>
        public static AntennaPortClass AntennaPortOff { get; } = new AntennaPortClass(EnumAntennaPort.AntennaPortOff);

        public static AntennaPortClass AntennaPortAll { get; } = new AntennaPortClass(EnumAntennaPort.AntennaPortAll);

        public static AntennaPortClass AntennaPort1 { get; } = new AntennaPortClass(EnumAntennaPort.AntennaPort1);

        public static AntennaPortClass AntennaPort2 { get; } = new AntennaPortClass(EnumAntennaPort.AntennaPort2);

        public static AntennaPortClass AntennaPort3 { get; } = new AntennaPortClass(EnumAntennaPort.AntennaPort3);

        public static AntennaPortClass AntennaPort4 { get; } = new AntennaPortClass(EnumAntennaPort.AntennaPort4);

        /// <summary>
        /// Both lists hold the same static instances, not copies, and must stay below them because
        /// static initializers run in textual order.
        /// </summary>
        public static List<AntennaPortClass> AntennaPorts1To4 { get; } = new List<AntennaPortClass>
        {
            AntennaPort1,
            AntennaPort2,
            AntennaPort3,
            AntennaPort4
        };

        public static List<AntennaPortClass> AntennaPorts1To4Off { get; } = new List<AntennaPortClass>
        {
            AntennaPortOff,
            AntennaPort1,
            AntennaPort2,
            AntennaPort3,
            AntennaPort4
        };

        #endregion Public Properties
    }
}
