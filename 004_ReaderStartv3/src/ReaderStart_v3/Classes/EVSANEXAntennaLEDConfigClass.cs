/*
 * Holds one antenna LED's chosen function and switch-off time. EVSANEXAntennaClass creates four
 * per LED-capable antenna, and each starts with both values null.
 */
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    /// <summary>Configuration of one LED of an EVSANEX antenna.</summary>
    public class EVSANEXAntennaLEDConfigClass : PropertyChangedBase
    {
        private EVSANEXAntennaLEDFunctionClass _function;
        public EVSANEXAntennaLEDFunctionClass Function { get => _function; set => Set(ref _function, value); }

        private ushort? _timeToSwitchOff;
        public ushort? TimeToSwitchOff { get => _timeToSwitchOff; set => Set(ref _timeToSwitchOff, value); }
    }
}
