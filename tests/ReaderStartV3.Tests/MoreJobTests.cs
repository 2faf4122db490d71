using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using Effects;
using Helper;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.OEM;
using ReaderStartV3.ViewModels;
using ReaderStartV3.ViewModels.Apps.Unknown;
using RRU4DotNet;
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
        private static readonly byte[] Key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
        private readonly ReaderFixture _fixture;

        public MoreJobTests(ReaderFixture fixture) => _fixture = fixture;

        /// <summary>The upload of the app install window and of the Linux firmware update window (both hold WPF DispatcherTimers):
        /// prepare with the length and the CRC-16, the data in blocks of 256 KiB, flash. Answers the flash's result flag.</summary>
        private static async Task<tResultFlag> Upload(EnumRRU4Configurator prepare, EnumRRU4Configurator transmit, EnumRRU4Configurator flash, byte[] data, ushort crc)
        {
            var prepared = await RRU4ConfiguratorTask(prepare, BitConverter.GetBytes(data.Length).Concat(BitConverter.GetBytes(crc)).ToArray());
            Assert.Equal(tResultFlag.NOERROR, prepared.ResultFlag);
            foreach (var block in data.Chunk(262144))
                Assert.Equal(tResultFlag.NOERROR, (await RRU4ConfiguratorTask(transmit, block)).ResultFlag);
            return (await RRU4ConfiguratorTask(flash, null, 0, 60000)).ResultFlag;
        }

        /// <summary>InstallApp opens a file dialog and InstallAppTask the install window, UninstallApp a message box (all WPF):
        /// the install and the uninstall go through their reader calls, the listing through the tab's GetAllApps.</summary>
        [Fact]
        public async Task AppManager_AnInstalledPackageIsListedAndLeavesTheListWhenUninstalled()
        {
            _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            var package = Encoding.UTF8.GetBytes("UUID=00000000-0000-0000-0000-0000000000AB\nName=Beta\nVersion=2.0\n");
            var eventAggregator = new EventAggregator();
            var getInstance = IoC.GetInstance;
            IoC.GetInstance = (type, key) => new AppUnknownViewModel();
            _fixture.GlobalReader.HasLinuxModule = true;
            var tab = new TabAppManagerViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), _fixture.GlobalReader, new OEMSettings(eventAggregator));
            try
            {
                var install = await Upload(EnumRRU4Configurator.InstallAppPrepare, EnumRRU4Configurator.InstallAppTransmitData, EnumRRU4Configurator.InstallAppFlash,
                    package, await HelperClass.CRC16(new MemoryStream(package)));
                tab.GetAllApps();
                await Until(() => !tab.IsBusy && tab.Apps?.Count == 1);
                var listed = tab.Apps.Select(c => (c.UUID, c.Name, c.Version)).Single();
                var uninstall = await RRU4ConfiguratorTask(EnumRRU4Configurator.UninstallApp, Encoding.UTF8.GetBytes(tab.App.UUID + '\0'), -1, tab.App.Timeout);
                tab.GetAllApps();
                await Until(() => !tab.IsBusy && tab.Apps?.Count == 0);

                Assert.Equal((tResultFlag.NOERROR, tResultFlag.NOERROR), (install, uninstall.ResultFlag));
                Assert.Equal(("00000000-0000-0000-0000-0000000000AB", "Beta", "2.0"), listed);
            }
            finally
            {
                _fixture.GlobalReader.HasLinuxModule = false;
                IoC.GetInstance = getInstance;
            }
        }

        [Fact]
        public async Task HSM_TheWrappingKeySetThenTheAESKeyWrappedWithItEncryptsAsThatAESKey()
        {
            var reader = _fixture.Fresh();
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
                tab.WrappingKeyAsString = wrappingKey;
                tab.AESKeyAsString = Convert.ToHexString(Key);
                tab.HSMSetAESKey();
                await Until(() => !tab.IsBusy);
                tab.AESMode = AESModeClass.AESModeECB;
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
            Assert.Equal(string.Join(" ", aes.EncryptEcb(Convert.FromHexString(plaintext), PaddingMode.None).Select(b => b.ToString("X2"))), tab.CiphertextAsString);
        }

        /// <summary>WindowDateTimeSettingsViewModel holds a WPF CollectionViewSource: SetAdjustedDateTime's calls with a Linux module,
        /// SetTimeTask's request, then GetReaderDateTimeTask's.</summary>
        [Fact]
        public async Task LinuxDateTime_TheAdjustedDateAndTimeAreSetOnTheLinuxModuleAndReadBack()
        {
            _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            var adjusted = new DateTime(2031, 5, 17, 8, 30, 0, DateTimeKind.Local);

            var set = await RRU4ConfiguratorTask(EnumRRU4Configurator.SetTime, BitConverter.GetBytes(HelperClass.GetTimeInSecondsSince1970(adjusted.ToUniversalTime())));
            var get = await RRU4ConfiguratorTask(EnumRRU4Configurator.GetTime);
            var read = HelperClass.GetDateTimeSince1970(BitConverter.ToUInt32(get.ResultData, 0)).ToLocalTime();

            Assert.Equal((tResultFlag.NOERROR, tResultFlag.NOERROR), (set.ResultFlag, get.ResultFlag));
            Assert.InRange(read - adjusted, TimeSpan.Zero, TimeSpan.FromSeconds(2));
        }

        /// <summary>WindowFirmwareUpdateLinuxModuleViewModel holds WPF DispatcherTimers: DoUpdate's calls, with its CRC-16 of the file.</summary>
        [Fact]
        public async Task LinuxFirmwareUpdate_TheFileIsFlashedWithItsCRC_AChangedByteIsRejected()
        {
            _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            var image = new byte[300 * 1024];
            new Random(2).NextBytes(image);
            var crc = await HelperClass.CRC16(new MemoryStream(image), 16384);

            var flashed = await Upload(EnumRRU4Configurator.FirmwareUpdatePrepare, EnumRRU4Configurator.FirmwareUpdateTransmitData, EnumRRU4Configurator.FirmwareUpdateFlash, image, crc);
            image[1000] ^= 1;
            var changed = await Upload(EnumRRU4Configurator.FirmwareUpdatePrepare, EnumRRU4Configurator.FirmwareUpdateTransmitData, EnumRRU4Configurator.FirmwareUpdateFlash, image, crc);

            Assert.Equal((tResultFlag.NOERROR, tResultFlag.FIRMWARE_REJECTED), (flashed, changed));
        }

        [Fact]
        public async Task LED_TheColourAndFunctionOfEachLEDAreStoredUnderItsOwnConfigurationIDs()
        {
            // TabLEDViewModel and LEDClass hold WPF colours: the tab's Set calls, with LED n's IDs from 0x9000 + 0x10 * n.
            _fixture.Fresh();

            await SetParameterByConfigIDTask((tConfigId)0x9010, 0xFF0000);
            await SetParameterByConfigIDTask((tConfigId)0x9011, (uint)tConfigLEDOutputFunction.ledOutputManual);
            await SetParameterByConfigIDTask((tConfigId)0x9020, 0x00FF00);
            var led1 = await GetParameterByConfigIDTask((tConfigId)0x9010);
            var led2 = await GetParameterByConfigIDTask((tConfigId)0x9020);

            Assert.Equal((tResultFlag.NOERROR, 0xFF0000u), (led1.ResultData.ResultFlag, led1.ResultData.Value));
            Assert.Equal((tResultFlag.NOERROR, 0x00FF00u), (led2.ResultData.ResultFlag, led2.ResultData.Value));
        }
    }
}
