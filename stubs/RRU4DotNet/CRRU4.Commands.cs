// Stands in for the RRU4DotNet driver and the reader device behind it: the reader's commands, each answered from the
// simulated reader's state (settings, the tags in its field, the apps on it), written from the program's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RRU4DotNet
{
    public partial class CRRU4
    {
        private const tResultFlag OK = tResultFlag.NOERROR;
        private static readonly byte[] NoBytes = Array.Empty<byte>();

        #region Settings: what a Set command stores, the Get command answers

        public tReaderErrorCode GetMode() => Command(nameof(GetMode), () => A(V("Mode", tCommandFunctionMode.normal)));
        public tReaderErrorCode SetMode(tCommandFunctionMode mode) => Command(nameof(SetMode), () => Store("Mode", mode));
        public tReaderErrorCode GetActiveParameterSet() => Command(nameof(GetActiveParameterSet), () => A(V("ActiveParameterSet", (byte)0)));
        public tReaderErrorCode SetActiveParameterSet(byte parameterSet) => Command(nameof(SetActiveParameterSet), () => Store("ActiveParameterSet", parameterSet));
        public tReaderErrorCode SaveActiveParameterSet() => Command(nameof(SaveActiveParameterSet), () => A(OK));
        public tReaderErrorCode GetDefaultParameterSet() => Command(nameof(GetDefaultParameterSet), () => A(V("DefaultParameterSet", (byte)0)));
        public tReaderErrorCode SetDefaultParameterSet(byte parameterSet) => Command(nameof(SetDefaultParameterSet), () => Store("DefaultParameterSet", parameterSet));
        public tReaderErrorCode GetAntennaList() => Command(nameof(GetAntennaList), () => A(V("AntennaList", (byte)0x01)));
        public tReaderErrorCode SetAntenna(byte antenna) => Command(nameof(SetAntenna), () => Store("Antenna", antenna));
        public tReaderErrorCode GetAntennaMode() => Command(nameof(GetAntennaMode), () => A(V("AntennaModeSync", default(tAntennaMode)), V("AntennaModeASync", default(tAntennaMode))));
        public tReaderErrorCode SetAntennaMode(tAntennaMode sync, tAntennaMode aSync) => Command(nameof(SetAntennaMode), () => { Values["AntennaModeSync"] = sync; return Store("AntennaModeASync", aSync); });
        public tReaderErrorCode GetCommunicationStandard() => Command(nameof(GetCommunicationStandard), () => A(V("CommunicationStandard", tCommunicationStandard.EPC_Gen2)));
        public tReaderErrorCode SetCommunicationStandard(tCommunicationStandard standard) => Command(nameof(SetCommunicationStandard), () => Store("CommunicationStandard", standard));
        public tReaderErrorCode GetPortPower(byte port) => Command(nameof(GetPortPower), () => A(OK, port, V($"PortPower{port}", (byte)0)));
        public tReaderErrorCode SetPortPower(byte port, byte power) => Command(nameof(SetPortPower), () => Store($"PortPower{port}", power, port));
        public tReaderErrorCode GetCableLossAndAntennaGain(byte port) => Command(nameof(GetCableLossAndAntennaGain), () => A(OK, port, V($"CableLoss{port}", (byte)0), V($"AntennaGain{port}", (sbyte)0)));
        public tReaderErrorCode SetCableLossAndAntennaGain(byte port, byte cableLoss, sbyte antennaGain) => Command(nameof(SetCableLossAndAntennaGain), () => { Values[$"CableLoss{port}"] = cableLoss; return Store($"AntennaGain{port}", antennaGain, port); });
        public tReaderErrorCode GetETSIPortChannelList(byte port) => Command(nameof(GetETSIPortChannelList), () => A(OK, port, V($"ETSIPortChannelList{port}", NoBytes)));
        public tReaderErrorCode SetETSIPortChannelList(byte port, byte[] channelList) => Command(nameof(SetETSIPortChannelList), () => Store($"ETSIPortChannelList{port}", channelList?.ToArray() ?? NoBytes, port));
        public tReaderErrorCode GetCarrierFollowUpTime() => Command(nameof(GetCarrierFollowUpTime), () => A(V("CarrierFollowUpTime", (ushort)0)));
        public tReaderErrorCode SetCarrierFollowUpTime(ushort time) => Command(nameof(SetCarrierFollowUpTime), () => Store("CarrierFollowUpTime", time));
        public tReaderErrorCode GetInitialQ() => Command(nameof(GetInitialQ), () => A(V("InitialQ", (byte)4)));
        public tReaderErrorCode SetInitialQ(byte initialQ) => Command(nameof(SetInitialQ), () => Store("InitialQ", initialQ));
        public tReaderErrorCode GetSelSessionAndTarget() => Command(nameof(GetSelSessionAndTarget), () => A(V("Sel", (byte)0), V("Session", (byte)0), V("Target", (byte)0)));
        public tReaderErrorCode SetSelSessionAndTarget(byte sel, byte session, byte target) => Command(nameof(SetSelSessionAndTarget), () => { Values["Sel"] = sel; Values["Session"] = session; return Store("Target", target); });
        public tReaderErrorCode GetProfile() => Command(nameof(GetProfile), () => A(V("Profile", (byte)0)));
        public tReaderErrorCode SetProfile(byte profile) => Command(nameof(SetProfile), () => Store("Profile", profile));
        public tReaderErrorCode GetProfileList() => Command(nameof(GetProfileList), () => A(V("ProfileList", Array.Empty<tProfileListEntry>())));
        public tReaderErrorCode GetModulationType() => Command(nameof(GetModulationType), () => A(V("ModulationType", default(tModulationType))));
        public tReaderErrorCode GetExtendedResultFlag() => Command(nameof(GetExtendedResultFlag), () => A(ExtendedResultFlag));
        public tReaderErrorCode SetExtendedResultFlag(tExtendedResultFlagMask flag) => Command(nameof(SetExtendedResultFlag), () => Store("ExtendedResultFlag", flag));
        public tReaderErrorCode GetPortMultiplexSequenceAndExposureTime() => Command(nameof(GetPortMultiplexSequenceAndExposureTime), () => A(V("PortMultiplexSequenceAndExposureTime", Array.Empty<tPortMultiplexAndExposureTimeListEntry>())));
        public tReaderErrorCode SetPortMultiplexSequenceAndExposureTime(tPortMultiplexAndExposureTimeListEntry[] list) => Command(nameof(SetPortMultiplexSequenceAndExposureTime), () => Store("PortMultiplexSequenceAndExposureTime", list?.ToArray() ?? Array.Empty<tPortMultiplexAndExposureTimeListEntry>()));
        public tReaderErrorCode GetParameterByConfigId(tConfigId configId) => Command(nameof(GetParameterByConfigId), () => A(OK, configId, V($"{configId}", 0u)));
        public tReaderErrorCode SetParameterByConfigId(tConfigId configId, uint value) => Command(nameof(SetParameterByConfigId), () => Store($"{configId}", value, configId));
        public tReaderErrorCode GetSelectFilterOnOff(byte filter) => Command(nameof(GetSelectFilterOnOff), () => A(OK, filter, V($"SelectFilterOnOff{filter}", tOnOffFlag.off)));
        public tReaderErrorCode SetSelectFilterOnOff(byte filter, tOnOffFlag onOff) => Command(nameof(SetSelectFilterOnOff), () => Store($"SelectFilterOnOff{filter}", onOff, filter));
        public tReaderErrorCode GetSelectFilterData(byte filter) => Command(nameof(GetSelectFilterData), () => new object[] { OK, filter, V($"SelectFilterOnOff{filter}", tOnOffFlag.off) }
            .Concat(V($"SelectFilterData{filter}", A((byte)0, (byte)0, tTagMemoryBank.EPC, 0u, (byte)0, NoBytes))).ToArray());
        public tReaderErrorCode SetSelectFilterData(byte filter, tOnOffFlag onOff, byte target, byte action, tTagMemoryBank memoryBank, uint bitPointer, byte maskBitLength, byte[] maskData)
            => Command(nameof(SetSelectFilterData), () => { Values[$"SelectFilterOnOff{filter}"] = onOff; return Store($"SelectFilterData{filter}", A(target, action, memoryBank, bitPointer, maskBitLength, maskData?.ToArray() ?? NoBytes), filter); });
        public tReaderErrorCode GetLEDMode() => Command(nameof(GetLEDMode), () => A(OK, V("LEDMode", default(tLEDMode))));
        public tReaderErrorCode SetLEDMode(tLEDMode mode) => Command(nameof(SetLEDMode), () => Store("LEDMode", mode));
        public tReaderErrorCode GetIOCardHwConfig(byte ioCard) => Command(nameof(GetIOCardHwConfig), () => A(OK, ioCard, V($"IOCardHwConfig{ioCard}", new tIOCardConfigData())));
        public tReaderErrorCode SetIOCardHwConfig(byte ioCard, tIOCardConfigData config) => Command(nameof(SetIOCardHwConfig), () => Store($"IOCardHwConfig{ioCard}", config, ioCard));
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

        private tExtendedResultFlagMask ExtendedResultFlag => V("ExtendedResultFlag", default(tExtendedResultFlagMask));

        #endregion

        #region Device information and measurements

        public tReaderErrorCode GetSwVersion() => Command(nameof(GetSwVersion), () => V("SwVersion", A((ushort)0, (ushort)0, (ushort)0, 0u)));
        public tReaderErrorCode GetHwVersion() => Command(nameof(GetHwVersion), () => A(V("CPUDescription", ""), V("PADescription", ""), V("ModuleDescriptions", Array.Empty<string>())));
        public tReaderErrorCode GetDeviceSerialNumber() => Command(nameof(GetDeviceSerialNumber), () => A(OK, V("SerialNumber", ""), V("Revision", "")));
        public tReaderErrorCode GetDeviceTypeNumber() => Command(nameof(GetDeviceTypeNumber), () => A(OK, V("TypeNumber", "")));
        public tReaderErrorCode GetTemperature() => Command(nameof(GetTemperature), () => A(V("Temperature", (short)25)));
        public tReaderErrorCode GetUptimeInMilliseconds() => Command(nameof(GetUptimeInMilliseconds), () => A((uint)(DateTime.UtcNow - _connectedAt).TotalMilliseconds));
        public tReaderErrorCode GetUptimeInSeconds() => Command(nameof(GetUptimeInSeconds), () => A(OK, (uint)(DateTime.UtcNow - _connectedAt).TotalSeconds));
        public tReaderErrorCode GetErrorStatus() => Command(nameof(GetErrorStatus), () => A(V("ErrorStatus", 0u)));
        public tReaderErrorCode ClearErrorStatus() => Command(nameof(ClearErrorStatus), () => Store("ErrorStatus", 0u));
        public tReaderErrorCode GetNoiseValue() => Command(nameof(GetNoiseValue), () => A(OK, V("Antenna", (byte)1), V("NoiseValue", (short)-90)));
        public tReaderErrorCode GetETSILBTReferenceNoiseValue() => Command(nameof(GetETSILBTReferenceNoiseValue), () => A(V("ETSILBTReferenceNoiseValue", (byte)0)));
        public tReaderErrorCode MeasureRxPower() => Command(nameof(MeasureRxPower), () => A(V("RxPower", 0f)));
        public tReaderErrorCode MeasureTxPower() => Command(nameof(MeasureTxPower), () => A(V("TxPower", 0f)));
        public tReaderErrorCode MeasureVSWR() => Command(nameof(MeasureVSWR), () => A(V("VSWR", 1f)));
        public tReaderErrorCode GetIOCardExtendedInfo(byte ioCard) => Command(nameof(GetIOCardExtendedInfo), () => A(OK, ioCard, V($"IOCardExtendedInfo{ioCard}", NoBytes)));

        #endregion

        #region System, firmware, custom commands and apps (IPC)

        public tReaderErrorCode RebootSystem(ushort data) => Command(nameof(RebootSystem), () => A(OK));
        public tReaderErrorCode ActivateBuzzer(ushort duration) => Command(nameof(ActivateBuzzer), () => A(OK));
        public tReaderErrorCode SetLED(byte ledNumber, ushort duration) => Command(nameof(SetLED), () => A(OK, ledNumber));

        public tReaderErrorCode LoadFactoryDefaults(bool allParameterSets, byte parameterSet) => Command(nameof(LoadFactoryDefaults), () =>
        {
            foreach (var key in _stored) Values.Remove(key);
            _stored.Clear();
            return A(OK);
        });

        public tReaderErrorCode FirmwareUpdatePrepare(uint length, ushort crc) => Command(nameof(FirmwareUpdatePrepare), () => { _firmware.Clear(); return Store("FirmwareLength", length); });
        public tReaderErrorCode FirmwareUpdateTransmitData(byte[] data) => Command(nameof(FirmwareUpdateTransmitData), () => { _firmware.AddRange(data ?? NoBytes); return A(OK); });
        public tReaderErrorCode FirmwareUpdateFlash() => Command(nameof(FirmwareUpdateFlash), () => A(_firmware.Count > 0 && _firmware.Count == V("FirmwareLength", 0u) ? OK : tResultFlag.FIRMWARE_REJECTED));

        public tReaderErrorCode ReaderCustomCommand(ushort customCommand, byte[] data) => Command(nameof(ReaderCustomCommand), () =>
            A(customCommand, customCommand switch { 16161 => Encoding.ASCII.GetBytes(HardwareIni ?? ""), 16167 => RestrictionData?.ToArray() ?? NoBytes, _ => NoBytes }));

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
                flag = app.Answer(command, data.Skip(2).ToArray(), out answer);
            }
            return A(flag, clientId, new[] { data[0], (byte)(data[1] | 0x80) }.Concat(answer ?? NoBytes).ToArray());
        });

        private readonly List<byte> _firmware = new List<byte>();
        private readonly HashSet<string> _stored = new HashSet<string>();

        #endregion

        #region GPIO and EVSANEX

        public tReaderErrorCode GPIOSetOutput(byte ioCard, byte output, ushort duration) => Command(nameof(GPIOSetOutput), () => Store($"GPIOOutputs{ioCard}", (ushort)output, ioCard, output));
        public tReaderErrorCode GPIOGetIOData(byte ioCard) => Command(nameof(GPIOGetIOData), () =>
        {
            var inputs = V($"GPIOInputs{ioCard}", (ushort)0);
            var outputs = V($"GPIOOutputs{ioCard}", (ushort)0);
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

        #region HSM on the reader (keys arrive wrapped under the current wrapping key, 16 zero bytes from the factory)

        public tReaderErrorCode HSMGetRandomData(uint length) => Command(nameof(HSMGetRandomData), () => A(OK, RandomNumberGenerator.GetBytes((int)length)));
        public tReaderErrorCode HSMGetChallenge() => Command(nameof(HSMGetChallenge), () => A(OK, (byte[])(Values["HSMChallenge"] = RandomNumberGenerator.GetBytes(16))));
        public tReaderErrorCode HSMSetPublicCertificate(byte[] certificate) => Command(nameof(HSMSetPublicCertificate), () => Store("HSMPublicCertificate", certificate));
        public tReaderErrorCode HSMAuthenticate(byte[] signedChallenge) => Command(nameof(HSMAuthenticate), () =>
            A(Values.Remove("HSMChallenge") && Values.ContainsKey("HSMPublicCertificate") && signedChallenge?.Length > 0 ? OK : tResultFlag.ACCESS_DENIED));
        public tReaderErrorCode HSMSetWrappingKey(byte[] wrappedKey, byte[] iv, tHSMWrappingAlgorithm algorithm) => Command(nameof(HSMSetWrappingKey), () =>
            Unwrap(wrappedKey, iv, out var key) ? Store("HSMWrappingKey", key) : A(tResultFlag.ACCESS_DENIED));
        public tReaderErrorCode HSMSetAESKey(byte keyIndex, byte[] wrappedKey, byte[] iv, tHSMWrappingAlgorithm algorithm) => Command(nameof(HSMSetAESKey), () =>
            Unwrap(wrappedKey, iv, out var key) ? Store($"HSMAESKey{keyIndex}", key) : A(tResultFlag.ACCESS_DENIED));
        public tReaderErrorCode HSMEncrypt(byte keyIndex, tAESMode aesMode, byte[] plaintext, byte[] iv, byte[] diversificationData) => Command(nameof(HSMEncrypt), () => Cipher(keyIndex, plaintext, iv, true));
        public tReaderErrorCode HSMDecrypt(byte keyIndex, tAESMode aesMode, byte[] ciphertext, byte[] iv, byte[] diversificationData) => Command(nameof(HSMDecrypt), () => Cipher(keyIndex, ciphertext, iv, false));

        private bool Unwrap(byte[] wrapped, byte[] iv, out byte[] key)
        {
            key = null;
            if (wrapped?.Length != 16 || iv?.Length != 16) return false;
            using var aes = Aes.Create();
            aes.Key = V("HSMWrappingKey", new byte[16]);
            key = aes.DecryptCbc(wrapped, iv, PaddingMode.None);
            return true;
        }

        private object[] Cipher(byte keyIndex, byte[] data, byte[] iv, bool encrypt)
        {
            if (!Values.TryGetValue($"HSMAESKey{keyIndex}", out var key)) return A(tResultFlag.ACCESS_DENIED, NoBytes);
            if (data == null || data.Length % 16 != 0) return A(tResultFlag.OUTOFRANGE, NoBytes);
            using var aes = Aes.Create();
            aes.Key = (byte[])key;
            iv = iv?.Length == 16 ? iv : new byte[16];
            return A(OK, encrypt ? aes.EncryptCbc(data, iv, PaddingMode.None) : aes.DecryptCbc(data, iv, PaddingMode.None));
        }

        #endregion
    }
}
