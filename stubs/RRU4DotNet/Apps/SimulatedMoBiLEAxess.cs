// Stands in for the MoBiLEAxess app on the reader device (a program of the device, which cannot be had).
using System;
using System.Xml.Linq;

namespace RRU4DotNet
{
    public class SimulatedMoBiLEAxess : SimulatedApp
    {
        private enum Command : ushort { GetConfig = 0x0001, SetConfig = 0x0002 }

        public SimulatedMoBiLEAxess() : base("A58E5500-B1E0-4E1C-A0D7-D64A298AE992", "MoBiLEAxess", "1.0.0", 0x0009) { }

        /// <summary>The app's devices: the default device's colour and time, then each device (ID as hex of its UTF-8 text, colour, time).</summary>
        public XElement Configuration { get; set; } = new XElement("moBiLEappConfiguration",
            new XElement("Default", new XElement("Device", new XElement("Color", "0000FF"), new XElement("Time", 500))), new XElement("Devices"));

        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            switch ((Command)command)
            {
                case Command.GetConfig:
                    answer = SimulatedAppXml.Bytes(Configuration);
                    return tResultFlag.NOERROR;
                case Command.SetConfig:
                    var flag = SimulatedAppXml.Read(data, Configuration.Name, out var configuration, out answer);
                    if (flag == tResultFlag.NOERROR)
                        Configuration = configuration;
                    return flag;
                default:
                    answer = Array.Empty<byte>();
                    return tResultFlag.NONSPECIFIC;
            }
        }
    }
}
