using System.Diagnostics;
using ReaderStartV3.Properties;
using static ReaderStartV3.Classes.CommunicationStandardClass;

namespace ReaderStartV3.Classes
{
    /// <summary>A channel of a communication standard.</summary>
    [DebuggerDisplay("{" + nameof(Frequency) + "}")]
    public class FrequencyClass
    {
        public FrequencyClass(int frequency, bool isMainChannel, EnumCommunicationStandard communicationStandard)
        {
            Frequency = frequency;
            IsMainChannel = isMainChannel;
            GroupAsString = Resources.ResourceManager.GetString(communicationStandard.ToString(), Resources.Culture) ?? communicationStandard.ToString();
        }

        /// <summary>Channel frequency in kHz.</summary>
        public int Frequency { get; }

        /// <summary>The channels the standard's table marks: the four ETSI high-power channels, otherwise the first, middle and last channels of a band.</summary>
        public bool IsMainChannel { get; }

        /// <summary>Name of the communication standard, to group the channels by.</summary>
        public string GroupAsString { get; }

        /// <summary>
        /// Position on the direct mode frequency slider: kHz above 865 MHz for the band below 902 MHz,
        /// 3001 + kHz above 902 MHz for the band from 902 MHz on.
        /// </summary>
        public double DMValue => Frequency < 902000 ? Frequency - 865000 : Frequency - 902000 + 3001;
    }
}
