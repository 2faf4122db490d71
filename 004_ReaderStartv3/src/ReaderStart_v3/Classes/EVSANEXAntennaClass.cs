using System;
using System.Linq;
using Caliburn.Micro;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// The EVSANEX antenna on a port, as EVSANEXGetPortInfo reports it (antenna ID and number of cascaded antennas),
    /// with what it can do and its settings.
    /// </summary>
    public class EVSANEXAntennaClass : PropertyChangedBase
    {
        #region Enums

        /// <summary>Antenna types by the antenna ID the reader reports (the maker's ID list is not in the project; these are the program's own).</summary>
        public enum EnumEVSANEXType : ushort
        {
            Unknown = 0,
            WiRa70 = 1,
            WiRa30CSB = 2
        }

        /// <summary>Polarizations as the antenna property configuration holds them.</summary>
        [Flags]
        public enum EnumEVSANEXPolarization : uint
        {
            RightHandCircular = 0x01,
            LeftHandCircular = 0x02,
            Horizontal = 0x04,
            Vertical = 0x08
        }

        /// <summary>Directions as the antenna property configuration holds them.</summary>
        [Flags]
        public enum EnumEVSANEXDirection : uint
        {
            Left = 0x01,
            Center = 0x02,
            Right = 0x04
        }

        #endregion Enums

        public EVSANEXAntennaClass(ushort antennaId, byte antennaCount)
        {
            Type = Enum.IsDefined(typeof(EnumEVSANEXType), antennaId) ? (EnumEVSANEXType)antennaId : EnumEVSANEXType.Unknown;
            AntennaCount = antennaCount;
            Description = Type == EnumEVSANEXType.Unknown
                ? $"{Resources.Unknown} ({antennaId})"
                : Resources.ResourceManager.GetString(Type.ToString(), Resources.Culture) ?? Type.ToString();
            if (LEDable)
                LEDConfig = new BindableCollection<EVSANEXAntennaLEDConfigClass>(Enumerable.Range(0, 4).Select(_ => new EVSANEXAntennaLEDConfigClass()));
        }

        #region Properties

        public EnumEVSANEXType Type { get; }
        public int AntennaCount { get; }
        public string Description { get; }

        /// <summary>More than one antenna is chained on the port.</summary>
        public bool Cascadable => AntennaCount > 1;
        public bool Directionable => Type == EnumEVSANEXType.WiRa30CSB;
        public bool Polarizationable => Type == EnumEVSANEXType.WiRa70;
        public bool LEDable => Type != EnumEVSANEXType.Unknown;

        /// <summary>Antenna gain and the attenuation to the next cascaded antenna in 1/4 dB; null where not known (the maker's antenna data is not in the project).</summary>
        public int? AntennaGainInternal { get; }
        public int? AttenuationInternal { get; }

        public EVSANEXAntennaDirectionClass Direction { get; } = new EVSANEXAntennaDirectionClass();
        public EVSANEXAntennaPolarizationClass Polarization { get; } = new EVSANEXAntennaPolarizationClass();

        /// <summary>The antenna's four LEDs; null when it has none.</summary>
        public BindableCollection<EVSANEXAntennaLEDConfigClass> LEDConfig { get; }

        private double? _jumperCableLoss;
        /// <summary>Loss of the jumper cable in dB.</summary>
        public double? JumperCableLoss { get => _jumperCableLoss; set => Set(ref _jumperCableLoss, value); }

        #endregion Properties

        /// <summary>
        /// Name of the antenna property a tag was read with (high nibble of the port, from 1): the polarization,
        /// the direction or the number of the cascaded antenna; null when the antenna has no such property.
        /// </summary>
        public string GetAntennaProperty(int property)
        {
            var properties = Polarizationable ? new[] { Resources.RHCP, Resources.LHCP, Resources.HP, Resources.VP }
                : Directionable ? new[] { Resources.Left, Resources.Center, Resources.Right }
                : Cascadable ? Enumerable.Range(1, AntennaCount).Select(c => c.ToString()).ToArray()
                : Array.Empty<string>();
            return property >= 1 && property <= properties.Length ? properties[property - 1] : null;
        }
    }
}
