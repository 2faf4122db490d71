// Stands in for the reader device's Linux module (a program of the device, which cannot be had): its configurator,
// IPC client 1, answering from the module's own state, and the apps installed on it.
using System.Collections.Generic;

namespace RRU4DotNet
{
    public partial class SimulatedLinuxModule
    {
        /// <summary>The installed apps.</summary>
        public List<SimulatedApp> Apps { get; } = new List<SimulatedApp>();
        /// <summary>Whether the module's FTP server runs.</summary>
        public bool FtpServerRunning { get; set; }

        /// <summary>Answers a request to the configurator (its command word, then its data).</summary>
        public tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            answer = System.Array.Empty<byte>();
            return tResultFlag.NONSPECIFIC;
        }
    }
}
