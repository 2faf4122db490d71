/*
 * Sets up the simulated reader once for the whole "Reader" collection and tests the reader-call
 * layer against it. ReaderFixture owns the program's one GlobalReader; Fresh resets the reader and
 * reconnects it before each test, New builds windows through their non-public constructors, and
 * Until polls for the results of async void actions. ReaderLayerTests calls ReaderFunctions
 * directly: a setting round trip, asynchronous inventory, refused and unanswered commands, loading
 * the example state file, factory defaults by MAC, and the network search. Tests that change
 * global settings (the timeout, the state file variable, the search handler) set them back in
 * finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderFunctionsClass;
using Effects;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.OEM;
using ReaderStartV3.ViewModels;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using Xunit;

namespace ReaderStartV3.Tests
{
    /// <summary>The program's one GlobalReader, which creates the simulated reader (with no state file) and joins it to ReaderFunctions.</summary>
    public sealed class ReaderFixture
    {
        public ReaderFixture()
        {
            // The state file variable is cleared before GlobalReader creates the reader, so the
            // reader starts without loading any state file.
            Environment.SetEnvironmentVariable(CRRU4.StateFileVariable, null);
            GlobalReader = new GlobalReader(new EventAggregator());
        }

        internal GlobalReader GlobalReader { get; }

        public CRRU4 Reader => GlobalReader.Reader;

        /// <summary>A connected reader with an empty field and no stored values.</summary>
        public CRRU4 Fresh()
        {
            // Clears everything a test can add (tags in the field, stored values, parameter sets,
            // interferers, the Linux module, unanswered commands, license, hardware ini,
            // restriction data and search identity) because the reader is shared.
            Reader.Field.Clear();
            Reader.Values.Clear();
            Reader.ParameterSets.Apply(c => c.Clear());
            Reader.Interferers.Clear();
            Reader.LinuxModule = null;
            Reader.Unanswered.Clear();
            Reader.InstallLicense("");
            Reader.HardwareIni = "";
            Reader.RestrictionData = new byte[0];
            Reader.SearchIdentity = default;
            var error = 0;
            // A USB connection with default settings otherwise. The error code is not checked, and
            // the connected reader is returned for chaining.
            Reader.ConnectReaderEx(new tCommunicationConfigData { enCommunicationType = tCommunicationType.USB }, ref error);
            return Reader;
        }

        /// <summary>The windows' constructors are private (MEF creates them).</summary>
        public static T New<T>(params object[] args) =>
            (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args, null);

        /// <summary>The program's actions are async void: waits until what they set is there.</summary>
        public static async Task Until(Func<bool> done)
        {
            // Polls at most 400 times at 25 ms, about 10 seconds, and stops early once done is
            // true.
            for (var i = 0; i < 400 && !done(); i++)
                await Task.Delay(25);
            // done is evaluated once more, so a condition that never came true fails the test here
            // instead of letting it go on.
            Assert.True(done());
        }
    }

    /// <summary>
    /// xUnit creates one ReaderFixture for every class marked [Collection("Reader")] and runs those
    /// classes one after another.
    /// </summary>
    [CollectionDefinition("Reader")]
    public sealed class ReaderCollection : ICollectionFixture<ReaderFixture> { }

    [Collection("Reader")]
    public class ReaderLayerTests
    {
        private static readonly ushort[] EPC1 = { 0x3034, 0x0001 };
        private static readonly ushort[] EPC2 = { 0x3034, 0x0002 };
        private readonly ReaderFixture _fixture;

        public ReaderLayerTests(ReaderFixture fixture) => _fixture = fixture;

        [Fact]
        public async Task SettingRoundTrip_GetPortPowerAnswersWhatSetPortPowerStored()
        {
            _fixture.Fresh();

            // Port 2 is set to 27, and the following read of port 2 must return both numbers.
            var set = await ReaderFunctions.SetPortPowerTask(2, 27);
            var get = await ReaderFunctions.GetPortPowerTask(2);

            Assert.Equal(tReaderErrorCode.NOERROR, set.ReaderErrorCode);
            Assert.False(set.Timeout);
            Assert.Equal(tResultFlag.NOERROR, set.ResultData.ResultFlag);
            Assert.Equal((2, 27), (get.ResultData.Port, get.ResultData.PortPower));
        }

        [Fact]
        public async Task ASyncInventory_DeliversTagsThroughTheASyncListUntilStopped()
        {
            _fixture.Fresh().Field.Add(new SimulatedTag(EPC1));
            // Drains entries left in the shared static list by earlier tests, so the take below
            // sees only this inventory.
            while (RRU4DotNetEventHandler.ListASyncGetEPCs.TryTake(out _)) { }

            var start = await ReaderFunctions.ASyncGetEPCsTask();
            // TryTake waits up to 2000 ms for the first report of the tag in the field.
            Assert.True(RRU4DotNetEventHandler.ListASyncGetEPCs.TryTake(out var tags, 2000));
            var stop = await ReaderFunctions.ASyncStopCommandTask();
            // The event is signalled when the reader reports the stop. Its data must then carry
            // STOP.
            Assert.True(await RRU4DotNetEventHandler.EventASyncGetEPCsSync.WaitAsync(2000));

            Assert.Equal(tStartStopHeartbeatFlag.START, start.ResultData.StartStopHeartbeatFlag);
            Assert.Equal(tComingGoingFlag.EPC_COMING, tags.ComingGoingFlag);
            // GetEPC returns the words in reverse order, so they are reversed before being
            // compared with EPC1.
            Assert.Equal(EPC1, tags.EPCList.Single().pEPC.GetEPC().Reverse());
            Assert.Equal(tResultFlag.NOERROR, stop.ResultData.ResultFlag);
            Assert.Equal(tStartStopHeartbeatFlag.STOP, RRU4DotNetEventHandler.DataASyncGetEPCsSync.StartStopHeartbeatFlag);
        }

        [Fact]
        public async Task NotConnected_CommandIsRefusedWithItsErrorCode()
        {
            // Fresh reconnects, so disconnecting afterwards leaves the reader without a valid
            // handle.
            _fixture.Fresh().DisconnectReader();

            var result = await ReaderFunctions.GetModeTask();

            Assert.Equal(tReaderErrorCode.NOVALIDHANDLE, result.ReaderErrorCode);
            // A refused command comes back at once with its error code, not as a timeout.
            Assert.False(result.Timeout);
        }

        [Fact]
        public async Task UnansweredCommand_TimesOut()
        {
            // Unanswered holds reader method names whose commands get no answer, here
            // GetTemperature.
            _fixture.Fresh().Unanswered.Add(nameof(CRRU4.GetTemperature));
            // The timeout is global to ReaderFunctions: 200 ms keeps the test short, and the
            // finally block restores 5000 for later tests.
            ReaderFunctions.SetTimeout(200);
            try
            {
                var result = await ReaderFunctions.GetTemperatureTask();

                // An unanswered command reports no reader error; only the Timeout flag shows it.
                Assert.Equal(tReaderErrorCode.NOERROR, result.ReaderErrorCode);
                Assert.True(result.Timeout);
            }
            finally
            {
                ReaderFunctions.SetTimeout(5000);
            }
        }

        /// <summary>The README's start: the example state file, read when the connection tab connects (a malformed copy first, which
        /// leaves nothing behind); then DoAfterConnectTask's first calls (it names a WPF flyout and cannot run here).</summary>
        [Fact]
        public async Task ExampleStateFile_TheConnectedReaderHasItsTypeFirmwareAndTags()
        {
            // Disconnecting first lets the connection tab make a fresh connection that reads the
            // state file.
            _fixture.Fresh().DisconnectReader();
            var eventAggregator = new EventAggregator();
            var tab = new TabConnectionViewModel(eventAggregator, null, _fixture.GlobalReader, new ApplicationSettings(eventAggregator), new OEMSettings(eventAggregator));
            // The example state file is found by climbing five directories up from the test output
            // directory.
            var example = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/RRU4DotNet/SimulatedReader.txt");
            var malformed = Path.Combine(Path.GetDirectoryName(example), "Malformed.txt");
            // The copy differs only in a word where a number is expected, so that one entry cannot
            // be parsed.
            File.WriteAllText(malformed, File.ReadAllText(example).Replace("70 6 encrypted", "seventy 6 encrypted"));
            var error = 0;
            try
            {
                Environment.SetEnvironmentVariable(CRRU4.StateFileVariable, malformed);
                // The malformed file makes the connect fail with WRONGPARAMETERS, and the field
                // stays empty, so no part of the file is loaded.
                Assert.Equal(tReaderErrorCode.WRONGPARAMETERS, _fixture.Reader.ConnectReaderEx(default, ref error));
                Assert.Empty(_fixture.Reader.Field);
                Environment.SetEnvironmentVariable(CRRU4.StateFileVariable, example);
                tab.IPAddrAsString = "127.0.0.1:10001";
                tab.ConnectETH();
                await ReaderFixture.Until(() => tab.ConnectETHGlowState == GlowBehavior.GlowState.OK);
            }
            finally
            {
                // The variable is cleared and the copy deleted even on failure, so that later
                // Fresh calls connect without a state file.
                Environment.SetEnvironmentVariable(CRRU4.StateFileVariable, null);
                File.Delete(malformed);
            }
            var type = await ReaderFunctions.GetDeviceTypeNumberTask();
            var firmware = await ReaderFunctions.GetSwVersionTask();
            var tags = await ReaderFunctions.SyncGetEPCsTask();

            Assert.Equal("RRU 4500 ETSI", ReaderTypeClass.ReaderTypes.Single(c => c.TypeNumber == type.ResultData.TypeNumber).Description);
            Assert.False(new VersionClass(firmware.ResultData.HVer, firmware.ResultData.LVer, firmware.ResultData.SubVer, firmware.ResultData.BuildNumber).LessV30000);
            // The example state file puts four tags in the field.
            Assert.Equal(4, tags.ResultData.EPCList.Length);
        }

        [Fact]
        public async Task FactoryDefaultsByMAC_TheReaderAnswersSetsItsDefaultsRebootsAndIsFoundAgain()
        {
            var mac = new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 };
            // The simulated reader answers a search with this MAC as its identity.
            _fixture.Fresh().SearchIdentity = new tFoundReaderIP { rgubMACAddress = mac };
            // A non-default port power makes the reset visible: after the factory defaults, port 1
            // reads 0.
            await ReaderFunctions.SetPortPowerTask(1, 80);
            // The window's constructor is non-public and takes one argument, given here as null.
            var window = (WindowSetReaderToFactoryDefaultsViewModel)Activator.CreateInstance(typeof(WindowSetReaderToFactoryDefaultsViewModel), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null }, null);
            await ((IActivate)window).ActivateAsync();
            window.SetMACAddress(mac);

            // Start's Yes (its question box holds WPF types) runs Do
            await (Task)typeof(WindowSetReaderToFactoryDefaultsViewModel).GetMethod("Do", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, null);

            // The Start button shows Hint after Do completes.
            Assert.Equal(GlowBehavior.GlowState.Hint, window.StartGlowState);
            Assert.Equal(0, (await ReaderFunctions.GetPortPowerTask(1)).ResultData.PortPower);
        }

        [Fact]
        public async Task Search_TheReaderBringsItsLinuxModulesNameInterfaceAndAddressesToThePick()
        {
            _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            // the host name as the Connection tab's Linux module settings set it (LinuxConfigurationClass's SetConfig)
            await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetConfig, Encoding.UTF8.GetBytes("<RRU4Configuration><Hostname>gate-7</Hostname></RRU4Configuration>"));
            var found = new TaskCompletionSource<SearchForReaderClass>();
            // as FlyoutSearchForReaderViewModel.ResultHandlerFoundReaderIP: each found reader becomes a SearchForReaderClass, whose fields picking it hands on
            CRRU4.SetResultHandlerFoundReaderIP(c => found.TrySetResult(new SearchForReaderClass(c, null, null, null)));
            try
            {
                CRRU4.StartSearchReaderIP();
                // WaitAsync throws a TimeoutException if no reader is reported within 5 seconds.
                var reader = await found.Task.WaitAsync(TimeSpan.FromSeconds(5));

                Assert.Equal(("gate-7", "eth0", "00:11:22:33:44:55"), (reader.Hostname, reader.Interface, reader.MACAddressAsString));
                // No second IPv6 address is set, so its string is null.
                Assert.Equal(("192.168.1.108", "fe80::1", null), (reader.IPAddrAsString, reader.IPv6Addr1AsString, reader.IPv6Addr2AsString));
                Assert.NotEqual(tConnectable.CantReach, reader.Connectable);
            }
            finally
            {
                // The search is stopped and the static handler cleared so that later searches
                // cannot complete this test's task.
                CRRU4.StopSearchReaderIP();
                CRRU4.SetResultHandlerFoundReaderIP(null);
            }
        }
    }
}
