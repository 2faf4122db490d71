// Stands in for the RRU4DotNet driver and the reader device behind it (neither can be had): the driver's enums and
// record types, written from the program's callers. Member names are the real ones shown by the program's Translate*
// helpers; numbers are the stand-in's own (Gen2 memory banks as the air protocol numbers them).
using System;
using System.Linq;

namespace RRU4DotNet
{
    public enum tReaderErrorCode : byte { NOERROR, COMMUNICATIONERROR, NOMEMORY, NOVALIDHANDLE, NOTINITIALIZED, WRONGPARAMETERS }

    public enum tResultFlag : byte
    {
        NOERROR, NOTAG, MORETHANONETAGINFIELD, CRCERROR, NODATA, NOANTENNA, ANTENNAERROR, NOCARRIER, NOFREQUENCY, NOSTANDARD,
        OUTOFRANGE, NONSPECIFIC, ACCESS_DENIED, NOLICENSE, WRONG_LICENSE_KEY, FIRMWARE_REJECTED, WRONG_CFM_RESPONSE, NO_HANDLE, NO_PROFILE
    }

    public enum tTagErrorCode : byte
    {
        NOERROR, OTHER, ERROR_NOT_SUPPORTED, ERROR_INSUFFICIENT_PRIVILEGES, ERROR_MEMORY_OVERRUN, ERROR_MEMORY_LOCKED, ERROR_CRYPTO_SUITE_ERROR,
        ERROR_COMMAND_IS_NOT_ENCAPSULATED, ERROR_RESPONSE_BUFFER_OVERFLOW, ERROR_SECURITY_TIMEOUT, ERROR_INSUFFICIENT_POWER, NONSPECIFIC,
        UNSPECIFIED, ACCESS_DENIED, VERIFY_FAILED, HEF_TAGDETECTED
    }

    public enum tStartStopHeartbeatFlag : byte { START, STOP, HEARTBEAT }
    public enum tComingGoingFlag : byte { EPC_COMING, EPC_GOING, EPC_DATA_CHANGED }
    public enum tOnOffFlag : byte { off, on }
    public enum tTagMemoryBank : byte { reserved, EPC, TID, USER }
    public enum tCommandFunctionMode : byte { normal, direct }
    public enum tCommunicationStandard : byte { EPC_Gen2, EN_18000_3_M3 }
    public enum tCommunicationType : byte { Ethernet, RS232, USB }
    public enum tUartParity : byte { Default }
    public enum tUartStopBits : byte { Default }
    public enum tUartFlowControl : byte { }
    public enum tInternalError : byte { CommunicationError, CommunicationLost }
    public enum tRSSILedBarControlFlag : byte { RSSI_LED_BAR_CONTROL_START, RSSI_LED_BAR_CONTROL_DO, RSSI_LED_BAR_CONTROL_STOP }
    public enum tHSMDiversifyAlgorithm : byte { HSM_DIVERSIFY_ALGORITHM_FAST_AES_128_3X_INCREMENTAL_V3 }
    public enum tConfigLEDOutputFunction : uint { ledOutputManual }
    public enum tConnectable : byte { CantReach = 1 }
    public enum tAntennaMode : byte { }
    public enum tModulationType : byte { }
    public enum tETSIPortChannelSwitchingMode : byte { }
    public enum tLEDMode : byte { }
    public enum tErrorMessageId : byte { }
    public enum tAESMode : byte { ECB, CBC }
    public enum tHSMWrappingAlgorithm : byte { }
    public enum tCommandId : ushort { }

    [Flags]
    public enum tExtendedResultFlagMask : uint
    {
        TAGMETAFLAGS_SELECT = 0x1, TAGMETAFLAGS_PHASE = 0x2, TAGMETAFLAGS_RFIDFREQUENCY = 0x4, EXTENDED_RESULT_FLAG_RSSI = 0x8,
        NEW_SELF_JAMMER_TX_POWER_DOWN = 0x10, NEW_SELF_JAMMER_TX_POWER_UP = 0x20, NEW_ISOLATION_CONTROL_PORT_DISABLE = 0x40,
        NEW_ISOLATION_CONTROL_RX_POWER_DOWN = 0x80, NEW_ISOLATION_CONTROL_RX_POWER_UP = 0x100, RRU_EXTENDED_RESULT_FLAG_MFE_TAG_LENGTH_ZERO_ALLOWED = 0x200
    }

