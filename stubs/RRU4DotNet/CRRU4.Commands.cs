// Stands in for the RRU4DotNet driver and the reader device behind it: the reader's commands, each answered from the
// simulated reader's state (settings, the tags in its field, the apps on it), written from the program's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RRU4DotNet
{
    /// <summary>A transmitter near the reader (not a tag): received on one antenna port at its frequency (kHz) with its power (dBm).</summary>
    public class SimulatedInterferer
    {
        public byte Port { get; set; }
        public uint Frequency { get; set; }
        public float Power { get; set; }
    }

    public partial class CRRU4
    {
        private const tResultFlag OK = tResultFlag.NOERROR;
        private static readonly byte[] NoBytes = Array.Empty<byte>();

        #region Settings: what a Set command stores, the Get command answers (in the active parameter set, where it belongs to one)

        public tReaderErrorCode GetMode() => Command(nameof(GetMode), () => A(V("Mode", tCommandFunctionMode.normal)));
        public tReaderErrorCode SetMode(tCommandFunctionMode mode) => Command(nameof(SetMode), () => Store("Mode", mode));
        public tReaderErrorCode GetActiveParameterSet() => Command(nameof(GetActiveParameterSet), () => A(ActiveParameterSet));
        public tReaderErrorCode SetActiveParameterSet(byte parameterSet) => Command(nameof(SetActiveParameterSet), () => parameterSet < ParameterSets.Length ? Store("ActiveParameterSet", parameterSet) : A(tResultFlag.OUTOFRANGE));
        public tReaderErrorCode SaveActiveParameterSet() => Command(nameof(SaveActiveParameterSet), () => A(OK));
        public tReaderErrorCode GetDefaultParameterSet() => Command(nameof(GetDefaultParameterSet), () => A(V("DefaultParameterSet", (byte)0)));
        public tReaderErrorCode SetDefaultParameterSet(byte parameterSet) => Command(nameof(SetDefaultParameterSet), () => parameterSet < ParameterSets.Length ? Store("DefaultParameterSet", parameterSet) : A(tResultFlag.OUTOFRANGE));
        public tReaderErrorCode GetAntennaList() => Command(nameof(GetAntennaList), () => A(V("AntennaList", (byte)0x01)));
        public tReaderErrorCode SetAntenna(byte antenna) => Command(nameof(SetAntenna), () => Store("Antenna", antenna));
        public tReaderErrorCode GetAntennaMode() => Command(nameof(GetAntennaMode), () => A(S("AntennaModeSync", default(tAntennaMode)), S("AntennaModeASync", default(tAntennaMode))));
        public tReaderErrorCode SetAntennaMode(tAntennaMode sync, tAntennaMode aSync) => Command(nameof(SetAntennaMode), () => { Settings["AntennaModeSync"] = sync; return StoreSetting("AntennaModeASync", aSync); });
        public tReaderErrorCode GetCommunicationStandard() => Command(nameof(GetCommunicationStandard), () => A(S("CommunicationStandard", tCommunicationStandard.EPC_Gen2)));
        public tReaderErrorCode SetCommunicationStandard(tCommunicationStandard standard) => Command(nameof(SetCommunicationStandard), () => StoreSetting("CommunicationStandard", standard));
        public tReaderErrorCode GetPortPower(byte port) => Command(nameof(GetPortPower), () => A(OK, port, S($"PortPower{port}", (byte)0)));
        public tReaderErrorCode SetPortPower(byte port, byte power) => Command(nameof(SetPortPower), () => StoreSetting($"PortPower{port}", power, port));
        public tReaderErrorCode GetCableLossAndAntennaGain(byte port) => Command(nameof(GetCableLossAndAntennaGain), () => A(OK, port, S($"CableLoss{port}", (byte)0), S($"AntennaGain{port}", (sbyte)0)));
        public tReaderErrorCode SetCableLossAndAntennaGain(byte port, byte cableLoss, sbyte antennaGain) => Command(nameof(SetCableLossAndAntennaGain), () => { Settings[$"CableLoss{port}"] = cableLoss; return StoreSetting($"AntennaGain{port}", antennaGain, port); });
        public tReaderErrorCode GetETSIPortChannelList(byte port) => Command(nameof(GetETSIPortChannelList), () => A(OK, port, S($"ETSIPortChannelList{port}", NoBytes)));
        public tReaderErrorCode SetETSIPortChannelList(byte port, byte[] channelList) => Command(nameof(SetETSIPortChannelList), () => StoreSetting($"ETSIPortChannelList{port}", channelList?.ToArray() ?? NoBytes, port));
        public tReaderErrorCode GetCarrierFollowUpTime() => Command(nameof(GetCarrierFollowUpTime), () => A(S("CarrierFollowUpTime", (ushort)0)));
        public tReaderErrorCode SetCarrierFollowUpTime(ushort time) => Command(nameof(SetCarrierFollowUpTime), () => StoreSetting("CarrierFollowUpTime", time));
        public tReaderErrorCode GetInitialQ() => Command(nameof(GetInitialQ), () => A(S("InitialQ", (byte)4)));
        public tReaderErrorCode SetInitialQ(byte initialQ) => Command(nameof(SetInitialQ), () => StoreSetting("InitialQ", initialQ));
        public tReaderErrorCode GetSelSessionAndTarget() => Command(nameof(GetSelSessionAndTarget), () => A(S("Sel", (byte)0), S("Session", (byte)0), S("Target", (byte)0)));
        public tReaderErrorCode SetSelSessionAndTarget(byte sel, byte session, byte target) => Command(nameof(SetSelSessionAndTarget), () => { Settings["Sel"] = sel; Settings["Session"] = session; return StoreSetting("Target", target); });
        public tReaderErrorCode GetProfile() => Command(nameof(GetProfile), () => A(S("Profile", (byte)0)));
        public tReaderErrorCode SetProfile(byte profile) => Command(nameof(SetProfile), () => StoreSetting("Profile", profile));
        public tReaderErrorCode GetProfileList() => Command(nameof(GetProfileList), () => A(V("ProfileList", Array.Empty<tProfileListEntry>())));
        public tReaderErrorCode GetModulationType() => Command(nameof(GetModulationType), () => A(V("ModulationType", default(tModulationType))));
        public tReaderErrorCode GetExtendedResultFlag() => Command(nameof(GetExtendedResultFlag), () => A(ExtendedResultFlag));
        public tReaderErrorCode SetExtendedResultFlag(tExtendedResultFlagMask flag) => Command(nameof(SetExtendedResultFlag), () => Store("ExtendedResultFlag", flag));
        public tReaderErrorCode GetPortMultiplexSequenceAndExposureTime() => Command(nameof(GetPortMultiplexSequenceAndExposureTime), () => A(S("PortMultiplexSequenceAndExposureTime", Array.Empty<tPortMultiplexAndExposureTimeListEntry>())));
        public tReaderErrorCode SetPortMultiplexSequenceAndExposureTime(tPortMultiplexAndExposureTimeListEntry[] list) => Command(nameof(SetPortMultiplexSequenceAndExposureTime), () => StoreSetting("PortMultiplexSequenceAndExposureTime", list?.ToArray() ?? Array.Empty<tPortMultiplexAndExposureTimeListEntry>()));
        /// <summary>Configuration IDs the reader does not know are refused. It knows the named ones and, in its LED group, the
        /// five settings of LED n from 0x9000 + 0x10 * n (colour, function, first and last port, time to switch off).</summary>
        private static bool Known(tConfigId configId) => Enum.IsDefined(configId) || ((uint)configId & 0xF000) == (uint)tConfigIdGroup.LED && ((uint)configId & 0xF) < 5;
        public tReaderErrorCode GetParameterByConfigId(tConfigId configId) => Command(nameof(GetParameterByConfigId), () => A(Known(configId) ? OK : tResultFlag.OUTOFRANGE, configId, S($"{configId}", 0u)));
        public tReaderErrorCode SetParameterByConfigId(tConfigId configId, uint value) => Command(nameof(SetParameterByConfigId), () => Known(configId) ? StoreSetting($"{configId}", value, configId) : A(tResultFlag.OUTOFRANGE, configId));
        public tReaderErrorCode GetSelectFilterOnOff(byte filter) => Command(nameof(GetSelectFilterOnOff), () => A(OK, filter, S($"SelectFilterOnOff{filter}", tOnOffFlag.off)));
        public tReaderErrorCode SetSelectFilterOnOff(byte filter, tOnOffFlag onOff) => Command(nameof(SetSelectFilterOnOff), () => StoreSetting($"SelectFilterOnOff{filter}", onOff, filter));
        public tReaderErrorCode GetSelectFilterData(byte filter) => Command(nameof(GetSelectFilterData), () => new object[] { OK, filter, S($"SelectFilterOnOff{filter}", tOnOffFlag.off) }
            .Concat(S($"SelectFilterData{filter}", A((byte)0, (byte)0, tTagMemoryBank.EPC, 0u, (byte)0, NoBytes))).ToArray());
        public tReaderErrorCode SetSelectFilterData(byte filter, tOnOffFlag onOff, byte target, byte action, tTagMemoryBank memoryBank, uint bitPointer, byte maskBitLength, byte[] maskData)
            => Command(nameof(SetSelectFilterData), () => { Settings[$"SelectFilterOnOff{filter}"] = onOff; return StoreSetting($"SelectFilterData{filter}", A(target, action, memoryBank, bitPointer, maskBitLength, maskData?.ToArray() ?? NoBytes), filter); });
        public tReaderErrorCode GetLEDMode() => Command(nameof(GetLEDMode), () => A(OK, S("LEDMode", default(tLEDMode))));
        public tReaderErrorCode SetLEDMode(tLEDMode mode) => Command(nameof(SetLEDMode), () => StoreSetting("LEDMode", mode));
        public tReaderErrorCode GetIOCardHwConfig(byte ioCard) => Command(nameof(GetIOCardHwConfig), () => A(OK, ioCard, S($"IOCardHwConfig{ioCard}", new tIOCardConfigData())));
        public tReaderErrorCode SetIOCardHwConfig(byte ioCard, tIOCardConfigData config) => Command(nameof(SetIOCardHwConfig), () => StoreSetting($"IOCardHwConfig{ioCard}", config, ioCard));
        public tReaderErrorCode SetFrequency(uint frequency) => Command(nameof(SetFrequency), () => Store("Frequency", frequency));
        public tReaderErrorCode CarrierOnOff(tOnOffFlag onOff) => Command(nameof(CarrierOnOff), () => Store("Carrier", onOff));
        public tReaderErrorCode EN302208TestmodulationOnOff(tOnOffFlag onOff) => Command(nameof(EN302208TestmodulationOnOff), () => Store("EN302208Testmodulation", onOff));
        public tReaderErrorCode RandomModulationOnOff(tOnOffFlag onOff) => Command(nameof(RandomModulationOnOff), () => Store("RandomModulation", onOff));
        public tReaderErrorCode GetTime() => Command(nameof(GetTime), () => A((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + V("TimeOffset", 0)));
        public tReaderErrorCode SetTime(int time) => Command(nameof(SetTime), () => Store("TimeOffset", time - (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
        public tReaderErrorCode SetConfigPassword(string password, string newPassword) => Command(nameof(SetConfigPassword), () => password == V("ConfigPassword", "") ? Store("ConfigPassword", newPassword ?? "") : A(tResultFlag.ACCESS_DENIED));
        public tReaderErrorCode EnterConfigPassword(string password) => Command(nameof(EnterConfigPassword), () => A(password == V("ConfigPassword", "") ? OK : tResultFlag.ACCESS_DENIED));
        public tReaderErrorCode GetLicenseKey() => Command(nameof(GetLicenseKey), () => A(LicenseKey));
        public tReaderErrorCode SetLicenseKey(string licenseKey) => Command(nameof(SetLicenseKey), () => A(tResultFlag.WRONG_LICENSE_KEY));

        /// <summary>The settings of each of the reader's 8 parameter sets by name (set up by tests, like Values).</summary>
        public Dictionary<string, object>[] ParameterSets { get; } = Enumerable.Range(0, 8).Select(_ => new Dictionary<string, object>()).ToArray();

        private byte ActiveParameterSet => V("ActiveParameterSet", (byte)0);
        private Dictionary<string, object> Settings => ParameterSets[ActiveParameterSet];
        private T S<T>(string key, T defaultValue) => Settings.TryGetValue(key, out var value) ? (T)value : defaultValue;

        /// <summary>Stores a setting in the active parameter set; answers NOERROR followed by the echoed values.</summary>
        private object[] StoreSetting(string key, object value, params object[] echo)
        {
            Settings[key] = value;
            return new object[] { OK }.Concat(echo).ToArray();
        }

        private tExtendedResultFlagMask ExtendedResultFlag => V("ExtendedResultFlag", default(tExtendedResultFlagMask));

        #endregion

        #region Device information and measurements

        public tReaderErrorCode GetSwVersion() => Command(nameof(GetSwVersion), () => V("SwVersion", A((ushort)0, (ushort)0, (ushort)0, 0u)));
        public tReaderErrorCode GetHwVersion() => Command(nameof(GetHwVersion), () => A(V("CPUDescription", ""), V("PADescription", ""), V("ModuleDescriptions", Array.Empty<string>())));
        public tReaderErrorCode GetDeviceSerialNumber() => Command(nameof(GetDeviceSerialNumber), () => A(OK, V("SerialNumber", ""), V("Revision", "")));
        public tReaderErrorCode GetDeviceTypeNumber() => Command(nameof(GetDeviceTypeNumber), () => A(OK, V("TypeNumber", "")));
        /// <summary>The temperature in 1/100 °C.</summary>
        public tReaderErrorCode GetTemperature() => Command(nameof(GetTemperature), () => A(V("Temperature", (short)2500)));
        public tReaderErrorCode GetUptimeInMilliseconds() => Command(nameof(GetUptimeInMilliseconds), () => A((uint)(DateTime.UtcNow - _connectedAt).TotalMilliseconds));
        public tReaderErrorCode GetUptimeInSeconds() => Command(nameof(GetUptimeInSeconds), () => A(OK, (uint)(DateTime.UtcNow - _connectedAt).TotalSeconds));
        public tReaderErrorCode GetErrorStatus() => Command(nameof(GetErrorStatus), () => A(V("ErrorStatus", 0u)));
        public tReaderErrorCode ClearErrorStatus() => Command(nameof(ClearErrorStatus), () => Store("ErrorStatus", 0u));
        /// <summary>The noise on the current antenna at the current frequency: as a raw value on the RSSI scale and in 1/100 dBm.</summary>
        public tReaderErrorCode GetNoiseValue() => Command(nameof(GetNoiseValue), () => A(OK, (byte)Math.Clamp((Noise + 128) * 2, 0, 255), (short)Math.Round(Noise * 100)));
        public tReaderErrorCode GetETSILBTReferenceNoiseValue() => Command(nameof(GetETSILBTReferenceNoiseValue), () => A(V("ETSILBTReferenceNoiseValue", (byte)0)));
        public tReaderErrorCode MeasureRxPower() => Command(nameof(MeasureRxPower), () => A(RxPower));
        public tReaderErrorCode MeasureTxPower() => Command(nameof(MeasureTxPower), () => A(TxPower));
        public tReaderErrorCode MeasureVSWR() => Command(nameof(MeasureVSWR), () => A(VSWR));
        public tReaderErrorCode GetIOCardExtendedInfo(byte ioCard) => Command(nameof(GetIOCardExtendedInfo), () => A(OK, ioCard, V($"IOCardExtendedInfo{ioCard}", NoBytes)));

        /// <summary>Transmitters near the reader's antennas (set up by tests): each is received on its port within 100 kHz of its frequency.</summary>
        public List<SimulatedInterferer> Interferers { get; } = new List<SimulatedInterferer>();

        private byte Antenna => V("Antenna", (byte)1);
        private bool CarrierOn => V("Carrier", tOnOffFlag.off) == tOnOffFlag.on;

        /// <summary>The noise floor ("NoiseFloor", dBm) and the interferers received on the current antenna at the current frequency, in dBm.</summary>
        private double Noise
        {
            get
            {
                var frequency = V("Frequency", 865700u);
                var received = Interferers.Where(c => c.Port == Antenna && Math.Abs((long)c.Frequency - frequency) <= 100).Select(c => (double)c.Power);
                return PowerSum(received.Append(V("NoiseFloor", -90f)));
            }
        }

        /// <summary>While the carrier is on: the current antenna's power at the port, from the active parameter set's port power (ERP, 1/4 dBm)
        /// with the cable loss added and the antenna gain taken off (1/4 dB each).</summary>
        private float TxPower => CarrierOn ? (S($"PortPower{Antenna}", (byte)0) + S($"CableLoss{Antenna}", (byte)0) - S($"AntennaGain{Antenna}", (sbyte)0)) / 4f : (float)Noise;

        /// <summary>The current antenna's VSWR (the value "VSWR" with the port number, e.g. "VSWR1").</summary>
        private float VSWR => V($"VSWR{Antenna}", 1.2f);

        /// <summary>While the carrier is on: the carrier reflected by the antenna (its return loss by the VSWR) on top of the noise.</summary>
        private float RxPower
        {
            get
            {
                if (!CarrierOn) return (float)Noise;
                var reflection = (VSWR - 1) / (VSWR + 1);
                return (float)PowerSum(new[] { TxPower + 20 * Math.Log10(reflection), Noise });
            }
        }

        private static double PowerSum(IEnumerable<double> dBm) => 10 * Math.Log10(dBm.Sum(c => Math.Pow(10, c / 10)));

        #endregion

        #region System, firmware, custom commands and apps (IPC)

        public tReaderErrorCode RebootSystem(ushort data) => Command(nameof(RebootSystem), () => A(OK));
        public tReaderErrorCode ActivateBuzzer(ushort duration) => Command(nameof(ActivateBuzzer), () => A(OK));
        public tReaderErrorCode SetLED(byte ledNumber, ushort duration) => Command(nameof(SetLED), () => A(OK, ledNumber));

        /// <summary>Clears the settings of the given parameter set, or of all sets.</summary>
        public tReaderErrorCode LoadFactoryDefaults(bool allParameterSets, byte parameterSet) => Command(nameof(LoadFactoryDefaults), () =>
        {
            if (!allParameterSets && parameterSet >= ParameterSets.Length) return A(tResultFlag.OUTOFRANGE);
            foreach (var settings in allParameterSets ? ParameterSets : new[] { ParameterSets[parameterSet] }) settings.Clear();
            return A(OK);
        });

        /// <summary>The firmware is flashed when the data transmitted has the length and CRC-16 (CCITT, start 0xFFFF) announced by prepare.</summary>
        public tReaderErrorCode FirmwareUpdatePrepare(uint length, ushort crc) => Command(nameof(FirmwareUpdatePrepare), () => { _firmware.Clear(); Values["FirmwareCRC"] = crc; return Store("FirmwareLength", length); });
        public tReaderErrorCode FirmwareUpdateTransmitData(byte[] data) => Command(nameof(FirmwareUpdateTransmitData), () => { _firmware.AddRange(data ?? NoBytes); return A(OK); });
        public tReaderErrorCode FirmwareUpdateFlash() => Command(nameof(FirmwareUpdateFlash), () =>
            A(_firmware.Count > 0 && _firmware.Count == V("FirmwareLength", 0u) && CRC16(_firmware) == V("FirmwareCRC", (ushort)0) ? OK : tResultFlag.FIRMWARE_REJECTED));

        /// <summary>16161: the hardware description; 16167: the restriction data; 49 (data: a port): the port's limits from the hardware
        /// description (max ERP, max end-of-cable power, max port power in 1/4 dBm, 255: none); 0x3F24: the received carrier leakage (a float, dBm).</summary>
        public tReaderErrorCode ReaderCustomCommand(ushort customCommand, byte[] data) => Command(nameof(ReaderCustomCommand), () =>
            A(customCommand, customCommand switch
            {
                16161 => Encoding.ASCII.GetBytes(HardwareIni ?? ""),
                16167 => RestrictionData?.ToArray() ?? NoBytes,
                49 when data?.Length > 0 => PortLimits(data[0]),
                0x3F24 => BitConverter.GetBytes(RxPower),
                _ => NoBytes,
            }));

        private byte[] PortLimits(byte port)
        {
            var maxPortPower = HardwareValue($"AntennaPort{port}", "MaxPortPower");
            var maxEndOfCablePower = maxPortPower - HardwareValue($"AntennaPort{port}", "CableLoss");
            var maxERP = maxEndOfCablePower + HardwareValue($"AntennaPort{port}", "AntennaGain");
            return new byte[] { 0, port }.Concat(new[] { maxERP, maxEndOfCablePower, maxPortPower }.Select(c => (byte)Math.Clamp(c ?? 255, 0, 255))).ToArray();
        }

        /// <summary>A number of the hardware description; null when missing.</summary>
        private int? HardwareValue(string section, string key) => int.TryParse(HardwareText(section, key), out var value) ? value : null;

        /// <summary>A value of the hardware description (INI text: [section], key=value); null when missing.</summary>
        private string HardwareText(string section, string key)
        {
            var inSection = false;
            foreach (var line in (HardwareIni ?? "").Split('\n').Select(c => c.Trim()))
            {
                if (line.StartsWith("[")) inSection = line == $"[{section}]";
                else if (inSection && line.StartsWith(key + "=")) return line.Substring(key.Length + 1);
            }
            return null;
        }

        /// <summary>The device's hardware key, which every app reports: "RRU4" and the reader's serial number in groups of four digits
        /// (no serial number: empty).</summary>
        private string HardwareKey => HardwareText("global", "ReaderSerialNumber") is { Length: > 0 } serial
            ? string.Join("-", serial.Chunk(4).Select(c => new string(c)).Prepend("RRU4")) : "";

        /// <summary>CRC-16/CCITT (polynomial 0x1021, start 0xFFFF), as the program computes it for a file.</summary>
        internal static ushort CRC16(IEnumerable<byte> data)
        {
            ushort crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= (ushort)(b << 8);
                for (var bit = 0; bit < 8; bit++) crc = (crc & 0x8000) != 0 ? (ushort)(crc << 1 ^ 0x1021) : (ushort)(crc << 1);
            }
            return crc;
        }

        /// <summary>Passes the request to the Linux module's configurator (client 1) or to the running app with the client id; its answer
        /// carries the app's result flag and the command word with bit 15 set. No Linux module or no such app running: no answer.</summary>
        public tReaderErrorCode KBRPTInterProcComm(ushort clientId, byte[] data) => Command(nameof(KBRPTInterProcComm), () =>
        {
            if (LinuxModule == null || data == null || data.Length < 2) return null;
            var command = (ushort)(data[0] | data[1] << 8);
            byte[] answer;
            tResultFlag flag;
            if (clientId == 1)
                flag = LinuxModule.Answer(command, data.Skip(2).ToArray(), out answer);
            else
            {
                var app = LinuxModule.Apps.FirstOrDefault(c => c.ClientId == clientId && c.IsRunning);
                if (app == null) return null;
                app.HardwareKey = HardwareKey;
                flag = app.Answer(command, data.Skip(2).ToArray(), out answer);
            }
            return A(flag, clientId, new[] { data[0], (byte)(data[1] | 0x80) }.Concat(answer ?? NoBytes).ToArray());
        });

        private readonly List<byte> _firmware = new List<byte>();

        #endregion

        #region GPIO and EVSANEX

        /// <summary>Switches the output on for the duration (ms); a duration of 0 switches it off.</summary>
        public tReaderErrorCode GPIOSetOutput(byte ioCard, byte output, ushort duration) => Command(nameof(GPIOSetOutput), () =>
            Store($"GPIOOutput{ioCard}.{output}", DateTime.UtcNow.AddMilliseconds(duration), ioCard, output));
        public tReaderErrorCode GPIOGetIOData(byte ioCard) => Command(nameof(GPIOGetIOData), () =>
        {
            var inputs = V($"GPIOInputs{ioCard}", (ushort)0);
            var outputs = (ushort)Enumerable.Range(0, 16).Where(c => V($"GPIOOutput{ioCard}.{c}", DateTime.MinValue) > DateTime.UtcNow).Sum(c => 1 << c);
            return A(OK, ioCard, inputs, inputs, inputs, outputs, outputs);
        });
        public tReaderErrorCode GPIOAddActionToActionlist(byte actionlist, byte[] action) => Command(nameof(GPIOAddActionToActionlist), () => Store($"GPIOActionlist{actionlist}", Actionlist(actionlist).Append(action?.ToArray() ?? NoBytes).ToArray(), actionlist));
        public tReaderErrorCode GPIOClearActionlist(byte actionlist) => Command(nameof(GPIOClearActionlist), () => Store($"GPIOActionlist{actionlist}", Array.Empty<byte[]>(), actionlist));
        public tReaderErrorCode GPIOSetActionlist(byte actionlist, byte[][] actions) => Command(nameof(GPIOSetActionlist), () => Store($"GPIOActionlist{actionlist}", actions?.Select(c => c.ToArray()).ToArray() ?? Array.Empty<byte[]>(), actionlist));
        public tReaderErrorCode GPIOGetActionlist(byte actionlist) => Command(nameof(GPIOGetActionlist), () => A(OK, actionlist, Actionlist(actionlist)));
        public tReaderErrorCode GPIOAssignInputToActionlist(byte ioCard, byte input, byte edge, byte actionlist) => Command(nameof(GPIOAssignInputToActionlist), () => Store($"GPIOInput{ioCard}.{input}.{edge}", actionlist, ioCard, input, edge));
        private byte[][] Actionlist(byte actionlist) => V($"GPIOActionlist{actionlist}", Array.Empty<byte[]>());

        /// <summary>EVSANEX commands are answered NONSPECIFIC unless the value "EVSANEXSwVersion" says the extension is present.</summary>
        private tResultFlag EVSANEX => Values.ContainsKey("EVSANEXSwVersion") ? OK : tResultFlag.NONSPECIFIC;
        public tReaderErrorCode EVSANEXGetSwVersion() => Command(nameof(EVSANEXGetSwVersion), () => new object[] { EVSANEX }.Concat(V("EVSANEXSwVersion", A((ushort)0, (ushort)0, (ushort)0, 0u))).ToArray());
        public tReaderErrorCode EVSANEXInitializePort(byte port) => Command(nameof(EVSANEXInitializePort), () => A(EVSANEX, port));
        public tReaderErrorCode EVSANEXGetPortInfo(byte port) => Command(nameof(EVSANEXGetPortInfo), () => A(EVSANEX, port, V($"EVSANEXPortId{port}", (ushort)0), V($"EVSANEXPortState{port}", (byte)0)));
        public tReaderErrorCode EVSANEXSetLED(byte port, byte led, ushort time) => Command(nameof(EVSANEXSetLED), () => A(EVSANEX, port, led));

        #endregion

        #region HSM on the reader (keys arrive wrapped under the current wrapping key, 16 zero bytes from the factory; the public
        // certificate is the factory's until one is set after an authentication)

        private readonly ECDsa _hsmFactoryKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        /// <summary>The private certificate (PEM) delivered from the factory with the reader's HSM.</summary>
        public string HSMFactoryPrivateCertificate => _hsmFactoryKey.ExportPkcs8PrivateKeyPem();
        private string HSMPublicCertificate => V("HSMPublicCertificate", _hsmFactoryKey.ExportSubjectPublicKeyInfoPem());

        public tReaderErrorCode HSMGetRandomData(uint length) => Command(nameof(HSMGetRandomData), () => A(OK, RandomNumberGenerator.GetBytes((int)length)));
        public tReaderErrorCode HSMGetChallenge() => Command(nameof(HSMGetChallenge), () => A(OK, (byte[])(Values["HSMChallenge"] = RandomNumberGenerator.GetBytes(16))));
        /// <summary>Takes a new public certificate (PEM) once an authentication succeeded.</summary>
        public tReaderErrorCode HSMSetPublicCertificate(byte[] certificate) => Command(nameof(HSMSetPublicCertificate), () =>
        {
            if (!Values.Remove("HSMAuthenticated")) return A(tResultFlag.ACCESS_DENIED);
            var text = Encoding.UTF8.GetString(certificate ?? NoBytes);
            using var key = KeyFromPem(text);
            return key == null ? A(tResultFlag.OUTOFRANGE) : Store("HSMPublicCertificate", text);
        });
        /// <summary>Succeeds when the last challenge was signed with the private key of the stored public certificate.</summary>
        public tReaderErrorCode HSMAuthenticate(byte[] signedChallenge) => Command(nameof(HSMAuthenticate), () =>
        {
            using var key = KeyFromPem(HSMPublicCertificate);
            Values.Remove("HSMAuthenticated");
            if (!Values.Remove("HSMChallenge", out var challenge) || key == null || !key.VerifyData((byte[])challenge, signedChallenge ?? NoBytes, HashAlgorithmName.SHA256))
                return A(tResultFlag.ACCESS_DENIED);
            Values["HSMAuthenticated"] = true;
            return A(OK);
        });
        public tReaderErrorCode HSMSetWrappingKey(byte[] wrappedKey, byte[] iv, tHSMWrappingAlgorithm algorithm) => Command(nameof(HSMSetWrappingKey), () =>
            Unwrap(wrappedKey, iv, out var key) ? Store("HSMWrappingKey", key) : A(tResultFlag.ACCESS_DENIED));
        public tReaderErrorCode HSMSetAESKey(byte keyIndex, byte[] wrappedKey, byte[] iv, tHSMWrappingAlgorithm algorithm) => Command(nameof(HSMSetAESKey), () =>
            Unwrap(wrappedKey, iv, out var key) ? Store($"HSMAESKey{keyIndex}", key) : A(tResultFlag.ACCESS_DENIED));
        public tReaderErrorCode HSMEncrypt(byte keyIndex, tAESMode aesMode, byte[] plaintext, byte[] iv, byte[] diversificationData) => Command(nameof(HSMEncrypt), () => Cipher(keyIndex, aesMode, plaintext, iv, diversificationData, true));
        public tReaderErrorCode HSMDecrypt(byte keyIndex, tAESMode aesMode, byte[] ciphertext, byte[] iv, byte[] diversificationData) => Command(nameof(HSMDecrypt), () => Cipher(keyIndex, aesMode, ciphertext, iv, diversificationData, false));

        private bool Unwrap(byte[] wrapped, byte[] iv, out byte[] key)
        {
            key = null;
            if (wrapped?.Length != 16 || iv?.Length != 16) return false;
            using var aes = Aes.Create();
            aes.Key = V("HSMWrappingKey", new byte[16]);
            key = aes.DecryptCbc(wrapped, iv, PaddingMode.None);
            return true;
        }

        /// <summary>AES-ECB or AES-CBC (with the IV) under the key of the index, diversified with the diversification data when given.</summary>
        private object[] Cipher(byte keyIndex, tAESMode aesMode, byte[] data, byte[] iv, byte[] diversificationData, bool encrypt)
        {
            if (!Values.TryGetValue($"HSMAESKey{keyIndex}", out var stored)) return A(tResultFlag.ACCESS_DENIED, NoBytes);
            if (data == null || data.Length % 16 != 0 || aesMode == tAESMode.CBC && iv?.Length != 16) return A(tResultFlag.OUTOFRANGE, NoBytes);
            var key = (byte[])stored;
            if (diversificationData?.Length > 0)
                HSMCalculateDiversifiedKey(tHSMDiversifyAlgorithm.HSM_DIVERSIFY_ALGORITHM_FAST_AES_128_3X_INCREMENTAL_V3, (byte[])stored, diversificationData, ref key);
            using var aes = Aes.Create();
            aes.Key = key;
            if (aesMode == tAESMode.CBC)
                return A(OK, encrypt ? aes.EncryptCbc(data, iv, PaddingMode.None) : aes.DecryptCbc(data, iv, PaddingMode.None));
            return A(OK, encrypt ? aes.EncryptEcb(data, PaddingMode.None) : aes.DecryptEcb(data, PaddingMode.None));
        }

        #endregion
    }
}
