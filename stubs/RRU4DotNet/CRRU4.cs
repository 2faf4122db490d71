// Stands in for the RRU4DotNet driver (class CRRU4) and the reader device behind it, which cannot be had: an in-process
// simulated reader, no network. Every command is refused before ConnectReaderEx; once connected it returns NOERROR and
// answers on another thread through the result handler registered for it, with values from the state below. Tests set
// up that state, or a file read at the driver's first use (CRRU4.State.cs); the program never does. The reader holds no
// licence unless a test's own call gives it one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace RRU4DotNet
{
    /// <summary>A tag in the simulated field: Gen2 memory banks of 16-bit words (EPC bank: CRC, PC, EPC, room for an EPC of
    /// <c>epcCapacity</c> words), its lock bits and its phase (1/10°); its AES keys (ISO/IEC 29167-10) are in its USER memory.</summary>
    public class SimulatedTag
    {
        public SimulatedTag(ushort[] epc, ushort[] tid = null, ushort[] user = null, byte port = 1, byte rssi = 200, int epcCapacity = 8)
        {
            Banks[tTagMemoryBank.reserved] = new ushort[4];
            Banks[tTagMemoryBank.EPC] = new ushort[] { 0, (ushort)(epc.Length << 11) }.Concat(epc).Concat(new ushort[Math.Max(0, epcCapacity - epc.Length)]).ToArray();
            Banks[tTagMemoryBank.TID] = tid ?? new ushort[] { 0xE280, 0x1100 };
            Banks[tTagMemoryBank.USER] = user ?? new ushort[32];
            Port = port;
            RSSI = rssi;
        }

        public Dictionary<tTagMemoryBank, ushort[]> Banks { get; } = new Dictionary<tTagMemoryBank, ushort[]>();
        public byte Port { get; set; }
        public byte RSSI { get; set; }
        public ushort Phase { get; set; }
        /// <summary>The lock bits as a Gen2 Lock payload's action field: kill password, access password, EPC, TID, User, two bits each
        /// (password-lock, permalock).</summary>
        public ushort Lock { get; set; }
        public ushort PC => Banks[tTagMemoryBank.EPC][1];
        public ushort[] EPC => Banks[tTagMemoryBank.EPC].Skip(2).Take(PC >> 11).ToArray();
        public uint KillPassword => (uint)(Banks[tTagMemoryBank.reserved][0] << 16 | Banks[tTagMemoryBank.reserved][1]);
        public uint AccessPassword => (uint)(Banks[tTagMemoryBank.reserved][2] << 16 | Banks[tTagMemoryBank.reserved][3]);
    }

    public partial class CRRU4
    {
        #region Simulated reader state (set up by tests)

        /// <summary>Tags in the reader's field.</summary>
        public List<SimulatedTag> Field { get; } = new List<SimulatedTag>();
        /// <summary>Hardware description, answered by custom command 16161.</summary>
        public string HardwareIni { get; set; } = "";
        /// <summary>Restriction data, answered by custom command 16167 (first byte 0: an INI text follows).</summary>
        public byte[] RestrictionData { get; set; } = Array.Empty<byte>();
        /// <summary>Configuration and device values by name (what Set commands store, Get commands answer).</summary>
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
        /// <summary>The reader's Linux module with the apps installed on it; null: the reader has none.</summary>
        public SimulatedLinuxModule LinuxModule { get; set; }
        /// <summary>Commands the reader accepts but never answers.</summary>
        public HashSet<string> Unanswered { get; } = new HashSet<string>();
        /// <summary>The reader's licence (an INI text); empty: no licence.</summary>
        public string LicenseKey { get; private set; } = "";
        /// <summary>Only a test's own call gives the simulated reader a licence; SetLicenseKey is always refused.</summary>
        public void InstallLicense(string licenseIni) => LicenseKey = licenseIni ?? "";
        public bool IsConnected { get; private set; }
        /// <summary>The reader as an IP search finds it (its MAC address, host name and addresses) when it has no Linux module; no MAC
        /// address: no search finds it.</summary>
        public tFoundReaderIP SearchIdentity;
        /// <summary>The reader as an IP search finds it: with a Linux module, the module's host name and eth0 addresses (the state file's
        /// lines set them there).</summary>
        private tFoundReaderIP FoundIdentity => LinuxModule?.Identity ?? SearchIdentity;

        #endregion

        /// <summary>The simulated device: the reader the program's driver works with, which a search can find.</summary>
        private static CRRU4 _device;

        /// <summary>The driver's first use reads the reader's starting state; a wrong file fails the connection again.</summary>
        public CRRU4()
        {
            _device = this;
            var error = 0;
            LoadStartingState(ref error);
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, Delegate> _handlers = new Dictionary<string, Delegate>();
        private Task _answers = Task.CompletedTask;
        private DateTime _connectedAt;

        #region Connection

        public tReaderErrorCode ConnectReaderEx(tCommunicationConfigData communicationConfigData, ref int error)
        {
            error = 0;
            if (!LoadStartingState(ref error)) return tReaderErrorCode.WRONGPARAMETERS;
            _connectedAt = DateTime.UtcNow;
            IsConnected = true;
            return tReaderErrorCode.NOERROR;
        }

        public tReaderErrorCode DisconnectReader()
        {
            if (!IsConnected) return tReaderErrorCode.NOVALIDHANDLE;
            IsConnected = false;
            return tReaderErrorCode.NOERROR;
        }

        #endregion

        #region Answering

        private void Handler(string name, Delegate handler)
        {
            lock (_lock) _handlers[name] = handler;
        }

        /// <summary>Refused when not connected; else builds the answer now and sends it through the command's handler.</summary>
        private tReaderErrorCode Command(string name, Func<object[]> answer)
        {
            if (!IsConnected) return tReaderErrorCode.NOVALIDHANDLE;
            object[] args;
            lock (_lock) args = answer();
            if (args != null && !Unanswered.Contains(name)) Send(name, args);
            return tReaderErrorCode.NOERROR;
        }

        /// <summary>Calls a registered handler on another thread, after the answers sent before it.</summary>
        private void Send(string name, params object[] args)
        {
            lock (_lock)
            {
                if (!_handlers.TryGetValue(name, out var handler) || handler == null) return;
                var all = new object[] { this }.Concat(args).ToArray();
                _answers = _answers.ContinueWith(_ => handler.DynamicInvoke(all), TaskScheduler.Default);
            }
        }

        private static object[] A(params object[] args) => args;

        private T V<T>(string key, T defaultValue) => Values.TryGetValue(key, out var value) ? (T)value : defaultValue;

        /// <summary>Stores a setting; answers NOERROR followed by the echoed values.</summary>
        private object[] Store(string key, object value, params object[] echo)
        {
            Values[key] = value;
            return new object[] { tResultFlag.NOERROR }.Concat(echo).ToArray();
        }

        #endregion

        #region Static members (no network here: a search finds the simulated reader)

        /// <summary>How long the reader is away (rebooting) after it took a factory-defaults broadcast.</summary>
        private static readonly TimeSpan RebootTime = TimeSpan.FromSeconds(5);
        private DateTime _rebootingUntil;

        /// <summary>The simulated reader when a search finds it: it has a MAC address and is not rebooting.</summary>
        private static CRRU4 FoundDevice => _device is { } device && device.FoundIdentity.rgubMACAddress != null && DateTime.UtcNow >= device._rebootingUntil ? device : null;

        private static Action<tFoundReaderIP> _foundReaderIP;
        private static Action<byte, byte[], string> _sendFactoryDefaultBroadcast;
        private static Action<uint[]> _usbDevice;

        public static void GetLibraryVersion(ref ushort major, ref ushort minor, ref ushort build, ref uint revision)
        {
            var version = typeof(CRRU4).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);
            major = (ushort)version.Major; minor = (ushort)version.Minor; build = (ushort)version.Build; revision = (uint)version.Revision;
        }

        /// <summary>Reports the found reader to the handler, on another thread.</summary>
        public static tReaderErrorCode StartSearchReaderIP()
        {
            var handler = _foundReaderIP;
            if (handler != null && FoundDevice?.FoundIdentity is { } found) Task.Run(() => handler(found));
            return tReaderErrorCode.NOERROR;
        }
        public static tReaderErrorCode StopSearchReaderIP() => tReaderErrorCode.NOERROR;
        /// <summary>The reader with this MAC address answers result 0 and the MAC as sent, sets every parameter set back to its defaults
        /// and reboots; no other reader answers.</summary>
        public static tReaderErrorCode SendFactoryDefaultBroadcast(ref byte[] scrambledMACAddress)
        {
            var mac = scrambledMACAddress?.ToArray();
            if (FoundDevice is not { } device || mac == null || !mac.SequenceEqual(device.FoundIdentity.rgubMACAddress)) return tReaderErrorCode.NOERROR;
            lock (device._lock)
            {
                foreach (var settings in device.ParameterSets) settings.Clear();
                device._rebootingUntil = DateTime.UtcNow + RebootTime;
            }
            var handler = _sendFactoryDefaultBroadcast;
            if (handler != null) Task.Run(() => handler(0, mac, ""));
            return tReaderErrorCode.NOERROR;
        }
        public static void SetResultHandlerFoundReaderIP(Action<tFoundReaderIP> handler) => _foundReaderIP = handler;
        public static void SetResultHandlerSendFactoryDefaultBroadcast(Action<byte, byte[], string> handler) => _sendFactoryDefaultBroadcast = handler;
        public static void SetEventHandlerUSBDevice(Action<uint[]> handler) => _usbDevice = handler;

        #endregion

        #region HSM helpers of the driver (keys travel wrapped: AES-CBC under the wrapping key, with a fresh IV)

        public static tResultFlag HSMCalculateDiversifiedKey(tHSMDiversifyAlgorithm algorithm, byte[] masterKey, byte[] diversifyData, ref byte[] diversifiedKey)
        {
            using var hmac = new HMACSHA256(masterKey);
            diversifiedKey = hmac.ComputeHash(diversifyData).Take(16).ToArray();
            return tResultFlag.NOERROR;
        }

        public static tResultFlag HSMWrapAESKey(tHSMWrappingAlgorithm algorithm, byte keyIndex, byte[] aesKey, byte[] wrappingKey, ref byte[] wrappedAESKey, ref byte[] iv)
            => Wrap(aesKey, wrappingKey, ref wrappedAESKey, ref iv);

        public static tResultFlag HSMWrapWrappingKey(tHSMWrappingAlgorithm algorithm, byte[] newWrappingKey, byte[] oldWrappingKey, ref byte[] wrappedNewKey, ref byte[] iv)
            => Wrap(newWrappingKey, oldWrappingKey, ref wrappedNewKey, ref iv);

        public static tResultFlag HSMWrapKey(byte[] newWrappingKey, byte[] oldWrappingKey, ref byte[] wrappedNewKey, ref byte[] iv, tHSMWrappingAlgorithm algorithm)
            => Wrap(newWrappingKey, oldWrappingKey, ref wrappedNewKey, ref iv);

        /// <summary>Signs the challenge with the key of a private certificate (PEM text, ECDSA P-256 with SHA-256).</summary>
        public static tResultFlag HSMSignChallenge(byte[] challenge, byte[] privateCertificate, ref byte[] signedChallenge)
        {
            using var key = KeyFromPem(System.Text.Encoding.UTF8.GetString(privateCertificate));
            if (key == null) return tResultFlag.OUTOFRANGE;
            try
            {
                signedChallenge = key.SignData(challenge, HashAlgorithmName.SHA256);
                return tResultFlag.NOERROR;
            }
            catch (CryptographicException)
            {
                return tResultFlag.OUTOFRANGE;
            }
        }

        /// <summary>The ECDSA key of a certificate in PEM text; null when the text holds none.</summary>
        private static ECDsa KeyFromPem(string pem)
        {
            var key = ECDsa.Create();
            try
            {
                key.ImportFromPem(pem);
                return key;
            }
            catch (Exception e) when (e is ArgumentException || e is CryptographicException)
            {
                key.Dispose();
                return null;
            }
        }

        private static tResultFlag Wrap(byte[] key, byte[] wrappingKey, ref byte[] wrapped, ref byte[] iv)
        {
            if (key?.Length != 16 || wrappingKey?.Length != 16) return tResultFlag.OUTOFRANGE;
            iv = RandomNumberGenerator.GetBytes(16);
            using var aes = Aes.Create();
            aes.Key = wrappingKey;
            wrapped = aes.EncryptCbc(key, iv, PaddingMode.None);
            return tResultFlag.NOERROR;
        }

        #endregion
    }
}
