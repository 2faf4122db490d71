// Stands in for the reader device's Linux module and the apps on it (programs of the device, which cannot be had): the
// base of an app installed on the simulated reader. Each app answers the IPC requests of its client id from its own state.
using System;
using System.Linq;

namespace RRU4DotNet
{
    public abstract class SimulatedApp
    {
        protected SimulatedApp(string uuid, string name, string version, ushort clientId)
        {
            Uuid = uuid;
            Name = name;
            Version = version;
            ClientId = clientId;
        }

        public string Uuid { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        /// <summary>The IPC client id the app answers on; 0: it takes no requests.</summary>
        public ushort ClientId { get; }
        public bool IsRunning { get; set; } = true;
        public bool AutoStart { get; set; }
        /// <summary>The device's hardware key, which the app reports (the reader hands it over with each request).</summary>
        public string HardwareKey { get; set; } = "";

        /// <summary>The app's version as its GetVersion answers it: high, low and sub version (16 bits each) and build (32 bits).</summary>
        protected byte[] VersionBytes
        {
            get
            {
                var version = System.Version.Parse(Version);
                return new[] { version.Major, version.Minor, Math.Max(version.Build, 0) }.SelectMany(c => BitConverter.GetBytes((ushort)c))
                    .Concat(BitConverter.GetBytes((uint)Math.Max(version.Revision, 0))).ToArray();
            }
        }

        /// <summary>Answers a request (its command word, then its data) with the app's own result flag and answer data.</summary>
        public abstract tResultFlag Answer(ushort command, byte[] data, out byte[] answer);
    }
}
