/*
 * Drives the application's jobs against the simulated reader held by ReaderFixture, mostly through
 * the static ReaderFunctions tasks, plus view models that can be built without WPF. The xUnit
 * "Reader" collection keeps these tests from running in parallel with the other classes in that
 * collection, which share the same fixture and GlobalReader. Each test therefore starts from
 * Fresh() and sets up only the licence, hardware INI, tags or values it needs. Asynchronous view
 * model actions are awaited through Until on a glow state or on IsBusy.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Effects;
using Helper;
using ReaderFunctionsClass;
using ReaderHelperClass;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.OEM;
using ReaderStartV3.Properties;
using ReaderStartV3.ViewModels;
using RRU4DotNet;
using Xunit;
using static ReaderStartV3.Classes.CommunicationStandardClass;
using static ReaderStartV3.Tests.ReaderFixture;

namespace ReaderStartV3.Tests
{
    /// <summary>
    /// One test for each job that had none, on the simulated reader: through the job's view model where it loads without WPF,
    /// else through the classes and reader calls its view model joins, in the order it joins them.
    /// </summary>
    [Collection("Reader")]
    public class JobTests
    {
        /// <summary>
        /// Two EPCs of two 16-bit words that differ only in the last word, so the reading test can
        /// place one EPC on two ports and still expect two unique EPCs.
        /// </summary>
        private static readonly ushort[] EPC1 = { 0x3034, 0x0001 };
        private static readonly ushort[] EPC2 = { 0x3034, 0x0002 };
        private readonly ReaderFixture _fixture;

        public JobTests(ReaderFixture fixture) => _fixture = fixture;

        [Fact]
        public async Task MainWindow_NoCommunicationStandard_TheStandardPickedFromTheLicensedOnesIsSetOnTheReader()
        {
            var reader = _fixture.Fresh();
            // Only FCC is licensed, and the hardware INI gives one range from 902000 to 928000, so
            // the dialog is expected to offer a single standard.
            reader.InstallLicense("[CommunicationStandards]\nFCC=1\n");
            reader.HardwareIni = "[FrequencySupport]\nNumberOfFrequencyRanges=1\nRange1StartFrequency=902000\nRange1StopFrequency=928000\n";
            await _fixture.GlobalReader.RefreshINIDataTask();
            var dialog = New<DialogSelectCommunicationStandardViewModel>();
            dialog.CommunicationStandards = _fixture.GlobalReader.CommunicationStandards;

            // OK stays disabled until a standard is picked.
            Assert.False(dialog.CanOK);
            dialog.CommunicationStandard = Assert.Single(dialog.CommunicationStandards);
            dialog.OK();
            // The dialog's result is cast to the reader's tCommunicationStandard and read back,
            // and the final byte comparison requires that both enums give FCC the same numeric
            // value.
            var set = await ReaderFunctions.SetCommunicationStandardTask((tCommunicationStandard)dialog.Result.Value);
            var get = await ReaderFunctions.GetCommunicationStandardTask();

            Assert.Equal(tResultFlag.NOERROR, set.ResultData.ResultFlag);
            Assert.Equal((byte)EnumCommunicationStandard.CommunicationStandardFCC, (byte)get.ResultData.CommunicationStandard);
        }

        /// <summary>Connecting ends in DoAfterConnectTask, which names FlyoutGen2WarningViewModel (a WPF flyout) and so cannot run here.</summary>
        [Fact]
        public async Task Connection_OnlyAValidAddressConnects_TheAddressLeadsTheHistory_DisconnectDisconnects()
        {
            var reader = _fixture.Fresh();
            // Disconnecting first means IsConnected starts false, so only ConnectETH can make it
            // true.
            reader.DisconnectReader();
            var eventAggregator = new EventAggregator();
            var settings = new ApplicationSettings(eventAggregator);
            var tab = new TabConnectionViewModel(eventAggregator, null, _fixture.GlobalReader, settings, new OEMSettings(eventAggregator));

            // 300 is not a valid octet, so the address is flagged and ConnectETH is disabled. A
            // valid address with ":10001" appended is accepted, and its port is split off into
            // ETHPort.
            tab.IPAddrAsString = "127.0.0.300";
            Assert.True(tab.IPAddrAsStringHasError);
            Assert.False(tab.CanConnectETH);
            tab.IPAddrAsString = "127.0.0.1:10001";
            Assert.Equal((false, true, (ushort)10001), (tab.IPAddrAsStringHasError, tab.CanConnectETH, tab.ETHPort));

            // ConnectETH runs asynchronously, so the test waits for its glow state to report OK
            // before checking the reader.
            tab.ConnectETH();
            await Until(() => tab.ConnectETHGlowState == GlowBehavior.GlowState.OK);
            Assert.True(reader.IsConnected);
            // A successful connect puts the address, with its port, first in the settings'
            // IPAddresses history and records ETH as the connection type.
            Assert.Equal(("127.0.0.1:10001", EnumConnectionType.ETH), (settings.IPAddresses[0], settings.ConnectionType));

            tab.DisconnectETH();
            await Until(() => tab.DisconnectETHGlowState == GlowBehavior.GlowState.OK);
            Assert.False(reader.IsConnected);
            // Disconnecting sets the connection type back to None.
            Assert.Equal(EnumConnectionType.None, settings.ConnectionType);
        }

        /// <summary>FlyoutSearchForReaderViewModel holds WPF types: its DHCP provider, with the address assigned to a counted reader
        /// as its AssignIPToDHCPReader does; the replies are received where the reader listens (port 68).</summary>
        [Fact]
        public async Task SearchDHCP_AReaderWithoutAddressIsCountedPerMAC_TheAddressAssignedToItIsOfferedAndAcknowledged()
        {
            // ConcurrentQueue lets the provider's event handlers enqueue while the test reads the
            // queues.
            var counted = new ConcurrentQueue<ReaderWithoutIPAddressClass>();
            var acknowledged = new ConcurrentQueue<ReaderWithoutIPAddressClass>();
            var provider = new DHCPProvider(null);
            provider.DiscoverCountChanged += (_, readerWithoutIPAddress) => counted.Enqueue(readerWithoutIPAddress);
            provider.ACKSent += (_, readerWithoutIPAddress) => acknowledged.Enqueue(readerWithoutIPAddress);
            // Builds a minimal DHCP client message in the BOOTP layout: op 1, hardware type 1 and
            // address length 6, the client MAC at offset 28, and the magic cookie at offset 236.
            // Option 53 carries the message type, option 12 the host name "rdr1", and 255 ends the
            // options.
            static byte[] Message(byte type)
            {
                var message = new byte[240];
                new byte[] { 1, 1, 6 }.CopyTo(message, 0);
                new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 }.CopyTo(message, 28);
                new byte[] { 99, 130, 83, 99 }.CopyTo(message, 236);
                return message.Concat(new byte[] { 53, 1, type, 12, 4, (byte)'r', (byte)'d', (byte)'r', (byte)'1', 255 }).ToArray();
            }
            // Bound to port 68, where a DHCP client listens, so the provider's replies reach this
            // socket; requests go to the provider on loopback port 67.
            using var client = new UdpClient(new IPEndPoint(IPAddress.Any, 68));
            // Sends one message and parses the next datagram received as the reply, failing if
            // none arrives within ten seconds.
            async Task<ReaderWithoutIPAddressClass> Reply(byte type)
            {
                await client.SendAsync(Message(type), new IPEndPoint(IPAddress.Loopback, 67));
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                return new ReaderWithoutIPAddressClass((await client.ReceiveAsync(timeout.Token)).Buffer, null);
            }
            ReaderWithoutIPAddressClass reader, offer, ack;
            provider.Start();
            try
            {
                // Two DISCOVER messages from the same MAC; the test waits until
                // DiscoverCountChanged has reported this MAC twice.
                for (var i = 0; i < 2; i++)
                    await client.SendAsync(Message(1), new IPEndPoint(IPAddress.Loopback, 67));
                await Until(() => counted.Count(c => c.MACAddressAsString == "00:11:22:33:44:55") == 2);
                reader = counted.Last();
                // The count is 2, the name comes from option 12, and no offer has been sent yet
                // because no address is assigned.
                Assert.Equal((2, "rdr1", false), (reader.DiscoverCount, reader.Name, reader.OfferSent));

                // Once an address is assigned to the counted reader, the next DISCOVER must be
                // answered with an OFFER, and a REQUEST (type 3) with an ACK.
                reader.IPAddressToAssign = new byte[] { 192, 0, 2, 50 };
                offer = await Reply(1);
                ack = await Reply(3);
                await Until(() => acknowledged.Count == 1);
            }
            finally
            {
                // Stopped in finally, so the provider stops even when a wait or an assertion
                // inside fails.
                provider.Stop();
            }

            // Both replies have op 2 and carry the assigned address in yiaddr; the message type
            // option is 2 (OFFER), then 5 (ACK).
            Assert.Equal(((byte)2, "192.0.2.50", (byte)2), (offer.Op, new IPAddress(offer.YIAddr).ToString(), offer.Options[EnumDHCPOption.MessageType][0]));
            Assert.Equal(((byte)2, "192.0.2.50", (byte)5), (ack.Op, new IPAddress(ack.YIAddr).ToString(), ack.Options[EnumDHCPOption.MessageType][0]));
            // The ACK event carries the same instance that DiscoverCountChanged reported last.
            Assert.Same(reader, Assert.Single(acknowledged));
        }

        [Fact]
        public async Task BasicReading_ARoundListsEachTagPerPortAndCountsUniqueEPCs_WithTheResultFlagsRaisedOnlyMeanwhile()
        {
            // Three sightings: EPC1 on ports 1 and 2, and EPC2 on port 2.
            _fixture.Fresh().Field.AddRange(new[] { new SimulatedTag(EPC1, port: 1), new SimulatedTag(EPC1, port: 2), new SimulatedTag(EPC2, port: 2) });
            var globalReader = _fixture.GlobalReader;
            // Five result flags that are expected to be on only while the round runs.
            const tExtendedResultFlagMask mask = tExtendedResultFlagMask.NEW_SELF_JAMMER_TX_POWER_DOWN | tExtendedResultFlagMask.NEW_SELF_JAMMER_TX_POWER_UP |
                tExtendedResultFlagMask.NEW_ISOLATION_CONTROL_PORT_DISABLE | tExtendedResultFlagMask.NEW_ISOLATION_CONTROL_RX_POWER_DOWN | tExtendedResultFlagMask.NEW_ISOLATION_CONTROL_RX_POWER_UP;

            // The current flags are saved, the mask is ORed in for the round, and the saved value
            // is restored afterwards; the last assertion checks the reader is back at it.
            var (_, old, _) = await globalReader.GetExtendedResultFlag();
            await globalReader.SetExtendedResultFlag(old | mask);
            var during = (await globalReader.GetExtendedResultFlag()).extendedResultFlag;
            var round = await ReaderFunctions.SyncGetEPCsTask();
            // Each EPC entry becomes a TagWithDataClass2 with its EPC and port, and the last
            // argument comes from bit 0x100 of the first PC word.
            var tags = round.ResultData.EPCList.Select(c => new TagWithDataClass2(c.pEPC, c.ubPort, null, (c.rguwPC[0] & 0x100) > 0)).ToList();
            await globalReader.SetExtendedResultFlag(old);

            Assert.True(during.HasFlag(mask));
            // The round lists one entry per tag and port, in the field's order, formatted as
            // space-separated hex words.
            Assert.Equal(new[] { ("3034 0001", 1), ("3034 0001", 2), ("3034 0002", 2) }, tags.Select(c => (c.EPCAsFormattedString, c.Port)));
            // Three entries reduce to two here, so EPCComparer ignores the port and EPC1 seen on
            // two ports counts once.
            Assert.Equal(2, tags.Distinct(TagClass.EPCComparer).Count());
            Assert.Equal(old, (await globalReader.GetExtendedResultFlag()).extendedResultFlag);
        }

        [Fact]
        public void BasicReading_ATagReadAgainAtAnotherRSSINotifiesItsDBmColumn()
        {
            // The tag starts at RSSIDBM -280; setting -380 must raise PropertyChanged for
            // RSSIDBMDouble.
            var tag = new TagWithDataClass2(new CEPC(EPC1.Reverse().ToArray()), 1, null, false) { RSSIDBM = -280 };

            Assert.PropertyChanged(tag, nameof(TagWithDataClass2.RSSIDBMDouble), () => tag.RSSIDBM = -380);
        }

        /// <summary>The tab's Get/SetConfigurationTask name its port class, which holds a WPF Visibility: SetConfigurationTask's port
        /// sequence call, then GetConfigurationTask's.</summary>
        [Fact]
        public async Task ExpertSettings1_PortSequenceUpToTheFirstOffIsStoredAndReadBackAsTheTabsPorts()
        {
            _fixture.Fresh();
            // Port 3, port 1, off, port 2, with exposure times 300, 100, 0 and 200.
            var chosen = new[] { (AntennaPortClass.AntennaPort3, (ushort)300), (AntennaPortClass.AntennaPort1, (ushort)100), (AntennaPortClass.AntennaPortOff, (ushort)0), (AntennaPortClass.AntennaPort2, (ushort)200) };

            // TakeWhile stops at the first Off entry, so port 2 behind it is never sent; only
            // (port 3, 300) and (port 1, 100) are stored.
            var set = await ReaderFunctions.SetPortMultiplexSequenceAndExposureTimeTask(chosen
                .TakeWhile(c => c.Item1.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff)
                .Select(c => new tPortMultiplexAndExposureTimeListEntry { ubPort = (byte)c.Item1.Port, uwExposureTime = c.Item2 }).ToArray());
            var get = await ReaderFunctions.GetPortMultiplexSequenceAndExposureTimeTask();

            Assert.Equal(tResultFlag.NOERROR, set.ResultData.ResultFlag);
            // Port numbers read back are mapped to the tab's port objects, unknown ones to
            // AntennaPortOff, and must equal the first two chosen entries in order.
            Assert.Equal(chosen.Take(2), get.ResultData.PortMultiplexAndExposureTimeList.Select(c =>
                (AntennaPortClass.AntennaPorts1To4Off.FirstOrDefault(p => p?.Port == c.ubPort) ?? AntennaPortClass.AntennaPortOff, c.uwExposureTime)));
        }

        [Fact]
        public async Task ApplicationTab_ThePresetGoesIntoTheChosenParameterSetWhichBecomesTheDefault()
        {
            var reader = _fixture.Fresh();
            // The simulated reader offers profiles 10 and 11.
            reader.Values["ProfileList"] = new[] { new tProfileListEntry { ubProfile = 10 }, new tProfileListEntry { ubProfile = 11 } };
            var application = ApplicationClass.Applications.First(c => c.ApplicationType == EnumApplicationType.ApplicationGate && !c.OptimizedForReadingSpeed);

            var profiles = (await ReaderFunctions.GetProfileListTask()).ResultData.ProfileList.Select(c => c.ubProfile).ToList();
            // Takes the first of the application's profiles that the reader offers, with 4
            // appended as the fallback when none is offered; the assertion expects 10 here.
            var profile = application.ProfileList.Where(profiles.Contains).Append((byte)4).First();
            // The job's order is to activate parameter set 2, reset it to factory defaults, set
            // the profile, port 1 power and session, save the active set, and then make set 2 the
            // default.
            await ReaderFunctions.SetActiveParameterSetTask(2);
            await ReaderFunctions.LoadFactoryDefaultsTask(false, 2);
            await ReaderFunctions.SetProfileTask(profile);
            // The application's port power is sent multiplied by 4 as a byte and read back in the
            // same scale.
            await ReaderFunctions.SetPortPowerTask(1, (byte)(application.PortPower * 4));
            var session = await ReaderFunctions.SetParameterByConfigIDTask((tConfigId)272637954, (uint)application.TagCommSession);
            await ReaderFunctions.SaveActiveParameterSetTask();
            var setDefault = await ReaderFunctions.SetDefaultParameterSetTask(2);

            Assert.Equal((tResultFlag.NOERROR, tResultFlag.NOERROR), (session.ResultData.ResultFlag, setDefault.ResultData.ResultFlag));
            Assert.Equal((byte)10, (await ReaderFunctions.GetProfileTask()).ResultData.ProfileNumber);
            Assert.Equal(application.PortPower * 4, (await ReaderFunctions.GetPortPowerTask(1)).ResultData.PortPower);
            Assert.Equal((byte)2, (await ReaderFunctions.GetDefaultParameterSetTask()).ResultData.ParameterSet);
        }

        [Fact]
        public async Task ExpertSettings2_SelectFilterIsStoredAndReadBackAsTheTabsChoices()
        {
            _fixture.Fresh();
            const byte filter = (byte)EnumSelectFilter.SelectFilter3;

            // Filter 3 is switched on with target S2, action 100, the EPC bank, bit pointer 0x20
            // and a mask length of 32 bits for the four mask bytes.
            var set = await ReaderFunctions.SetSelectFilterDataTask(filter, tOnOffFlag.on, (byte)SelectTargetClass.SelectTargetS2.Value, (byte)SelectActionClass.SelectAction100.Value,
                (tTagMemoryBank)MemoryBankClass.MemoryBankEPC.Value, 0x20, 32, "30340001".HexToByteList().ToArray());
            var data = (await ReaderFunctions.GetSelectFilterDataTask(filter)).ResultData;

            Assert.Equal(tResultFlag.NOERROR, set.ResultData.ResultFlag);
            // BitPointer is compared as hex, so "20" is the 0x20 that was sent.
            Assert.Equal((tOnOffFlag.on, tTagMemoryBank.EPC, "20", "30340001"), (data.OnOffFlag, data.TagMemoryBank, data.BitPointer.ToString("X"), data.MaskData.ToList().ByteListToHex()));
            // The tab finds its choices by numeric value, and each lookup must return the very
            // object that was chosen.
            Assert.Same(MemoryBankClass.MemoryBankEPC, MemoryBankClass.MemoryBanks.FirstOrDefault(c => (byte)c.Value == (byte)data.TagMemoryBank));
            Assert.Same(SelectActionClass.SelectAction100, SelectActionClass.SelectActions.FirstOrDefault(c => (int)c.Value == data.Action));
            Assert.Same(SelectTargetClass.SelectTargetS2, SelectTargetClass.SelectTargets.FirstOrDefault(c => (int)c.Value == data.Target));
        }

        [Fact]
        public void ConfigurationLoad_FileCheckOffersTheParameterSetsOfAReaderConfigurationFile()
        {
            var window = New<WindowLoadReaderConfigurationFromFileViewModel>(new EventAggregator(), null);
            var file = Path.GetTempFileName();
            try
            {
                // The file holds a firmware version and parameter set elements named by index;
                // sets 0 and 2 exist, and set 0 carries the comment "Gate".
                File.WriteAllText(file, "<RFIDReaderConfiguration><FirmwareVersion>3.8.2</FirmwareVersion>" +
                    "<ParameterSet0 Comment=\"Gate\"><KSRW_cfgidLINKTIMING_ALGORITHM_START_Q>4</KSRW_cfgidLINKTIMING_ALGORITHM_START_Q></ParameterSet0>" +
                    "<ParameterSet2 Comment=\"\" /></RFIDReaderConfiguration>");
                window.Filename = file;
                Assert.True(window.FileOK && window.CanLoad);
                // Of the eight sets, only indices 0 and 2 come out both available and selected.
                Assert.Equal(new[] { 0, 2 }, Enumerable.Range(0, 8).Where(c => window.ParameterSets[c].Available && window.ParameterSets[c].Selected));
                Assert.Equal("Gate", window.ParameterSets[0].Comment);

                File.WriteAllText(file, "no configuration");
                // Setting null first makes the next assignment of the same path differ from the
                // current value.
                window.Filename = null;
                window.Filename = file;
                Assert.Equal((false, Resources.NoValidReaderConfigurationFile), (window.FileOK, window.Status));
                Assert.DoesNotContain(window.ParameterSets, c => c.Available);
            }
            finally
            {
                File.Delete(file);
            }

            // Once the file is deleted, the path does not exist and the window reports
            // FileNotExists.
            window.Filename = file + ".missing";
            Assert.Equal((false, Resources.FileNotExists), (window.FileOK, window.Status));
        }

        [Fact]
        public async Task FirmwareUpdate_TheFileIsSentInBlocksWithItsCRCAndFlashed_AnIncompleteOneIsRejected()
        {
            _fixture.Fresh();
            // 300 KiB from a seeded Random, so every run sends the same bytes; their CRC16 goes
            // with the size into the prepare call.
            var firmware = new byte[300 * 1024];
            new Random(1).NextBytes(firmware);
            var crc16 = await HelperClass.CRC16(new MemoryStream(firmware));

            var prepare = await ReaderFunctions.FirmwareUpdatePrepareTask((uint)firmware.Length, crc16);
            // Chunk(256 KiB) splits the 307200 bytes into a 262144-byte block and a 45056-byte
            // block.
            foreach (var block in firmware.Chunk(256 * 1024))
                Assert.Equal(tResultFlag.NOERROR, (await ReaderFunctions.FirmwareUpdateTransmitDataTask(block)).ResultData.ResultFlag);
            // The flash call gets three minutes, 180000 ms, as its timeout.
            var flash = await ReaderFunctions.FirmwareUpdateFlashTask((int)TimeSpan.FromMinutes(3).TotalMilliseconds);
            // The second pass prepares the same size and CRC but sends only the first block, so
            // flashing must answer FIRMWARE_REJECTED.
            await ReaderFunctions.FirmwareUpdatePrepareTask((uint)firmware.Length, crc16);
            await ReaderFunctions.FirmwareUpdateTransmitDataTask(firmware.Take(256 * 1024).ToArray());
            var incomplete = await ReaderFunctions.FirmwareUpdateFlashTask((int)TimeSpan.FromMinutes(3).TotalMilliseconds);

            Assert.Equal((tResultFlag.NOERROR, tResultFlag.NOERROR), (prepare.ResultData.ResultFlag, flash.ResultData.ResultFlag));
            Assert.Equal(tResultFlag.FIRMWARE_REJECTED, incomplete.ResultData.ResultFlag);
        }

        [Fact]
        public async Task ReaderInformation_ShowsTheReadersUptimeAndThatItHasNoLinuxModule()
        {
            // Started before Fresh(), so its elapsed time is the upper bound for the uptime the
            // window shows.
            var connected = Stopwatch.StartNew();
            _fixture.Fresh();
            // With HasLinuxModule false, the window is expected to show NoLinuxModuleFound with an
            // error glow in place of the Linux uptime.
            _fixture.GlobalReader.HasLinuxModule = false;
            var window = New<WindowReaderInformationViewModel>(new EventAggregator(), null, _fixture.GlobalReader);

            window.RefreshDetails();
            await Until(() => !window.IsBusy);

            // The uptime text must parse as days.hours:minutes:seconds and lie between zero and
            // the stopwatch's elapsed time.
            Assert.InRange(TimeSpan.ParseExact(window.ReaderUptime, @"dd\.hh\:mm\:ss", CultureInfo.InvariantCulture), TimeSpan.Zero, connected.Elapsed);
            Assert.Equal(GlowBehavior.GlowState.OK, window.ReaderUptimeGlowState);
            Assert.Equal((Resources.NoLinuxModuleFound, GlowBehavior.GlowState.Error), (window.LinuxUptime, window.LinuxUptimeGlowState));
        }

        [Fact]
        public async Task Licence_AFileTheReaderRefusesShowsTheErrorAndGrantsNothing_TheWindowShowsALicenceUpToItsEnd()
        {
            var reader = _fixture.Fresh();
            var eventAggregator = new EventAggregator();
            var window = New<WindowLicenseViewModel>(_fixture.GlobalReader, eventAggregator, null, new ApplicationSettings(eventAggregator), new OEMSettings(eventAggregator));
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "[AntennaPorts]\nNumberOfAntennaPorts=4\n[CommunicationStandards]\nFCC=1\n");

            string license;
            // The licence file is read into a string and deleted, and the string is then sent with
            // SetLicenseKeyTask.
            using (var fileStream = File.OpenText(file))
                license = await fileStream.ReadToEndAsync();
            File.Delete(file);
            var set = await ReaderFunctions.SetLicenseKeyTask(license);
            await _fixture.GlobalReader.RefreshINIDataTask();
            window.GetLicense();
            await Until(() => !window.IsBusy);

            // The simulated reader refuses this key, and TranslateResultFlag turns the flag into
            // the WrongLicenseKey text. After the refresh, no ports or standards are granted and
            // the window shows an empty licence.
            Assert.Equal(Resources.WrongLicenseKey, TranslateResultFlag.Translate(set.ResultData.ResultFlag));
            Assert.Equal(("", GlowBehavior.GlowState.OK), (window.License, window.GetLicenseGlowState));
            Assert.Equal(0, _fixture.GlobalReader.NumberOfAntennaPorts);
            Assert.Empty(_fixture.GlobalReader.CommunicationStandards);

            // InstallLicense puts a licence on the reader directly. GetLicense then shows it up to
            // and including the end marker line, without the signature after it.
            reader.InstallLicense("[AntennaPorts]\nNumberOfAntennaPorts=2\n;--- END LICENSE ---\nSIGNATURE");
            window.GetLicense();
            await Until(() => !window.IsBusy);
            Assert.Equal("[AntennaPorts]\nNumberOfAntennaPorts=2\n;--- END LICENSE ---", window.License);
        }

        [Fact]
        public async Task EVSANEX_AnInitializedPortReportsItsAntennaAndWhatItCanDo_AReaderWithoutEVSANEXRefuses()
        {
            var reader = _fixture.Fresh();
            // Before any EVSANEX values exist, the reader refuses to initialize port 1 with
            // NONSPECIFIC.
            var without = await ReaderFunctions.EVSANEXInitializePortTask(1);
            // A software version, port 1's antenna id and port 1's state are what make the same
            // call succeed.
            reader.Values["EVSANEXSwVersion"] = new object[] { (ushort)1, (ushort)0, (ushort)0, 0u };
            reader.Values["EVSANEXPortId1"] = (ushort)EVSANEXAntennaClass.EnumEVSANEXType.WiRa70;
            reader.Values["EVSANEXPortState1"] = (byte)1;

            var initialize = await ReaderFunctions.EVSANEXInitializePortTask(1);
            var info = await ReaderFunctions.EVSANEXGetPortInfoTask(1);
            // The antenna class derives its capabilities from id and count. For WiRa70 the
            // assertions expect polarization and LEDs but no cascading, and property 2 reads LHCP.
            var antenna = new EVSANEXAntennaClass(info.ResultData.AntennaId, info.ResultData.AntennaCount);

            Assert.Equal((tResultFlag.NONSPECIFIC, tResultFlag.NOERROR), (without.ResultData.ResultFlag, initialize.ResultData.ResultFlag));
            Assert.Equal((true, true, false), (antenna.Polarizationable, antenna.LEDable, antenna.Cascadable));
            Assert.Equal(Resources.LHCP, antenna.GetAntennaProperty(2));
        }
    }
}