    /// <summary>Groups of configuration IDs: <c>(uint)id &amp; 0xF000</c>.</summary>
    public enum tConfigIdGroup : uint
    {
        Global = 0x0000, RFInterface = 0x1000, TagComm = 0x2000, ObservedList = 0x3000, HostComm = 0x4000, ETSI = 0x5000,
        CommStandard = 0x6000, EVSANEX = 0x7000, GPIO = 0x8000, LED = 0x9000, Reserved = 0xF000
    }

    public enum tConfigId : uint
    {
        CID_SELF_JAMMER_CANCELATION = 0x1000, CID_RF_INTERFACE_FLASH_WRITE_ADDITIONAL_POWER,
        CID_RF_INTERFACE_MULTIPLEXING_EXPOSURE_TIME0, CID_RF_INTERFACE_MULTIPLEXING_EXPOSURE_TIME1, CID_RF_INTERFACE_MULTIPLEXING_EXPOSURE_TIME2, CID_RF_INTERFACE_MULTIPLEXING_EXPOSURE_TIME3,
        CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION0, CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION1, CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION2, CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION3,
        CID_LINKTIMING_ALGORITHM_START_Q = 0x2000, CID_TAGCOMM_INTELLIGENT_WRITE, CID_TAGCOMM_QUERY_TARGET, CID_TAGCOMM_TRANSMIT_GETEPCS_PRESELECT,
        CID_TAGCOMM_TRANSMIT_SELECT_IF_NO_FILTER_IS_ON, CID_TAGCOMM_WRITE_VERIFY,
        CID_OBSERVED_THRESHOLD_COUNT = 0x3000, CID_OBSERVED_TIMEOUT_COUNT,
        CID_PORT_CONFIG_ETSI_CHANNELS = 0x5000,
        CID_EVSANEX_LED_FUNCTION_PORT1_LED1 = 0x7000, CID_EVSANEX_LED_FUNCTION_PORT1_LED2, CID_EVSANEX_LED_FUNCTION_PORT1_LED3, CID_EVSANEX_LED_FUNCTION_PORT1_LED4,
        CID_EVSANEX_LED_FUNCTION_PORT2_LED1, CID_EVSANEX_LED_FUNCTION_PORT2_LED2, CID_EVSANEX_LED_FUNCTION_PORT2_LED3, CID_EVSANEX_LED_FUNCTION_PORT2_LED4,
        CID_EVSANEX_LED_FUNCTION_PORT3_LED1, CID_EVSANEX_LED_FUNCTION_PORT3_LED2, CID_EVSANEX_LED_FUNCTION_PORT3_LED3, CID_EVSANEX_LED_FUNCTION_PORT3_LED4,
        CID_EVSANEX_LED_FUNCTION_PORT4_LED1, CID_EVSANEX_LED_FUNCTION_PORT4_LED2, CID_EVSANEX_LED_FUNCTION_PORT4_LED3, CID_EVSANEX_LED_FUNCTION_PORT4_LED4,
        CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT1_LED1, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT1_LED2, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT1_LED3, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT1_LED4,
        CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT2_LED1, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT2_LED2, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT2_LED3, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT2_LED4,
        CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT3_LED1, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT3_LED2, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT3_LED3, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT3_LED4,
        CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT4_LED1, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT4_LED2, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT4_LED3, CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT4_LED4,
        CID_EVSANEX_ANTENNA_PROPERTY_PORT1, CID_EVSANEX_ANTENNA_PROPERTY_PORT2, CID_EVSANEX_ANTENNA_PROPERTY_PORT3, CID_EVSANEX_ANTENNA_PROPERTY_PORT4,
        CID_EVSANEX_JUMPERCABLE_CABLE_LOSS_PORT1, CID_EVSANEX_JUMPERCABLE_CABLE_LOSS_PORT2, CID_EVSANEX_JUMPERCABLE_CABLE_LOSS_PORT3, CID_EVSANEX_JUMPERCABLE_CABLE_LOSS_PORT4,
        CID_GPIO0_SELECT = 0x8000, CID_GPIO0_FUNCTION, CID_GPIO0_VALUE_TIME, CID_GPIO1_SELECT, CID_GPIO1_FUNCTION, CID_GPIO1_VALUE_TIME,
        CID_GPIO2_SELECT, CID_GPIO2_FUNCTION, CID_GPIO2_VALUE_TIME, CID_GPIO3_SELECT, CID_GPIO3_FUNCTION, CID_GPIO3_VALUE_TIME,
        CID_SENSORSTAND, CID_SENSORSTAND_0, CID_SENSORSTAND_1, CID_SENSORSTAND_1_0, CID_SENSORSTAND_2, CID_SENSORSTAND_2_0, CID_SENSORSTAND_3, CID_SENSORSTAND_3_0,
        CID_SENSORSTAND_VALUE, CID_SENSORSTAND_VALUE_0, CID_SENSORSTAND_VALUE_1, CID_SENSORSTAND_VALUE_1_0, CID_SENSORSTAND_VALUE_2, CID_SENSORSTAND_VALUE_2_0,
        CID_SENSORSTAND_VALUE_3, CID_SENSORSTAND_VALUE_3_0,
        CID_GENERAL_BRIGHTNESS_LED = 0x9000,
        CID_TAGCOMM_SESSION = 0x10402002
    }

