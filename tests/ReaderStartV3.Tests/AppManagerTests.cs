using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderFunctionsClass;
using ReaderStartV3.Globals;
using ReaderStartV3.OEM;
using ReaderStartV3.ViewModels;
using ReaderStartV3.ViewModels.Apps.SJ5511;
using ReaderStartV3.ViewModels.Apps.TorvozoEthernet;
using ReaderStartV3.ViewModels.Apps.Unknown;
using ReaderStartV3LicenseManagement;
using Xunit;

namespace ReaderStartV3.Tests
{
    [Collection("Reader")]
    public class AppManagerTests
    {
        private const string SJ5511 = "BB329CD6-B256-4C32-AD43-7484F2FBAE3D";
        private const string Other = "00000000-0000-0000-0000-000000000001";
        private readonly ReaderFixture _fixture;

        public AppManagerTests(ReaderFixture fixture) => _fixture = fixture;

        /// <summary>An app record of the configurator's app list: UUID, name and version NUL-terminated, then one byte.</summary>
        private static byte[] App(string uuid, string name, string version) => Encoding.UTF8.GetBytes($"{uuid}\0{name}\0{version}\0").Concat(new byte[] { 0 }).ToArray();

        private static string Uuid(byte[] data) => Encoding.UTF8.GetString(data).TrimEnd('\0');

        [Fact]
        public async Task AppManager_ListsTheReadersAppsAsTheirViewModelsSortedByNameWithTheirAliveState()
        {
            var reader = _fixture.Fresh();
            reader.Apps[(ushort)ReaderFunctions.EnumIPCClients.RRU4Configurator] = (command, data) =>
                command == (ushort)ReaderFunctions.EnumRRU4Configurator.GetAllApps ? App(SJ5511, "SJ5511", "1.2.3").Concat(App(Other, "Alpha", "0.1")).ToArray()
                : command == (ushort)ReaderFunctions.EnumRRU4Configurator.IsAppAlive ? new[] { (byte)(Uuid(data) == SJ5511 ? 1 : 0) }
                : new byte[] { 0 };
            var eventAggregator = new EventAggregator();
            var getInstance = IoC.GetInstance;
            IoC.GetInstance = (type, key) => type == typeof(AppSJ5511ViewModel) ? new AppSJ5511ViewModel(eventAggregator, null) : new AppUnknownViewModel();
            _fixture.GlobalReader.IsConnected = true;
            _fixture.GlobalReader.HasLinuxModule = true;
            var tab = new TabAppManagerViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), _fixture.GlobalReader, new OEMSettings(eventAggregator));

            await ((IActivate)tab).ActivateAsync();
            for (var i = 0; i < 100 && tab.App?.AutoStart == null; i++)
                await Task.Delay(20);

