using System;
using System.IO;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderFunctionsClass;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.ViewModels;
using RRU4DotNet;
using Xunit;
using static ReaderStartV3.Tests.ReaderFixture;

namespace ReaderStartV3.Tests
{
    [Collection("Reader")]
    public class UpdateAndFtpTests
    {
        private readonly ReaderFixture _fixture;

        public UpdateAndFtpTests(ReaderFixture fixture) => _fixture = fixture;

        /// <summary>The main window's constructor makes a TabViewModelComparer, which names every tab type (some hold WPF types):
        /// its CheckForUpdatesTask's check of the published versions against the index at the UpdateRootURL setting, into the update flyout's lists.</summary>
        [Fact]
        public async Task UpdateCheck_NewerFirmwareForTheReadersTypeIsListedPerReaderInTheUpdateFlyout()
        {
            static string Update(string name, string version, string type) =>
                $"<Update><Name>{name}</Name><Version>{version}</Version><File>{name}.bin</File><Size>2048</Size><SHA256>00</SHA256>" +
                $"<UpdateType>Firmware</UpdateType><IDs><Item>{type}</Item></IDs></Update>";
            var folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, UpdateCheckClass.IndexFile),
                "<Updates>" + Update("Newer", "3.10.0", "RRU4-X") + Update("Older", "3.08.0", "RRU4-X") + Update("OtherType", "3.10.0", "RRU4-Y") + "</Updates>");
            new ApplicationSettings(new EventAggregator()).UpdateRootURL = new Uri(folder + Path.DirectorySeparatorChar).AbsoluteUri;
            var flyout = New<FlyoutUpdateViewModel>((object)null);
            var updateCheck = new UpdateCheckClass();
            updateCheck.Add(new UpdateEventClass("RRU4-X", "Firmware", new VersionClass(3, 9, 0)));

            var newer = await updateCheck.CheckTask(flyout.PerReaderStart, flyout.PerReader);
            Directory.Delete(folder, true);

            Assert.True(newer);
            Assert.Equal("Newer", Assert.Single(flyout.PerReader).Name);
            Assert.Empty(flyout.PerReaderStart);
        }

        /// <summary>The main window cannot be made here (see above): its FTPServerTask's call.</summary>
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
