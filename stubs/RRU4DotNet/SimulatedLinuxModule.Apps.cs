// Stands in for the reader device's Linux module (a program of the device, which cannot be had): the configurator's app
// management. Apps are named by their UUID (NUL-terminated); GetAllApps lists each installed app as UUID, name, version
// and an empty description, each NUL-terminated.
//
// An app package (the upload of InstallApp, or of InstallAppPrepare/TransmitData/Flash) is plain UTF-8 text, one
// "key=value" a line; the lines UUID=, Name= and Version= (a version number) are read, all others are ignored. A known UUID installs that
// app, any other an unknown app; an app of the same UUID is replaced. A package gives no licence.
using System;
using System.Linq;
using System.Text;

namespace RRU4DotNet
{
    public partial class SimulatedLinuxModule
    {
        /// <summary>The app the program knows by this UUID (an unknown app for any other), with the name and version given.</summary>
        public static SimulatedApp CreateApp(string uuid, string name, string version)
        {
            var known = new SimulatedApp[]
            {
                new SimulatedSJ5511(), new SimulatedProfinetIO(), new SimulatedTorvozoEthernet(), new SimulatedTagBlower(),
                new SimulatedMoBiLEAxess(), new SimulatedAccessManager(), new SimulatedCrossTalk()
            };
            var app = known.FirstOrDefault(c => string.Equals(c.Uuid, uuid, StringComparison.OrdinalIgnoreCase)) ?? new SimulatedUnknownApp(uuid, name, version);
            app.Name = name;
            app.Version = version;
            return app;
        }

        private SimulatedApp App(string uuid) => Apps.FirstOrDefault(c => string.Equals(c.Uuid, uuid, StringComparison.OrdinalIgnoreCase));

        /// <summary>Answers one byte about the installed app with this UUID.</summary>
        private (tResultFlag, byte[]) WithApp(string uuid, Func<SimulatedApp, bool> answer) =>
            App(uuid) is { } app ? Done(answer(app)) : Refused(tResultFlag.NONSPECIFIC, "no such app");

        /// <summary>Does something with the installed app with this UUID.</summary>
        private (tResultFlag, byte[]) ForApp(string uuid, Action<SimulatedApp> action)
        {
            if (App(uuid) is not { } app) return Refused(tResultFlag.NONSPECIFIC, "no such app");
            action(app);
            return Done();
        }

        private (tResultFlag, byte[]) Install(byte[] package)
        {
            var lines = Encoding.UTF8.GetString(package).Split('\n').Select(c => c.Trim().Split('=', 2)).Where(c => c.Length == 2).ToList();
            string Value(string key) => lines.FirstOrDefault(c => c[0].Trim() == key)?[1].Trim();
            string uuid = Value("UUID"), name = Value("Name"), version = Value("Version");
            if (string.IsNullOrEmpty(uuid) || string.IsNullOrEmpty(name) || !System.Version.TryParse(version, out _))
                return Refused(tResultFlag.FIRMWARE_REJECTED, "not an app package");
            Apps.RemoveAll(c => string.Equals(c.Uuid, uuid, StringComparison.OrdinalIgnoreCase));
            Apps.Add(CreateApp(uuid, name, version));
            return Done();
        }
    }
}
