// Stands in for the reader device (cannot be had): the simulated reader's starting state, read from a plain text file
// when the program first uses the driver. The environment variable READERSTART_SIMULATED_READER names the file; unset, the
// reader starts empty (the tests set its state in code). One "key=value" a line; blank lines and lines starting with '#'
// are skipped; memory is hex, 4 digits a word:
//   hardware=<text>                  one line of the hardware description (what custom command 16161 answers), in order
//   type=<type number>               the device type number (GetDeviceTypeNumber)
//   firmware=<high>.<low>.<sub>[.<build>]
//                                    the firmware version (GetSwVersion)
//   mac=<MAC>, hostname=<name>, ipv4=<address>, ipv6=<address> (at most two)
//                                    the reader as an IP search finds it (its network interface; no network here); with a
//                                    Linux module, they set the module's host name and eth0, which a search then reports
//   hsmkey=<PEM file>                the HSM's factory key pair (ECDSA P-256), a path relative to this file
//   tag=<EPC> [tid=<hex>] [user=<hex>] [usersize=<words>] [kill=<8 hex>] [access=<8 hex>] [port=<n>] [rssi=<n>] [phase=<n>]
//                                    a tag in the field (usersize: the USER bank's size, the data given padded with zeros)
//   linux=yes|no                     whether the reader has a Linux module (the lines below follow linux=yes)
//   password=<user> <MD5 crypt>      a Linux user's password ("$1$salt$hash")
//   app=<UUID> <name> <version> [autostart]
//                                    an app installed on the Linux module; it runs when it starts automatically
//   accesspoint=<SSID> <MAC> <quality> <channel> [encrypted]
//                                    a WLAN access point in range of the Linux module (its scan finds these)
// The file gives no licence: nothing in it reaches the reader's or an app's licence. A file that cannot be read or a line
// that cannot be understood makes ConnectReaderEx fail with WRONGPARAMETERS (error: the system error code, or 13), and
// leaves nothing of the file on the reader; the next connection reads the file again, and once it is read the reader
// keeps its state until the program ends.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace RRU4DotNet
{
    public partial class CRRU4
    {
        /// <summary>The environment variable that names the file of the simulated reader's starting state.</summary>
        public const string StateFileVariable = "READERSTART_SIMULATED_READER";

        private bool _stateLoaded;

        /// <summary>Reads the starting state once, at the driver's first use (again at a connection after a failure); false when the
        /// file is unreadable or wrong.</summary>
        private bool LoadStartingState(ref int error)
        {
            var file = Environment.GetEnvironmentVariable(StateFileVariable);
            if (_stateLoaded || string.IsNullOrEmpty(file)) return true;
            try
            {
                foreach (var line in File.ReadAllLines(file).Select(c => c.Trim()).Where(c => c.Length > 0 && !c.StartsWith("#")))
                    LoadStateLine(line.Split('=', 2) is { Length: 2 } keyValue ? keyValue : throw new FormatException(line), Path.GetDirectoryName(Path.GetFullPath(file)));
                if (LinuxModule != null) LinuxModule.Identity = SearchIdentity;
                _stateLoaded = true;
                return true;
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or FormatException or OverflowException
                or ArgumentException or CryptographicException)
            {
                error = exception is IOException or UnauthorizedAccessException ? exception.HResult & 0xFFFF : 13;
                ResetStartingState();
                return false;
            }
        }

        /// <summary>Takes back all a read of the file sets, so a failed read leaves nothing of it and the next read starts clean.</summary>
        private void ResetStartingState()
        {
            HardwareIni = "";
            Values.Remove("TypeNumber");
            Values.Remove("SwVersion");
            SearchIdentity = default;
            _hsmFactoryKey.GenerateKey(ECCurve.NamedCurves.nistP256);
            Field.Clear();
            LinuxModule = null;
        }

        private void LoadStateLine(string[] keyValue, string folder)
        {
            var value = keyValue[1].Trim();
            var fields = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (keyValue[0].Trim())
            {
                case "hardware":
                    HardwareIni += value + "\n";
                    break;
                case "type":
                    Values["TypeNumber"] = value;
                    break;
                case "firmware":
                    var firmware = Version.Parse(value);
                    Values["SwVersion"] = A((ushort)firmware.Major, (ushort)firmware.Minor, (ushort)Math.Max(firmware.Build, 0), (uint)Math.Max(firmware.Revision, 0));
                    break;
                case "mac":
                    SearchIdentity.rgubMACAddress = value.Split(':', '-').Select(c => Convert.ToByte(c, 16)).ToArray();
                    break;
                case "hostname":
                    SearchIdentity.sHostname = value;
                    break;
                case "ipv4":
                    SearchIdentity.rgubIPAddr = IPAddress.Parse(value).GetAddressBytes();
                    break;
                case "ipv6" when SearchIdentity.rgubIPv6Addr2 == null:
                    var ipv6 = IPAddress.Parse(value).GetAddressBytes();
                    if (SearchIdentity.rgubIPv6Addr1 == null) SearchIdentity.rgubIPv6Addr1 = ipv6;
                    else SearchIdentity.rgubIPv6Addr2 = ipv6;
                    break;
                case "hsmkey":
                    _hsmFactoryKey.ImportFromPem(File.ReadAllText(Path.Combine(folder, value)));
                    break;
                case "tag" when fields.Length > 0:
                    var options = fields.Skip(1).Select(c => c.Split('=', 2)).ToList();
                    string Option(string name) => options.FirstOrDefault(c => c[0] == name)?.ElementAtOrDefault(1);
                    var user = Words(Option("user"));
                    if (Option("usersize") is { } userSize) user = (user ?? Array.Empty<ushort>()).Concat(new ushort[Math.Max(0, int.Parse(userSize) - (user?.Length ?? 0))]).ToArray();
                    var tag = new SimulatedTag(Words(fields[0]), Words(Option("tid")), user,
                        byte.Parse(Option("port") ?? "1"), byte.Parse(Option("rssi") ?? "200")) { Phase = ushort.Parse(Option("phase") ?? "0") };
                    tag.Banks[tTagMemoryBank.reserved] = Words((Option("kill") ?? "00000000") + (Option("access") ?? "00000000"));
                    if (tag.Banks[tTagMemoryBank.reserved].Length != 4) throw new FormatException(value);
                    Field.Add(tag);
                    break;
                case "linux":
                    LinuxModule = value == "yes" ? LinuxModule ?? new SimulatedLinuxModule() : value == "no" ? null : throw new FormatException(value);
                    break;
                case "password" when LinuxModule != null && fields.Length == 2:
                    LinuxModule.Passwords[fields[0]] = fields[1];
                    break;
                case "app" when LinuxModule != null && (fields.Length == 3 || fields.Length == 4 && fields[3] == "autostart") && Version.TryParse(fields[2], out _):
                    var app = SimulatedLinuxModule.CreateApp(fields[0], fields[1], fields[2]);
                    app.AutoStart = app.IsRunning = fields.Length == 4;
                    LinuxModule.Apps.Add(app);
                    break;
                case "accesspoint" when LinuxModule != null && (fields.Length == 4 || fields.Length == 5 && fields[4] == "encrypted"):
                    var channel = int.Parse(fields[3]);
                    LinuxModule.InterfaceStatus.Element("wlan0")?.Element("Scan")?.Add(new XElement("AccessPoint", new XElement("SSID", fields[0]),
                        new XElement("MAC", fields[1]), new XElement("Encrypted", fields.Length == 5), new XElement("Quality", int.Parse(fields[2])),
                        new XElement("Channel", channel), new XElement("Frequency", channel == 14 ? 2484 : channel < 14 ? 2407 + 5 * channel : 5000 + 5 * channel)));
                    break;
                default:
                    throw new FormatException(value);
            }
        }

        /// <summary>Hex digits as 16-bit words (null stays null).</summary>
        private static ushort[] Words(string hex) => hex == null ? null : hex.Length % 4 != 0 ? throw new FormatException(hex)
            : Enumerable.Range(0, hex.Length / 4).Select(i => Convert.ToUInt16(hex.Substring(i * 4, 4), 16)).ToArray();
    }
}