    /// <summary>An EPC as the driver hands it over: a list of 16-bit words, the last word first (as the program's EPC builder
    /// gives them); its text shows the first word first, as the tag's memory holds them.</summary>
    public class CEPC
    {
        private readonly ushort[] _epc;
        public CEPC(ushort[] epc) { _epc = epc?.Reverse().ToArray() ?? Array.Empty<ushort>(); }
        public ushort[] GetEPC() => _epc.Reverse().ToArray();
        public int GetEPCWordLength() => _epc.Length;
        public bool Compare(CEPC other) => other != null && _epc.SequenceEqual(other._epc);
        public override string ToString() => ToString("");
        public string ToString(string delimiter) => string.Join(delimiter, _epc.Select(c => c.ToString("X4")));
    }

    public struct tGen2V2Message { public uint udwMessageLength; public byte[] rgubMessage; }
    public struct tMultiReadDataResult { public tTagErrorCode enTagErrorCode; public ushort[] rguwData; }
    public class tSJ5511Data { public byte bExecutionStatus; public byte bTransmissionCounter; public byte[] rgubCiphertext; }

    /// <summary>One tag's answer: its EPC, the data a command read and the metadata of the reading.</summary>
    public struct tEPCListEntry
    {
        public CEPC pEPC;
        public ushort[] rguwData;
        public tTagErrorCode enTagErrorCode;
        public byte ubPort;
        public byte ubRSSI;
        public short swRSSIdBmValue;
        public ushort uwTagPhase;
        public ushort[] rguwPC;
        public uint udwFrequency;
        public ushort uwReadCount;
        public uint udwTimestamp;
        public byte ubCountWords;
        public tGen2V2Message stGen2V2Message;
        public tMultiReadDataResult[] rgstMultiReadDataResult;
        public tSJ5511Data pstSJ5511Data;
    }

    public struct tMultiReadDataCall { public tTagMemoryBank enMemoryBank; public uint udwPointer; public byte ubWordCount; }
    public struct tProfileListEntry { public byte ubProfile; public string sDescription; }
    public struct tPortMultiplexAndExposureTimeListEntry { public byte ubPort; public ushort uwExposureTime; }
    public struct tIOCardConfigData { public byte[] rgubData; }
    /// <summary>A reader found by the IP search: its name, the host interface it was found on, its addresses and whether each can be reached.</summary>
    public struct tFoundReaderIP
    {
        public byte[] rgubMACAddress;
        public string sHostname;
        public string sInterface;
        public byte[] rgubIPAddr;
        public byte[] rgubIPv6Addr1;
        public byte[] rgubIPv6Addr2;
        public tConnectable enConnectable;
        public tConnectable enIPv6Connectable1;
        public tConnectable enIPv6Connectable2;
    }

    public struct tRS232ConfigData { public tUartStopBits enUartStopBits; public tUartParity enUartParity; public byte ubPort; public tUartFlowControl enUartFlowControl; public uint udwBaudRate; }
    public struct tUSBConfigData { public uint udwDeviceNumber; }
    public struct tEthernetConfigData { public ushort uwPort; public uint udwKeepAliveTime; public string sSSHUser; public string sSSHAuth; public string sNetworkName; }
    public class tCommunicationConfigData
    {
        public tCommunicationType enCommunicationType;
        public tRS232ConfigData stRS232;
        public tUSBConfigData stUSB;
        public tEthernetConfigData stEthernet;
    }
}
