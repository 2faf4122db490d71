/*
 * Checks several app view models against the simulated reader's apps. Each test installs one
 * simulated app on a fresh reader and stores data through the program's app tasks or a view-model
 * action. It then reads the outcome back through the view model's properties and the status
 * messages it publishes. StatusLines captures those messages, and Until waits for actions that
 * start without being awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Effects;
using ReaderFunctionsClass;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.ViewModels.Apps.MoBiLEAxess;
using ReaderStartV3.ViewModels.Apps.ProfinetIO;
using ReaderStartV3.ViewModels.Apps.SJ5511;
using ReaderStartV3.ViewModels.Apps.TagBlower;
using ReaderStartV3.ViewModels.Apps.TorvozoEthernet;
using ReaderStartV3LicenseManagement;
using RRU4DotNet;
using Xunit;
using static ReaderStartV3.Tests.ReaderFixture;

namespace ReaderStartV3.Tests
{
    /// <summary>The app view models against the simulated reader's apps. Their Set actions write XML with the WPF App's
    /// settings and cannot run here: the tests store through the program's app tasks and read back through the view model.</summary>
    [Collection("Reader")]
    public class AppsTests
    {
        private readonly ReaderFixture _fixture;

        public AppsTests(ReaderFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Replaces the reader with a fresh one whose Linux module runs only the given app.
        /// </summary>
        private void Install(SimulatedApp app)
        {
            var reader = _fixture.Fresh();
            reader.LinuxModule = new SimulatedLinuxModule();
            reader.LinuxModule.Apps.Add(app);
        }

        /// <summary>
        /// Collects every StatusDataClass published to the aggregator it is subscribed to, in
        /// publishing order.
        /// </summary>
        private class StatusLines : List<StatusDataClass>, IHandle<StatusDataClass>
        {
            public Task HandleAsync(StatusDataClass message, CancellationToken cancellationToken)
            {
                Add(message);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task SJ5511_ALicenceKeyTheAppRefusesShowsAnErrorAndStillNoLicence()
        {
            Install(new SimulatedSJ5511());
            var eventAggregator = new EventAggregator();
            var status = new StatusLines();
            // The marshaller c => c() runs the handler at once on the publishing thread, so
            // messages are already in the list when the awaited action returns.
            eventAggregator.Subscribe(status, c => c());
            var app = new AppSJ5511ViewModel(eventAggregator, null) { Name = "SJ5511", LicenseKey = "ABCD-1234" };

            // The simulated app refuses this key.
            await app.SetLicenseKey();

            Assert.Contains(status, c => c.MessageType == EnumMessageType.Error && c.Message.StartsWith("SJ5511: SetLicenseKey: "));
            Assert.Equal(GlowBehavior.GlowState.Warning, app.SetLicenseKeyGlowState);
            // After the refusal the key field is cleared and the licence type stays NoLicense.
            Assert.Equal(("", LicenseType.NoLicense), (app.LicenseKey, app.LicenseType));
        }

        [Fact]
        public async Task ProfinetIO_OpeningTheAppShowsTheDevicesHardwareKeyAndNoLicence_AndAKeyItRefusesGlowsWarning()
        {
            Install(new SimulatedProfinetIO());
            var app = new AppProfinetIOViewModel(new EventAggregator(), null) { IsAlive = true };
            await app.DoOnActivate();
            // Captured while the hardware file has no serial number: no key and a Warning glow.
            var withoutSerial = (app.HardwareKey, app.GetHardwareKeyGlowState);
            // Gives the reader a serial number. The second activation builds the hardware key from
            // it, so 20240042 appears as RRU4-2024-0042.
            _fixture.Reader.HardwareIni = "[global]\nReaderSerialNumber=20240042\n";

            await app.DoOnActivate();
            app.LicenseKey = "ABCD-1234";
            // A refused key leaves the licence field empty and glows Warning, as for SJ5511.
            await app.SetLicenseKey();

            Assert.Equal((null, GlowBehavior.GlowState.Warning), withoutSerial);
            Assert.Equal(("RRU4-2024-0042", "", LicenseType.NoLicense), (app.HardwareKey, app.LicenseKey, app.LicenseType));
            Assert.Equal(GlowBehavior.GlowState.Warning, app.SetLicenseKeyGlowState);
        }

        [Fact]
        public async Task Torvozo_TheConfigurationStoredOnTheAppIsReadBackWhenTheConfigurationTabOpens()
        {
            Install(new SimulatedTorvozoEthernet());
            // The configuration is stored straight through the app task, without the view model's
            // Set action.
            var set = await ReaderFunctions.TorvozoEthernetTask(ReaderFunctions.EnumTorvozoEthernet.SetConfig, Encoding.UTF8.GetBytes(
                "<TorvozoEthernetConfiguration><Mode TimeToRead=\"300\">2</Mode><FilterEntries><FilterEntry><BitPointer>32</BitPointer><MaskLength>16</MaskLength>" +
                "<MaskData>3034</MaskData><Priority>1</Priority><CheckForKeyTag>True</CheckForKeyTag><CompanyId>7</CompanyId></FilterEntry></FilterEntries></TorvozoEthernetConfiguration>"));
            var app = new AppTorvozoEthernetViewModel(new EventAggregator(), null) { IsAlive = true };

            // Selecting the second tab starts reading the configuration without awaiting it; Mode
            // is no longer null once the read is done.
            app.SelectedIndex = 1;
            await Until(() => app.Mode != null);

            Assert.Equal(tResultFlag.NOERROR, set.ResultFlag);
            // Mode 2 comes from the Mode element's text and TimeToRead 300 from its attribute.
            Assert.Equal((AppTorvozoEthernetViewModel.ModeClass.Mode2, (uint?)300u), (app.Mode, app.TimeToRead));
            var prioTag = Assert.Single(app.PrioTags);
            // Each FilterEntry element maps to one PrioTag property of the narrower type shown,
            // with True read as a bool.
            Assert.Equal((32u, (byte)16, "3034", (byte)1, true, (ushort)7), (prioTag.BitPointer, prioTag.MaskLength, prioTag.MaskData, prioTag.Priority, prioTag.CheckForKeyTag, prioTag.CompanyId));
        }

        [Fact]
        public async Task TagBlower_TheDatagramsStoredOnTheAppAreReadBack()
        {
            Install(new SimulatedTagBlower());
            await ReaderFunctions.TagBlowerTask(ReaderFunctions.EnumTagBlower.SetDatagrams, Encoding.UTF8.GetBytes(
                "<TagBlowerConfiguration><Datagrams><ComingText On=\"True\">EPC</ComingText><GoingText On=\"False\" /><StartText On=\"False\" />" +
                "<HeartbeatText On=\"False\" /><StopText On=\"False\" /></Datagrams></TagBlowerConfiguration>"));
            var eventAggregator = new EventAggregator();
            var app = new AppTagBlowerViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator)) { IsAlive = true };

            // GetDatagrams is not awaited. The wait needs both the OK glow and IsBusy false, so
            // the text fields are set before the check.
            app.GetDatagrams();
            await Until(() => app.GetDatagramsGlowState == GlowBehavior.GlowState.OK && !app.IsBusy);

            // Only ComingText is switched on and carries text; GoingText is off.
            Assert.Equal((true, "EPC", false), (app.ComingTextChecked, app.ComingText, app.GoingTextChecked));
        }

        [Fact]
        public async Task Listeners_WithNoIPAddressInTheSettings_StopWithAnErrorAndCanStartAgain()
        {
            var eventAggregator = new EventAggregator();
            var status = new StatusLines();
            eventAggregator.Subscribe(status, c => c());
            // An empty IPAddr makes each listener's connection setup fail.
            var settings = new ApplicationSettings(eventAggregator) { IPAddr = "" };
            var moBiLEAxess = new AppMoBiLEAxessViewModel(eventAggregator, settings, null) { Name = "MoBiLEAxess" };
            var wakeUp = new AppTagBlowerViewModel(eventAggregator, null, settings) { Name = "WakeUp" };

            moBiLEAxess.StartListener();
            wakeUp.StartListener();
            // Both listeners run in the background; CanStartListener becoming true again shows
            // they have stopped and can be restarted.
            await Until(() => moBiLEAxess.CanStartListener && wakeUp.CanStartListener);

            // MoBiLEAxess reports the failure under TcpClient, and the tag blower named WakeUp
            // reports it under Socket.
            Assert.Contains(status, c => c.MessageType == EnumMessageType.Error && c.Message.StartsWith("MoBiLEAxess: TcpClient: "));
            Assert.Contains(status, c => c.MessageType == EnumMessageType.Error && c.Message.StartsWith("WakeUp: Socket: "));
        }

        /// <summary>Without colours: reading a colour sets DeviceClass.ColorValue, which names its WPF brush.</summary>
        [Fact]
        public async Task MoBiLEAxess_TheDevicesStoredOnTheAppAreListedAfterTheDefaultDevice()
        {
            // The default device's time goes under the Default element, and each other device goes
            // under Devices with its ID.
            Install(new SimulatedMoBiLEAxess());
            var set = await ReaderFunctions.MoBiLEAxessTask(ReaderFunctions.EnumMoBiLEAxess.SetConfig, Encoding.UTF8.GetBytes(
                "<moBiLEappConfiguration><Default><Device><Time>800</Time></Device></Default>" +
                "<Devices><Device><ID>50686F6E65</ID><Time>500</Time></Device></Devices></moBiLEappConfiguration>"));
            var eventAggregator = new EventAggregator();
            var app = new AppMoBiLEAxessViewModel(eventAggregator, new ApplicationSettings(eventAggregator), null) { IsAlive = true };
            await app.GetConfig();

            Assert.Equal(tResultFlag.NOERROR, set.ResultFlag);
            // The default device comes first under a fixed label with time 800, followed by the
            // stored device with its own time of 500.
            Assert.Equal(new[] { ("~~~ DEFAULT ~~~", (ushort)800), ("Phone", (ushort)500) }, app.Devices.Select(c => (c.Id, c.Time)));
        }
    }
}
