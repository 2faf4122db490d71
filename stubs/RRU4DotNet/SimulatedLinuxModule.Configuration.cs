// Stands in for the reader device's Linux module (a program of the device, which cannot be had): its configuration and
// network, as the XML the program's GetConfig/SetConfig and Get/SetInterfaceStatus requests name.
// GetConfig: each element of the request names what is wanted; an empty one is answered with all that is stored under
// that name, one with children with just those children. SetConfig: each element given replaces what is stored under its
// name; one with children that names a single stored element changes only those children. Interface status: an
// interface's status elements and its configured IPv4 address while it is online; Scan="True" answers the access points
// in range; SetInterfaceStatus On="True" connects a WLAN interface to the first configured access point in range.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace RRU4DotNet
{
    public partial class SimulatedLinuxModule
    {
        /// <summary>The module's configuration (what GetConfig answers and SetConfig changes).</summary>
        public XElement Configuration { get; } = XElement.Parse(
            "<RRU4Configuration><Hostname>rru4</Hostname><TimeZone>CET-1CEST,M3.5.0,M10.5.0/3</TimeZone>" +
            "<DNS><NameServer>192.168.1.1</NameServer><Search>local</Search></DNS><NTP><Server>localhost</Server><Interval>60</Interval></NTP>" +
            "<KBRPT><SocketListenMode>1</SocketListenMode><BackwardCompatibility>0</BackwardCompatibility></KBRPT><Network>" +
            "<eth0><General><AutoStart>true</AutoStart></General><IPv4><DHCP>false</DHCP><IPAddress>192.168.1.108</IPAddress>" +
            "<SubnetMask>255.255.255.0</SubnetMask><Gateway>192.168.1.1</Gateway><KeepAliveTime>10</KeepAliveTime></IPv4>" +
            "<IPv6><IPAddress>fe80::1</IPAddress><SubnetPrefixLength>64</SubnetPrefixLength><Gateway /></IPv6></eth0>" +
            "<wlan0><General><AutoStart>false</AutoStart></General><IPv4><DHCP>false</DHCP><IPAddress>192.168.2.108</IPAddress>" +
            "<SubnetMask>255.255.255.0</SubnetMask><Gateway>192.168.2.1</Gateway></IPv4><AccessPoints /></wlan0></Network></RRU4Configuration>");

        /// <summary>The status of each network interface, and in Scan the access points a WLAN interface has in range (none unless set up).</summary>
        public XElement InterfaceStatus { get; } = XElement.Parse(
            "<Network><eth0><Status>up</Status><HardwareAddress>00:11:22:33:44:55</HardwareAddress></eth0>" +
            "<wlan0><Status>disconnected</Status><IsOnline>false</IsOnline><HardwareAddress>00:11:22:33:44:56</HardwareAddress><Scan />" +
            "</wlan0></Network>");

        /// <summary>The reader as an IP search finds it through eth0: the module's host name, eth0's hardware address and addresses
        /// (at most two IPv6 ones); setting it takes the fields given.</summary>
        public tFoundReaderIP Identity
        {
            get
            {
                var ipv6 = Network("eth0")?.Element("IPv6")?.Elements("IPAddress").Select(c => IPAddress.TryParse(c.Value, out var a) ? a.GetAddressBytes() : null).ToList();
                return new tFoundReaderIP
                {
                    sHostname = (string)Configuration.Element("Hostname"), sInterface = "eth0",
                    rgubMACAddress = ((string)InterfaceStatus.Element("eth0")?.Element("HardwareAddress"))?.Split(':').Select(c => Convert.ToByte(c, 16)).ToArray(),
                    rgubIPAddr = IPAddress.TryParse((string)Network("eth0")?.Element("IPv4")?.Element("IPAddress") ?? "", out var ipv4) ? ipv4.GetAddressBytes() : null,
                    rgubIPv6Addr1 = ipv6?.ElementAtOrDefault(0), rgubIPv6Addr2 = ipv6?.ElementAtOrDefault(1),
                };
            }
            set
            {
                if (value.sHostname != null) Configuration.SetElementValue("Hostname", value.sHostname);
                if (value.rgubMACAddress != null) InterfaceStatus.Element("eth0")?.SetElementValue("HardwareAddress", string.Join(":", value.rgubMACAddress.Select(c => c.ToString("X2"))));
                if (value.rgubIPAddr != null) Network("eth0")?.Element("IPv4")?.SetElementValue("IPAddress", new IPAddress(value.rgubIPAddr));
                if (value.rgubIPv6Addr1 == null || Network("eth0")?.Element("IPv6") is not { } ipv6) return;
                ipv6.Elements("IPAddress").Remove();
                ipv6.AddFirst(new[] { value.rgubIPv6Addr1, value.rgubIPv6Addr2 }.Where(c => c != null).Select(c => new XElement("IPAddress", new IPAddress(c))));
            }
        }

        private static XElement Xml(byte[] data) => XDocument.Parse(Encoding.UTF8.GetString(data).TrimEnd('\0')).Root;

        private static (tResultFlag, byte[]) Done(XElement xml) => Done(xml.ToString(SaveOptions.DisableFormatting));

        private static bool Flag(XElement element, string attribute) => bool.TryParse((string)element.Attribute(attribute), out var value) && value;

        private XElement Network(XName name) => Configuration.Element("Network")?.Element(name);

        private static XElement Select(XElement request, XElement stored) => new XElement(request.Name, request.Elements().SelectMany(wanted =>
            stored.Elements(wanted.Name).Select(found => wanted.HasElements ? Select(wanted, found) : new XElement(found))));

        private (tResultFlag, byte[]) SetConfig(XElement given)
        {
            Merge(Configuration, given);
            return Done();
        }

        private static void Merge(XElement stored, XElement given)
        {
            foreach (var group in given.Elements().GroupBy(c => c.Name).ToList())
            {
                var existing = stored.Elements(group.Key).ToList();
                if (group.Count() == 1 && existing.Count == 1 && group.First().HasElements)
                    Merge(existing[0], group.First());
                else
                {
                    existing.ForEach(c => c.Remove());
                    stored.Add(group.Select(c => new XElement(c)));
                }
            }
        }

        /// <summary>Three name servers and the search domain, each NUL-terminated (empty when not set).</summary>
        private (tResultFlag, byte[]) GetDNSServer()
        {
            var dns = Configuration.Element("DNS");
            var servers = (dns?.Elements("NameServer").Select(c => c.Value) ?? Enumerable.Empty<string>()).Concat(new[] { "", "", "" }).Take(3);
            return Done(string.Concat(servers.Append((string)dns?.Element("Search") ?? "").Select(c => c + "\0")));
        }

        private (tResultFlag, byte[]) SetDNSServer(string[] args)
        {
            if (args.Length < 4) return (tResultFlag.OUTOFRANGE, null);
            Configuration.Element("DNS")?.Remove();
            Configuration.Add(new XElement("DNS", args.Take(3).Where(c => c.Length > 0).Select(c => new XElement("NameServer", c)),
                args[3].Length > 0 ? new XElement("Search", args[3]) : null));
            return Done();
        }

        /// <summary>No network here: the NTP server is this machine, so the module's clock is set to this machine's.</summary>
        private (tResultFlag, byte[]) SetTimeViaNTP()
        {
            if (string.IsNullOrEmpty((string)Configuration.Element("NTP")?.Element("Server"))) return Refused(tResultFlag.NONSPECIFIC, "no NTP server");
            _timeOffset = 0;
            return Done();
        }

        private (tResultFlag, byte[]) GetLinuxStatus() => Done(new XElement("LinuxStatus",
            new XElement("Hostname", (string)Configuration.Element("Hostname")),
            new XElement("LinuxVersion", LinuxVersion),
            new XElement("KernelVersion", KernelVersion),
            new XElement("Time", DateTimeOffset.FromUnixTimeSeconds(Now).ToString("u")),
            new XElement("Uptime", (uint)(DateTime.UtcNow - _startedAt).TotalSeconds),
            new XElement("FTPServerRunning", FtpServerRunning),
            new XElement("Apps", Apps.Select(c => new XElement("App", new XAttribute("Name", c.Name), new XAttribute("Version", c.Version), new XAttribute("Running", c.IsRunning))))));

        private (tResultFlag, byte[]) GetInterfaceStatus(XElement request)
        {
            var network = new XElement("Network");
            foreach (var wanted in request.Element("Network")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                if (InterfaceStatus.Element(wanted.Name) is not { } status) continue;
                var online = !bool.TryParse((string)status.Element("IsOnline"), out var isOnline) || isOnline;
                network.Add(Flag(wanted, "Scan")
                    ? new XElement(wanted.Name, new XElement("AccessPoints", status.Element("Scan")?.Elements()))
                    : new XElement(wanted.Name, status.Elements().Where(c => c.Name != "Scan"),
                        new XElement("IPv4", new XElement("IPAddress", online ? (string)Network(wanted.Name)?.Element("IPv4")?.Element("IPAddress") : ""))));
            }
            return Done(new XElement("RRU4Configuration", network));
        }

        private (tResultFlag, byte[]) SetInterfaceStatus(XElement request)
        {
            foreach (var wanted in request.Element("Network")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                if (InterfaceStatus.Element(wanted.Name) is not { } status || wanted.Attribute("On") == null) return Refused(tResultFlag.NONSPECIFIC, "no such interface");
                var on = Flag(wanted, "On");
                var ssids = Network(wanted.Name)?.Element("AccessPoints")?.Elements("AccessPoint").Select(c => (string)c.Element("SSID")).ToList();
                var accessPoint = status.Element("Scan")?.Elements().FirstOrDefault(c => ssids?.Contains((string)c.Element("SSID")) == true);
                if (on && accessPoint == null) return Refused(tResultFlag.NONSPECIFIC, "no configured access point in range");
                status.SetElementValue("IsOnline", on);
                status.SetElementValue("Status", on ? "connected" : "disconnected");
                status.Element("AccessPoints")?.Remove();
                if (on) status.Add(new XElement("AccessPoints", new XElement(accessPoint)));
            }
            return Done();
        }
    }
}
