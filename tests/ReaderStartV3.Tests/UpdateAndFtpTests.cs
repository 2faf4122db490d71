/*
 * Tests the main window view model's update check and its FTP start and stop commands without
 * running the window's constructor. MainWindow creates the window uninitialized and uses
 * reflection to set only the event aggregator, the update checker and the OEM settings. The update
 * test serves an index file from a temporary folder through a file URI and swaps IoC.GetInstance
 * so that the window reaches the test's flyout. Both changes are undone in finally.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.OEM;
using ReaderStartV3.ViewModels;
using RRU4DotNet;
using Xunit;
using static ReaderStartV3.Tests.ReaderFixture;

namespace ReaderStartV3.Tests
{
    /// <summary>
    /// Joins the Reader collection, so these tests share the fixture's simulated reader and don't
    /// run in parallel with the other Reader tests.
    /// </summary>
    [Collection("Reader")]
    public class UpdateAndFtpTests
    {
        private readonly ReaderFixture _fixture;

        public UpdateAndFtpTests(ReaderFixture fixture) => _fixture = fixture;

        /// <summary>The main window's constructor makes a TabViewModelComparer, which names every tab type (some hold WPF types): the
        /// window without its constructor, given what its constructor and field initializer give the FTP and update jobs.</summary>
        private static WindowMainViewModel MainWindow()
        {
            // GetUninitializedObject skips every constructor and field initializer, so all fields
            // stay null until they are set below.
            var window = (WindowMainViewModel)RuntimeHelpers.GetUninitializedObject(typeof(WindowMainViewModel));
            typeof(WindowMainViewModel).GetField("_eventAggregator", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, new EventAggregator());
            typeof(WindowMainViewModel).GetField("_updateCheck", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, new UpdateCheckClass());
            // OEMSettings is an auto-property, so its value goes in through its backing field
            // name; renaming any of these members makes GetField return null and SetValue throw.
            typeof(WindowMainViewModel).GetField("<OEMSettings>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, new OEMSettings(new EventAggregator()));
            return window;
        }

        [Fact]
        public async Task UpdateCheck_NewerFirmwareForTheReadersTypeIsListedPerReaderInTheUpdateFlyout()
        {
            static string Update(string name, string version, string type) =>
                $"<Update><Name>{name}</Name><Version>{version}</Version><File>{name}.bin</File><Size>2048</Size><SHA256>00</SHA256>" +
                $"<UpdateType>Firmware</UpdateType><IDs><Item>{type}</Item></IDs></Update>";
            var folder = Directory.CreateTempSubdirectory().FullName;
            // There are three entries: Newer at 3.10.0 and Older at 3.08.0 for type RRU4-X, and
            // OtherType at 3.10.0 for RRU4-Y. Against a reader at 3.9.0, only Newer is both newer
            // and of the matching type.
            File.WriteAllText(Path.Combine(folder, UpdateCheckClass.IndexFile),
                "<Updates>" + Update("Newer", "3.10.0", "RRU4-X") + Update("Older", "3.08.0", "RRU4-X") + Update("OtherType", "3.10.0", "RRU4-Y") + "</Updates>");
            new ApplicationSettings(new EventAggregator()).UpdateRootURL = new Uri(folder + Path.DirectorySeparatorChar).AbsoluteUri;
            var flyout = New<FlyoutUpdateViewModel>((object)null);
            var window = MainWindow();
            var getInstance = IoC.GetInstance;
            // While the test runs, every IoC lookup, whatever the type or key, returns this
            // flyout.
            IoC.GetInstance = (type, key) => flyout;
            try
            {
                // the connection tab publishes the reader's firmware version; Check for updates
                await window.HandleAsync(new UpdateEventClass("RRU4-X", "Firmware", new VersionClass(3, 9, 0)), default);
                // Cleared after the version event so that only the entries CheckForUpdates adds
                // are counted.
                flyout.PerReader.Clear();
                await window.CheckForUpdates();
            }
            finally
            {
                IoC.GetInstance = getInstance;
                Directory.Delete(folder, true);
            }

            Assert.Equal("Newer", Assert.Single(flyout.PerReader).Name);
            Assert.Empty(flyout.PerReaderStart);
        }

        [Fact]
        public async Task FTP_StartAndStopReachTheLinuxModule()
        {
            var reader = _fixture.Fresh();
            // The fresh reader gets a new simulated Linux module, whose FtpServerRunning flag
            // shows whether the window's start and stop calls reached it.
            reader.LinuxModule = new SimulatedLinuxModule();
            var window = MainWindow();

            await window.StartFTPServer();
            Assert.True(reader.LinuxModule.FtpServerRunning);

            await window.StopFTPServer();
            Assert.False(reader.LinuxModule.FtpServerRunning);
        }
    }
}
