// Stands in for the TagBlower app on the reader device (a program of the device, which cannot be had).
using System.Xml.Linq;

namespace RRU4DotNet
{
    public class SimulatedTagBlower : SimulatedLicensedApp
    {
        private enum Command : ushort { GetPort = 0x0001, SetPort = 0x0002, GetMagicWords = 0x0003, GetDatagrams = 0x0004, SetDatagrams = 0x0005 }
        private const string Root = "TagBlowerConfiguration";

        public SimulatedTagBlower() : base("786E42EE-3A8F-4FFE-BA2E-81866302BDC2", "TagBlower", "1.0.0", 0x0005) { }

        /// <summary>The TCP port the app sends its datagrams on.</summary>
        public ushort Port { get; set; } = 14007;
        /// <summary>The datagram texts (coming, going, start, heartbeat, stop), each with whether it is sent.</summary>
        public XElement Datagrams { get; set; } = new XElement("Datagrams");
        /// <summary>The magic words a datagram text may hold, by group.</summary>
        public XElement MagicWords { get; set; } = new XElement("Groups",
            new XElement("Group", new XAttribute("Name", "Tag"), Word("EPC"), Word("Antenna"), Word("RSSI")),
            new XElement("Group", new XAttribute("Name", "Time"), Word("Date"), Word("Time")));

        /// <summary>A magic word without a value (value type 0).</summary>
        private static XElement Word(string word) => new XElement("MagicWord", new XAttribute("Optional", false), new XElement("Word", word), new XElement("Values", new XAttribute("Type", 0)));

        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            XElement configuration;
            tResultFlag flag;
            switch ((Command)command)
            {
                case Command.GetPort:
                    answer = SimulatedAppXml.Bytes(new XElement(Root, new XElement("Port", Port)));
                    return tResultFlag.NOERROR;
                case Command.SetPort:
                    flag = SimulatedAppXml.Read(data, Root, out configuration, out answer);
                    if (flag != tResultFlag.NOERROR)
                        return flag;
                    if (!ushort.TryParse(configuration.Element("Port")?.Value, out var port))
                        return tResultFlag.OUTOFRANGE;
                    Port = port;
                    return flag;
                case Command.GetMagicWords:
                    answer = SimulatedAppXml.Bytes(new XElement(Root, MagicWords));
                    return tResultFlag.NOERROR;
                case Command.GetDatagrams:
                    answer = SimulatedAppXml.Bytes(new XElement(Root, Datagrams));
                    return tResultFlag.NOERROR;
                case Command.SetDatagrams:
                    flag = SimulatedAppXml.Read(data, Root, out configuration, out answer);
                    if (flag != tResultFlag.NOERROR)
                        return flag;
                    if (configuration.Element("Datagrams") is not { } datagrams)
                        return tResultFlag.NONSPECIFIC;
                    Datagrams = datagrams;
                    return flag;
                default:
                    return AnswerLicense(command, out answer);
            }
        }
    }
}
