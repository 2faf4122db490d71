// Stands in for the TorvozoEthernet app on the reader device (a program of the device, which cannot be had).
using System;
using System.Linq;
using System.Xml.Linq;

namespace RRU4DotNet
{
    public class SimulatedTorvozoEthernet : SimulatedLicensedApp
    {
        private enum Command : ushort { GetVersion = 0x0000, GetConfig = 0x0001, SetConfig = 0x0002 }

        /// <summary>Version 1.99 or later: the program asks older apps neither for the licence nor for the configuration.</summary>
        public SimulatedTorvozoEthernet() : base("156EF677-B2BF-47A2-BB18-81455695A742", "TorvozoEthernet", "2.0.0", 0x0003) { }

        /// <summary>The app's configuration: mode with its time to read, and the priority filter entries.</summary>
        public XElement Configuration { get; set; } = new XElement("TorvozoEthernetConfiguration",
            new XElement("Mode", new XAttribute("TimeToRead", 0), 0), new XElement("FilterEntries"));

        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            switch ((Command)command)
            {
                case Command.GetVersion:
                    answer = VersionBytes;
                    return tResultFlag.NOERROR;
                case Command.GetConfig:
                    answer = SimulatedAppXml.Bytes(Configuration);
                    return tResultFlag.NOERROR;
                case Command.SetConfig:
                    var flag = SimulatedAppXml.Read(data, Configuration.Name, out var configuration, out answer);
                    if (flag == tResultFlag.NOERROR)
                        Configuration = configuration;
                    return flag;
                default:
                    return AnswerLicense(command, out answer);
            }
        }
    }
}
