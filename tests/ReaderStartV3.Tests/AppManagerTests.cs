/*
 * Tests the app manager tab's listing and its start and stop actions, then the licence key
 * checker's display result. The first test fills a Linux module with three apps and swaps
 * Caliburn's IoC.GetInstance so the tab builds the SJ5511 view model on this test's aggregator. It
 * marks the global reader as connected with a Linux module, activates the tab, and starts and then
 * stops the selected app. The finally block puts all three globals back, so later tests in the
 * "Reader" collection find them unchanged. The second test passes licence texts with different
 * expiry settings to LicenseKeyDisplayString.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Effects;
using ReaderStartV3.Globals;
using ReaderStartV3.OEM;
using ReaderStartV3.ViewModels;
using ReaderStartV3.ViewModels.Apps.CrossTalk;
using ReaderStartV3.ViewModels.Apps.SJ5511;
using ReaderStartV3.ViewModels.Apps.Unknown;
using ReaderStartV3LicenseManagement;
using RRU4DotNet;
using Xunit;
using static ReaderStartV3.Tests.ReaderFixture;

namespace ReaderStartV3.Tests
{
    [Collection("Reader")]
    public class AppManagerTests
    {
        /// <summary>
        /// These are the UUIDs the listing is expected to report; Other is one the tab is expected
        /// to map to AppUnknownViewModel.
        /// </summary>
        private const string SJ5511 = "BB329CD6-B256-4C32-AD43-7484F2FBAE3D";
        private const string CrossTalk = "E0D8AB77-1A0C-4605-AA46-22E538AE1451";
        private const string Other = "00000000-0000-0000-0000-000000000001";
        private readonly ReaderFixture _fixture;

        public AppManagerTests(ReaderFixture fixture) => _fixture = fixture;

        [Fact]
        public async Task AppManager_ListsTheConfiguratorsAppsAndStartStopChangesTheirAliveState()
        {
            var module = _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            module.Apps.Add(new SimulatedSJ5511 { Version = "1.2.3" });
            // With IsRunning false, Alpha is expected to be listed with IsAlive false, unlike the
            // other two apps.
            module.Apps.Add(new SimulatedUnknownApp(Other, "Alpha", "0.1") { IsRunning = false });
            module.Apps.Add(new SimulatedCrossTalk());
            var eventAggregator = new EventAggregator();
            // The original resolver is saved so the finally block can restore it; any other type
            // is made with Activator.CreateInstance, which needs a public parameterless
            // constructor.
            var getInstance = IoC.GetInstance;
            IoC.GetInstance = (type, key) => type == typeof(AppSJ5511ViewModel) ? new AppSJ5511ViewModel(eventAggregator, null) : Activator.CreateInstance(type);
            _fixture.GlobalReader.IsConnected = true;
            _fixture.GlobalReader.HasLinuxModule = true;
            try
            {
                var tab = new TabAppManagerViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), _fixture.GlobalReader, new OEMSettings(eventAggregator));
                // Activating the tab loads its app list; the wait ends once the selected app's
                // AutoStart has been read.
                await ((IActivate)tab).ActivateAsync();
                await Until(() => tab.App?.AutoStart != null);
                // The listing is captured before Start and Stop, so its alive states are those of
                // the initial module.
                var listed = tab.Apps.Select(c => (c.GetType(), c.UUID, c.Name, c.Version, c.IsAlive, c.ForceEnableView)).ToList();
                // StartApp acts on tab.App, which the assertions expect to be Alpha
                // (module.Apps[1]), the one app that starts out not running.
                tab.StartApp();
                await Until(() => tab.StartAppGlowState == GlowBehavior.GlowState.OK && !tab.IsBusy);
                var aliveAfterStart = (tab.App.IsAlive, module.Apps[1].IsRunning);
                tab.StopApp();
                await Until(() => tab.StopAppGlowState == GlowBehavior.GlowState.OK && !tab.IsBusy);

                // The expected listing is Alpha, CrossTalk, SJ5511, not the order in which the
                // apps were added, and only CrossTalk has ForceEnableView set.
                Assert.Equal(new[] { (typeof(AppUnknownViewModel), Other, "Alpha", "0.1", (bool?)false, false), (typeof(AppCrossTalkViewModel), CrossTalk, "CrossTalk", "1.0.0", true, true),
                    (typeof(AppSJ5511ViewModel), SJ5511, "SJ5511", "1.2.3", true, false) }, listed);
                Assert.Equal(((bool?)true, true), aliveAfterStart);
                Assert.Equal(((bool?)false, false), (tab.App.IsAlive, module.Apps[1].IsRunning));
            }
            finally
            {
                // Both flags were set to true before the tab was made; leaving them true would
                // change what other tests on the shared global reader see.
                _fixture.GlobalReader.HasLinuxModule = false;
                _fixture.GlobalReader.IsConnected = false;
                IoC.GetInstance = getInstance;
            }
        }

        [Fact]
        public void LicenceFile_IsShownOkOnlyWhileNotExpired()
        {
            // Builds a licence text with the kLicenseValidUntil mode and the UTC expiry in the
            // Infos section, plus a reader key section whose kLicenseKeyValidUntil is 0.
            static string Licence(string validUntil, string utc) =>
                $"[Config<Infos]\nkLicenseValidUntil={validUntil}\nkLicenseValidUntilUtc={utc}\n[Config>Infos]\n" +
                "[Config<License/Reader/Key]\nkLicenseKeyValidUntil=0\n[Config>License/Reader/Key]";

            // Mode 0 with no UTC date is Ok. With mode 2 the UTC date decides: a far-future date
            // is Ok and a past one is expired. A bare key string with no sections is expected to
            // count as expired or invalid.
            Assert.Equal(LicenseKeyChecker.LicenseKeyString.Ok, LicenseKeyChecker.LicenseKeyDisplayString(Licence("0", ""), "HW"));
            Assert.Equal(LicenseKeyChecker.LicenseKeyString.Ok, LicenseKeyChecker.LicenseKeyDisplayString(Licence("2", "2999-01-01 00:00:00"), "HW"));
            Assert.Equal(LicenseKeyChecker.LicenseKeyString.LicenseExpiredOrInvalid, LicenseKeyChecker.LicenseKeyDisplayString(Licence("2", "2001-01-01 00:00:00"), "HW"));
            Assert.Equal(LicenseKeyChecker.LicenseKeyString.LicenseExpiredOrInvalid, LicenseKeyChecker.LicenseKeyDisplayString("KEY-123", "HW"));
        }
    }
}
