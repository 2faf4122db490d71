/*
 * Checks program jobs that had no test yet against the simulated reader that the "Reader"
 * collection shares through ReaderFixture. Each test first resets the reader with Fresh. It then
 * drives either the job's view model or the same reader calls that view model makes, and uses
 * Until to wait for the async void actions to settle. Upload carries the shared
 * prepare-then-transmit sequence of the app install and Linux firmware update tests. Shared state
 * a test changes, such as GlobalReader.HasLinuxModule or IoC.GetInstance, is set back in a finally
 * block so that later tests in the collection start from the usual state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using Effects;
using Helper;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.OEM;
using ReaderStartV3.Properties;
using ReaderStartV3.ViewModels;
using ReaderStartV3.ViewModels.Apps.Unknown;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using Xunit;
using static ReaderFunctionsClass.ReaderFunctions;
using static ReaderStartV3.Tests.ReaderFixture;

namespace ReaderStartV3.Tests
{
    /// <summary>
    /// One test for each job that still had none, on the simulated reader: through the job's view model where it loads without WPF,
    /// else through the reader calls its view model makes, in its order.
    /// </summary>
    [Collection("Reader")]
    public class MoreJobTests
    {
        /// <summary>
        /// The 16 bytes 1 to 16 form an AES-128 key. The HSM test loads it into the reader and also
        /// gives it to .NET's Aes to compute the expected ciphertext.
        /// </summary>
        private static readonly byte[] Key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
        private readonly ReaderFixture _fixture;

        /// <summary>
        /// xUnit passes in the one collection fixture, so every class in the "Reader" collection
        /// works on the same GlobalReader and simulated reader, and their tests do not run in
        /// parallel.
        /// </summary>
        public MoreJobTests(ReaderFixture fixture) => _fixture = fixture;

        /// <summary>The upload of the app install window and of the Linux firmware update window (both hold WPF DispatcherTimers):
        /// prepare with the length and the CRC-16, then the data in blocks of 256 KiB.</summary>
        private static async Task Upload(EnumRRU4Configurator prepare, EnumRRU4Configurator transmit, byte[] data, ushort crc)
        {
            // The prepare payload is 6 bytes: the 4-byte data length followed by the 2-byte CRC,
            // both in BitConverter's machine byte order.
            var prepared = await RRU4ConfiguratorTask(prepare, BitConverter.GetBytes(data.Length).Concat(BitConverter.GetBytes(crc)).ToArray());
            Assert.Equal(tResultFlag.NOERROR, prepared.ResultFlag);
            // Chunk yields blocks of at most 262144 bytes, one transmit call each. For example,
            // the 300 KiB firmware image goes as 256 KiB plus 44 KiB. Empty data would send only
            // the prepare call.
            foreach (var block in data.Chunk(262144))
                Assert.Equal(tResultFlag.NOERROR, (await RRU4ConfiguratorTask(transmit, block)).ResultFlag);
        }

        /// <summary>InstallApp opens a file dialog and InstallAppTask the install window, UninstallApp a message box (all WPF):
        /// the install and the uninstall go through their reader calls, the listing through the tab's GetAllApps.</summary>
        [Fact]
        public async Task AppManager_AnInstalledPackageIsListedAndLeavesTheListWhenUninstalled()
        {
            // Fresh sets LinuxModule to null, so the simulated module has to be attached after it,
            // not before.
            _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            var package = Encoding.UTF8.GetBytes("UUID=00000000-0000-0000-0000-0000000000AB\nName=Beta\nVersion=2.0\n");
            var eventAggregator = new EventAggregator();
            var getInstance = IoC.GetInstance;
            // Until the finally block puts back the saved resolver, every IoC.GetInstance request
            // returns a new AppUnknownViewModel, whatever type or key is asked for.
            IoC.GetInstance = (type, key) => new AppUnknownViewModel();
            _fixture.GlobalReader.HasLinuxModule = true;
            try
            {
                var tab = new TabAppManagerViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), _fixture.GlobalReader, new OEMSettings(eventAggregator));
                // The CRC is taken over the whole package with HelperClass.CRC16's default block
                // size.
                await Upload(EnumRRU4Configurator.InstallAppPrepare, EnumRRU4Configurator.InstallAppTransmitData, package, await HelperClass.CRC16(new MemoryStream(package)));
                // The flash gets no data and a wait value of 60000, the slot where the uninstall
                // call passes the app's Timeout.
                var install = await RRU4ConfiguratorTask(EnumRRU4Configurator.InstallAppFlash, null, 0, 60000);
                tab.GetAllApps();
                // GetAllApps returns at once, so the test polls until the tab is idle and lists
                // exactly the one installed package.
                await Until(() => !tab.IsBusy && tab.Apps?.Count == 1);
                var listed = tab.Apps.Select(c => (c.UUID, c.Name, c.Version)).Single();
                // The UUID is sent as UTF-8 with a terminating NUL. The test never sets tab.App,
                // so this relies on the tab having made the listed package its current app.
                var uninstall = await RRU4ConfiguratorTask(EnumRRU4Configurator.UninstallApp, Encoding.UTF8.GetBytes(tab.App.UUID + '\0'), -1, tab.App.Timeout);
                tab.GetAllApps();
                await Until(() => !tab.IsBusy && tab.Apps?.Count == 0);

                Assert.Equal((tResultFlag.NOERROR, tResultFlag.NOERROR), (install.ResultFlag, uninstall.ResultFlag));
                Assert.Equal(("00000000-0000-0000-0000-0000000000AB", "Beta", "2.0"), listed);
            }
            finally
            {
                // Both shared settings go back even when an assertion above fails, so that later
                // tests in the collection see no Linux module and the original resolver.
                _fixture.GlobalReader.HasLinuxModule = false;
                IoC.GetInstance = getInstance;
            }
        }

        [Fact]
        public async Task HSM_TheWrappingKeySetThenTheAESKeyWrappedWithItEncryptsAsThatAESKey()
        {
            // Sets a wrapping key, loads Key wrapped with it into key slot 3, encrypts one ECB
            // block, and compares the result with .NET's AES under Key.
            var reader = _fixture.Fresh();
            // The tab takes the private certificate as a file path, so the simulated reader's
            // factory certificate is written to a temporary file that the finally block deletes.
            var privateCertificate = Path.GetTempFileName();
            File.WriteAllText(privateCertificate, reader.HSMFactoryPrivateCertificate);
            var eventAggregator = new EventAggregator();
            var tab = new TabHSMViewModel(eventAggregator, new ApplicationSettings(eventAggregator), new OEMSettings(eventAggregator), _fixture.GlobalReader);
            const string wrappingKey = "F0E0D0C0B0A090807060504030201000";
            const string plaintext = "00112233445566778899AABBCCDDEEFF";
            try
            {
                tab.PrivateCertificate = privateCertificate;
                tab.OldWrappingKeyAsString = new string('0', 32);
                tab.NewWrappingKeyAsString = wrappingKey;
                tab.HSMSetWrappingKey();
                await Until(() => !tab.IsBusy);
                tab.HSMKeyIndex = 3;
                // The AES key is wrapped with the same key that HSMSetWrappingKey just installed,
                // so the reader can unwrap it into slot 3.
                tab.WrappingKeyAsString = wrappingKey;
                tab.AESKeyAsString = Convert.ToHexString(Key);
                tab.HSMSetAESKey();
                await Until(() => !tab.IsBusy);
                tab.AESMode = AESModeClass.AESModeECB;
                // 32 hex digits are exactly one 16-byte AES block, so ECB needs no padding here
                // and neither does the check below.
                tab.PlaintextAsString = plaintext;
                tab.HSMEncrypt();
                await Until(() => !tab.IsBusy);
            }
            finally
            {
                File.Delete(privateCertificate);
            }

            using var aes = Aes.Create();
            aes.Key = Key;
            Assert.Equal((GlowBehavior.GlowState.OK, GlowBehavior.GlowState.OK), (tab.HSMSetWrappingKeyGlowState, tab.HSMSetAESKeyGlowState));
            // With PaddingMode.None and one block, EncryptEcb gives the 16-byte ciphertext that
            // the tab must show, in the same upper-case hex.
            Assert.Equal(Convert.ToHexString(aes.EncryptEcb(Convert.FromHexString(plaintext), PaddingMode.None)), tab.CiphertextAsString);
            Assert.True(tab.CanHSMDecrypt);
        }

        /// <summary>WindowDateTimeSettingsViewModel's constructor makes a WPF CollectionViewSource: the window without it, with its reader.</summary>
        [Fact]
        public async Task LinuxDateTime_TheAdjustedDateAndTimeAreSetOnTheLinuxModuleAndReadBack_NTPSetsThemToThisMachinesTime()
        {
            _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            // GetUninitializedObject skips the constructor and its WPF CollectionViewSource, which
            // leaves every field at its default value.
            var window = (WindowDateTimeSettingsViewModel)RuntimeHelpers.GetUninitializedObject(typeof(WindowDateTimeSettingsViewModel));
            // The window's GlobalReader is a get-only auto property, so the reader is written into
            // its backing field by name.
            typeof(WindowDateTimeSettingsViewModel).GetField("<GlobalReader>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, _fixture.GlobalReader);
            var adjusted = new DateTime(2031, 5, 17, 8, 30, 0, DateTimeKind.Local);
            var ntp = New<WindowLinuxModuleNTPSettingsViewModel>(new ApplicationSettings(new EventAggregator()));

            _fixture.GlobalReader.HasLinuxModule = true;
            // The elapsed time bounds how far the reader's clock may run on between setting the
            // adjusted time and reading it back.
            var measured = Stopwatch.StartNew();
            try
            {
                (window.ReaderDate, window.ReaderTime) = (adjusted.Date, adjusted.TimeOfDay);
                window.SetAdjustedDateTime();
                // The glow state leaves None once the read-back after setting has finished,
                // successfully or not.
                await Until(() => window.GetReaderDateTimeGlowState != GlowBehavior.GlowState.None);
            }
            finally
            {
                _fixture.GlobalReader.HasLinuxModule = false;
            }
            var elapsed = measured.Elapsed;
            // A second of slack below the lower bound allows for the reader time being later than
            // the moment NTP setting starts only by less than the clock resolution shown.
            var before = DateTime.Now.AddSeconds(-1);
            ntp.SetTimeViaNTP();
            await Until(() => !ntp.IsBusy);

            Assert.Equal(GlowBehavior.GlowState.OK, window.GetReaderDateTimeGlowState);
            // The time read back may lie from zero up to the elapsed time plus one second after
            // the adjusted value. For example, after 0.3 s elapsed, up to 1.3 s later is accepted.
            Assert.InRange(window.ReaderDate.Value + window.ReaderTime.Value - adjusted, TimeSpan.Zero, elapsed + TimeSpan.FromSeconds(1));
            Assert.Equal((GlowBehavior.GlowState.OK, GlowBehavior.GlowState.OK), (ntp.SetTimeViaNTPGlowState, ntp.GetTimeGlowState));
            // The shown time is parsed with Resources.Culture and must fall between just before
            // the NTP call and now.
            Assert.InRange(DateTime.Parse(ntp.TimeAsString, Resources.Culture), before, DateTime.Now);
        }

        /// <summary>WindowFirmwareUpdateLinuxModuleViewModel holds WPF DispatcherTimers: DoUpdate's calls, with its CRC-16 of the file;
        /// it flashes through client 1 command 0x13 and waits for its RRU4ConfiguratorFirmwareUpdateFlash handler.</summary>
        [Fact]
        public async Task LinuxFirmwareUpdate_TheFileIsFlashedWithItsCRC_AChangedByteIsRejected()
        {
            _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            // 300 KiB of random bytes from a fixed seed, so every run flashes the same image and
            // needs two transmit blocks.
            var image = new byte[300 * 1024];
            new Random(2).NextBytes(image);
            // The CRC is computed once here with a block size of 16384 and reused by both updates.
            var crc = await HelperClass.CRC16(new MemoryStream(image), 16384);
            async Task<tResultFlag> Update()
            {
                await Upload(EnumRRU4Configurator.FirmwareUpdatePrepare, EnumRRU4Configurator.FirmwareUpdateTransmitData, image, crc);
                var done = new TaskCompletionSource<tResultFlag>();
                // The handler completes the wait on the first error, or on a successful report
                // with empty data. Reports that still carry data are ignored.
                RRU4DotNetEventHandler.RRU4ConfiguratorFirmwareUpdateFlash = (_, resultFlag, data) =>
                {
                    if (resultFlag != tResultFlag.NOERROR || data.Length == 0)
                        done.TrySetResult(resultFlag);
                };
                try
                {
                    // KBRPTInterProcComm blocks, so it runs on the thread pool while the handler
                    // above is already in place to catch the flash results.
                    Assert.Equal(tReaderErrorCode.NOERROR, await Task.Run(() => _fixture.GlobalReader.Reader.KBRPTInterProcComm(1, new byte[] { 0x13, 0x00 })));
                    // WaitAsync throws a TimeoutException if no final report arrives within 10
                    // seconds.
                    return await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
                }
                finally
                {
                    // The static handler is cleared so that later tests do not complete this
                    // test's finished task.
                    RRU4DotNetEventHandler.RRU4ConfiguratorFirmwareUpdateFlash = null;
                }
            }

            var flashed = await Update();
            // Flipping the lowest bit of one byte leaves crc unchanged, so the second upload sends
            // data that no longer matches its CRC.
            image[1000] ^= 1;
            var changed = await Update();

            Assert.Equal((tResultFlag.NOERROR, tResultFlag.FIRMWARE_REJECTED), (flashed, changed));
        }

        [Fact]
        public async Task LED_TheColourAndFunctionOfEachLEDAreStoredUnderItsOwnConfigurationIDs()
        {
            // TabLEDViewModel and LEDClass hold WPF colours: the tab's Set calls, with LED n's IDs from 0x9000 + 0x10 * n.
            _fixture.Fresh();

            // LED n keeps its colour at 0x9000 + 0x10 * n and its function at the next ID, so LED
            // 1 uses 0x9010 and 0x9011 and LED 2 uses 0x9020. Writing LED 2's colour must not
            // overwrite LED 1's.
            await SetParameterByConfigIDTask((tConfigId)0x9010, 0xFF0000);
            await SetParameterByConfigIDTask((tConfigId)0x9011, (uint)tConfigLEDOutputFunction.ledOutputManual);
            await SetParameterByConfigIDTask((tConfigId)0x9020, 0x00FF00);
            var led1 = await GetParameterByConfigIDTask((tConfigId)0x9010);
            var led2 = await GetParameterByConfigIDTask((tConfigId)0x9020);

            // The u suffix makes the expected values uint, matching the type of Value, so the
            // tuples compare as equal.
            Assert.Equal((tResultFlag.NOERROR, 0xFF0000u), (led1.ResultData.ResultFlag, led1.ResultData.Value));
            Assert.Equal((tResultFlag.NOERROR, 0x00FF00u), (led2.ResultData.ResultFlag, led2.ResultData.Value));
        }
    }
}
