using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ReaderFunctionsClass;
using ReaderStartV3.Classes;
using RRU4DotNet;
using Xunit;

namespace ReaderStartV3.Tests
{
    [Collection("Reader")]
    public class UpdateAndFtpTests
    {
        private readonly ReaderFixture _fixture;

        public UpdateAndFtpTests(ReaderFixture fixture) => _fixture = fixture;

        [Fact]
        public async Task UpdateCheck_NewerFirmwareForTheReadersTypeLandsInPerReader()
        {
            static string Update(string name, string version, string type) =>
                $"<Update><Name>{name}</Name><Version>{version}</Version><File>{name}.bin</File><Size>2048</Size><SHA256>00</SHA256>" +
                $"<UpdateType>Firmware</UpdateType><IDs><Item>{type}</Item></IDs></Update>";
            var folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, UpdateCheckClass.IndexFile),
                "<Updates>" + Update("Newer", "3.10.0", "RRU4-X") + Update("Older", "3.08.0", "RRU4-X") + Update("OtherType", "3.10.0", "RRU4-Y") + "</Updates>");
            UpdateClass.RootURL = new Uri(folder + Path.DirectorySeparatorChar).AbsoluteUri;
            var updateCheck = new UpdateCheckClass();
            updateCheck.Add(new UpdateEventClass("RRU4-X", "Firmware", new VersionClass(3, 9, 0)));
            var perReaderStart = new List<UpdateClass>();
            var perReader = new List<UpdateClass>();

            var newer = await updateCheck.CheckTask(perReaderStart, perReader);
            Directory.Delete(folder, true);

            Assert.True(newer);

            Assert.Equal("Newer", Assert.Single(perReader).Name);
            Assert.Empty(perReaderStart);
        }

        [Fact]
        public async Task FTP_StartAndStopReachTheLinuxModule()
        {
            var reader = _fixture.Fresh();
            reader.LinuxModule = new SimulatedLinuxModule();

            await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.StartFTPServer);
            Assert.True(reader.LinuxModule.FtpServerRunning);

            await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.StopFTPServer);
            Assert.False(reader.LinuxModule.FtpServerRunning);
        }
    }
}