            Assert.Equal(new[] { typeof(AppUnknownViewModel), typeof(AppSJ5511ViewModel) }, tab.Apps.Select(c => c.GetType()));
            Assert.Equal(new[] { ("Alpha", "0.1", (bool?)false), ("SJ5511", "1.2.3", true) }, tab.Apps.Select(c => (c.Name, c.Version, c.IsAlive)));
            Assert.Same(tab.Apps[0], tab.App);
            _fixture.GlobalReader.HasLinuxModule = false;
            _fixture.GlobalReader.IsConnected = false;
            IoC.GetInstance = getInstance;
        }

        [Fact]
        public async Task SJ5511_ShowsTheLicenceTheAppReports()
        {
            _fixture.Fresh().Apps[(ushort)ReaderFunctions.EnumIPCClients.SJ5511] = (command, data) =>
                command == (ushort)ReaderFunctions.EnumSJ5511.GetLicenseKey
                    ? Encoding.ASCII.GetBytes("KEY-123\0").Concat(new byte[] { 2 }).Concat(BitConverter.GetBytes(100u)).Concat(BitConverter.GetBytes(7u)).Concat(new byte[] { 4 }).ToArray()
                    : null;
            var app = new AppSJ5511ViewModel(new EventAggregator(), null);

            await app.GetLicenseKey();

            Assert.Equal(("KEY-123", LicenseKeyType.LicenseKey, 100u, 7u, LicenseType.ReaderStart), (app.LicenseKey, app.LicenseKeyType, app.LicenseData, app.LicenseDataDemo, app.LicenseType));
        }

        [Fact]
        public async Task SJ5511_TooShortALicenceAnswerShowsNoLicence()
        {
            _fixture.Fresh().Apps[(ushort)ReaderFunctions.EnumIPCClients.SJ5511] = (command, data) => Encoding.ASCII.GetBytes("KEY\0");
            var app = new AppSJ5511ViewModel(new EventAggregator(), null) { LicenseKey = "old", LicenseData = 5 };

            await app.GetLicenseKey();

            Assert.Equal((null, LicenseKeyType.Unknown, 0u, LicenseType.WirelessUnknown), (app.LicenseKey, app.LicenseKeyType, app.LicenseData, app.LicenseType));
        }

        [Fact]
        public async Task Torvozo_OpeningTheConfigurationReadsModeTimeAndPriorityTags()
        {
            _fixture.Fresh().Apps[(ushort)ReaderFunctions.EnumIPCClients.TorvozoEthernet] = (command, data) =>
                command == (ushort)ReaderFunctions.EnumTorvozoEthernet.GetVersion ? BitConverter.GetBytes((ushort)2).Concat(new byte[8]).ToArray()
                : Encoding.UTF8.GetBytes("<TorvozoEthernetConfiguration><Mode TimeToRead=\"300\">2</Mode><FilterEntries><FilterEntry><BitPointer>32</BitPointer>" +
                    "<MaskLength>16</MaskLength><MaskData>3034</MaskData><Priority>1</Priority><CheckForKeyTag>true</CheckForKeyTag><CompanyId>7</CompanyId></FilterEntry></FilterEntries></TorvozoEthernetConfiguration>");
            var app = new AppTorvozoEthernetViewModel(new EventAggregator(), null) { IsAlive = true };

            app.SelectedIndex = 1;
            for (var i = 0; i < 100 && app.Mode == null; i++)
                await Task.Delay(20);

            Assert.Equal((AppTorvozoEthernetViewModel.ModeClass.Mode2, (uint?)300u), (app.Mode, app.TimeToRead));
            var prioTag = Assert.Single(app.PrioTags);
            Assert.Equal((32u, (byte)16, "3034", (byte)1, true, (ushort)7), (prioTag.BitPointer, prioTag.MaskLength, prioTag.MaskData, prioTag.Priority, prioTag.CheckForKeyTag, prioTag.CompanyId));
        }

        [Fact]
        public async Task Torvozo_AnAppOlderThan1_99IsNotAskedForItsConfiguration()
        {
            var requests = 0;
            _fixture.Fresh().Apps[(ushort)ReaderFunctions.EnumIPCClients.TorvozoEthernet] = (command, data) =>
            {
                requests++;
                return command == (ushort)ReaderFunctions.EnumTorvozoEthernet.GetVersion ? BitConverter.GetBytes((ushort)1).Concat(new byte[8]).ToArray() : new byte[0];
            };
            var app = new AppTorvozoEthernetViewModel(new EventAggregator(), null) { IsAlive = true };

            app.SelectedIndex = 1;
            for (var i = 0; i < 100 && (requests == 0 || app.IsBusy); i++)
                await Task.Delay(20);

            Assert.Equal(1, requests);
            Assert.Null(app.Mode);
        }

        [Fact]
        public void LicenceFile_GetMedDataReadsAKeyOfItsSectionOnly()
        {
            const string licence = "[Config<Infos]\r\nkLicenseValidUntil=0\r\n[Config>Infos]\r\n[Config<Other]\r\nkLicenseType=ReaderStart\r\n[Config>Other]";

            Assert.Equal("0", licence.GetMedData("[Config<Infos]", "[Config>Infos]", "kLicenseValidUntil"));
            Assert.Null(licence.GetMedData("[Config<Infos]", "[Config>Infos]", "kLicenseType"));
        }

        [Fact]
        public void LicenceFile_IsShownOkOnlyWhileNotExpired()
        {
            static string Licence(string validUntil, string utc) =>
                $"[Config<Infos]\nkLicenseValidUntil={validUntil}\nkLicenseValidUntilUtc={utc}\n[Config>Infos]\n" +
                "[Config<License/Reader/Key]\nkLicenseKeyValidUntil=0\n[Config>License/Reader/Key]";

            Assert.Equal(LicenseKeyChecker.LicenseKeyString.Ok, LicenseKeyChecker.LicenseKeyDisplayString(Licence("0", ""), "HW"));
            Assert.Equal(LicenseKeyChecker.LicenseKeyString.Ok, LicenseKeyChecker.LicenseKeyDisplayString(Licence("2", "2999-01-01 00:00:00"), "HW"));
            Assert.Equal(LicenseKeyChecker.LicenseKeyString.LicenseExpiredOrInvalid, LicenseKeyChecker.LicenseKeyDisplayString(Licence("2", "2001-01-01 00:00:00"), "HW"));
            Assert.Equal(LicenseKeyChecker.LicenseKeyString.LicenseExpiredOrInvalid, LicenseKeyChecker.LicenseKeyDisplayString("KEY-123", "HW"));
        }
    }
}
