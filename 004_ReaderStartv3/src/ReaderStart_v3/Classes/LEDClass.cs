using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Caliburn.Micro;
using ReaderStartV3.Properties;
using RRU4DotNet;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// An LED of the reader or of an EVSANEX antenna. <see cref="Value"/> counts from 0; the reader's LED commands count from 1.
    /// Holds the configuration shown for editing and a backup of the values the reader holds.
    /// </summary>
    public class LEDClass : PropertyChangedBase
    {
        #region Constructors

        public LEDClass(string key, int value, bool highEnd)
        {
            Key = key;
            Value = value;
            HighEnd = highEnd;

            // The driver names no configuration IDs for the reader's LEDs: they are numbered in its LED group,
            // 0x10 apart per LED (LED n from 0x9000 + 0x10 * n).
            var configID = (uint)tConfigIdGroup.LED + 0x10 * (uint)(value + 1);
            ConfigIDColor = (tConfigId)configID;
            ConfigIDFunction = (tConfigId)(configID + 1);
            ConfigIDFirstAntennaPort = (tConfigId)(configID + 2);
            ConfigIDLastAntennaPort = (tConfigId)(configID + 3);
            ConfigIDTimeToSwitchOff = (tConfigId)(configID + 4);
        }

        private LEDClass(int value, bool highEnd) : this($"{Resources.LED} {value + 1}", value, highEnd)
        {
        }

        #endregion Constructors

        #region Static properties

        public static LEDClass LED1 { get; } = new LEDClass(0, false);

        public static List<LEDClass> BasicLEDs { get; } = new List<LEDClass>
        {
            LED1,
            new LEDClass(1, false),
            new LEDClass(2, false),
            new LEDClass(3, false)
        };

        public static List<LEDClass> HighEndLEDs { get; } = Enumerable.Range(4, 4).Select(c => new LEDClass(c, true)).ToList();

        #endregion Static properties

        #region Properties

        public string Key { get; }
        public int Value { get; }
        public bool HighEnd { get; }

        public tConfigId ConfigIDColor { get; }
        public tConfigId ConfigIDFunction { get; }
        public tConfigId ConfigIDFirstAntennaPort { get; }
        public tConfigId ConfigIDLastAntennaPort { get; }
        public tConfigId ConfigIDTimeToSwitchOff { get; }

        private bool _isSelected;
        public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }

        private Color _color;
        public Color Color { get => _color; set => Set(ref _color, value); }

        private bool _liveColor;
        /// <summary>The color is shown on the reader while it is edited.</summary>
        public bool LiveColor { get => _liveColor; set => Set(ref _liveColor, value); }

        private List<LEDOutputFunctionClass> _ledOutputFunctions;
        public List<LEDOutputFunctionClass> LEDOutputFunctions { get => _ledOutputFunctions; set => Set(ref _ledOutputFunctions, value); }

        private LEDOutputFunctionClass _ledOutputFunction;
        public LEDOutputFunctionClass LEDOutputFunction { get => _ledOutputFunction; set => Set(ref _ledOutputFunction, value); }

        private List<AntennaPortClass> _firstAntennaPorts;
        public List<AntennaPortClass> FirstAntennaPorts { get => _firstAntennaPorts; set => Set(ref _firstAntennaPorts, value); }

        private AntennaPortClass _firstAntennaPort;
        public AntennaPortClass FirstAntennaPort { get => _firstAntennaPort; set => Set(ref _firstAntennaPort, value); }

        private List<AntennaPortClass> _lastAntennaPorts;
        public List<AntennaPortClass> LastAntennaPorts { get => _lastAntennaPorts; set => Set(ref _lastAntennaPorts, value); }

        private AntennaPortClass _lastAntennaPort;
        public AntennaPortClass LastAntennaPort { get => _lastAntennaPort; set => Set(ref _lastAntennaPort, value); }

        private ushort? _timeToSwitchOff;
        public ushort? TimeToSwitchOff { get => _timeToSwitchOff; set => Set(ref _timeToSwitchOff, value); }

        #endregion Properties

        #region Backup

        public Color ColorBackup { get; private set; }
        public LEDOutputFunctionClass LEDOutputFunctionBackup { get; private set; }

        /// <summary>The function the reader held when the live color switched it to manual.</summary>
        public LEDOutputFunctionClass LEDOutputFunctionLiveBackup { get; set; }

        private AntennaPortClass _firstAntennaPortBackup;
        private AntennaPortClass _lastAntennaPortBackup;
        private ushort? _timeToSwitchOffBackup;

        /// <summary>Takes the named property (all of them for null) as the value the reader holds.</summary>
        public void Backup(string propertyName)
        {
            if (propertyName == null || propertyName == nameof(Color))
                ColorBackup = Color;
            if (propertyName == null || propertyName == nameof(LEDOutputFunction))
                LEDOutputFunctionBackup = LEDOutputFunction;
            if (propertyName == null || propertyName == nameof(FirstAntennaPort))
                _firstAntennaPortBackup = FirstAntennaPort;
            if (propertyName == null || propertyName == nameof(LastAntennaPort))
                _lastAntennaPortBackup = LastAntennaPort;
            if (propertyName == null || propertyName == nameof(TimeToSwitchOff))
                _timeToSwitchOffBackup = TimeToSwitchOff;
        }

        /// <summary>Whether the named property (any of them for null) differs from the value the reader holds.</summary>
        public bool HasConfigChanged(string propertyName = null)
        {
            return ((propertyName == null || propertyName == nameof(Color)) && Color != ColorBackup)
                || ((propertyName == null || propertyName == nameof(LEDOutputFunction)) && LEDOutputFunction?.Value != LEDOutputFunctionBackup?.Value)
                || ((propertyName == null || propertyName == nameof(FirstAntennaPort)) && FirstAntennaPort?.Port != _firstAntennaPortBackup?.Port)
                || ((propertyName == null || propertyName == nameof(LastAntennaPort)) && LastAntennaPort?.Port != _lastAntennaPortBackup?.Port)
                || ((propertyName == null || propertyName == nameof(TimeToSwitchOff)) && TimeToSwitchOff != _timeToSwitchOffBackup);
        }

        #endregion Backup
    }
}
