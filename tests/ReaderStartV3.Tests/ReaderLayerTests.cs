using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderFunctionsClass;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using Xunit;

namespace ReaderStartV3.Tests
{
    /// <summary>The program's one GlobalReader, which creates the simulated reader and joins it to ReaderFunctions.</summary>
    public sealed class ReaderFixture
    {
        internal GlobalReader GlobalReader { get; } = new GlobalReader(new EventAggregator());

        public CRRU4 Reader => GlobalReader.Reader;

        /// <summary>A connected reader with an empty field and no stored values.</summary>
        public CRRU4 Fresh()
        {
            Reader.Field.Clear();
            Reader.Values.Clear();
            Reader.ParameterSets.Apply(c => c.Clear());
            Reader.Interferers.Clear();
            Reader.LinuxModule = null;
            Reader.Unanswered.Clear();
            Reader.InstallLicense("");
            Reader.HardwareIni = "";
            Reader.RestrictionData = new byte[0];
            var error = 0;
            Reader.ConnectReaderEx(new tCommunicationConfigData { enCommunicationType = tCommunicationType.USB }, ref error);
            return Reader;
        }
    }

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

            var set = await ReaderFunctions.SetPortPowerTask(2, 27);
            var get = await ReaderFunctions.GetPortPowerTask(2);

            Assert.Equal(tReaderErrorCode.NOERROR, set.ReaderErrorCode);
            Assert.False(set.Timeout);
            Assert.Equal(tResultFlag.NOERROR, set.ResultData.ResultFlag);
            Assert.Equal((2, 27), (get.ResultData.Port, get.ResultData.PortPower));
        }

        [Fact]
        public async Task Licence_ReaderHasNoneAndRefusesALicenceKey()
        {
            _fixture.Fresh();

            var set = await ReaderFunctions.SetLicenseKeyTask("[AntennaPorts]\nNumberOfAntennaPorts=4");
            var get = await ReaderFunctions.GetLicenseKeyTask();

            Assert.NotEqual(tResultFlag.NOERROR, set.ResultData.ResultFlag);
            Assert.Equal("", get.ResultData.LicenseKey);
        }

        [Fact]
        public async Task SyncInventory_ReturnsTheTagsInTheField()
        {
            _fixture.Fresh().Field.AddRange(new[] { new SimulatedTag(EPC1), new SimulatedTag(EPC2, port: 3) });

            var result = await ReaderFunctions.SyncGetEPCsTask();

            Assert.Equal(tResultFlag.NOERROR, result.ResultData.ResultFlag);
            Assert.Equal(new[] { EPC1, EPC2 }, result.ResultData.EPCList.Select(c => c.pEPC.GetEPC().Reverse().ToArray()));
            Assert.Equal(3, result.ResultData.EPCList[1].ubPort);
        }

        [Fact]
        public async Task SyncInventory_EmptyFieldAnswersNoTag()
        {
            _fixture.Fresh();

            var result = await ReaderFunctions.SyncGetEPCsTask();

            Assert.Equal(tResultFlag.NOTAG, result.ResultData.ResultFlag);
            Assert.Empty(result.ResultData.EPCList);
        }

        [Fact]
        public async Task ASyncInventory_DeliversTagsThroughTheASyncListUntilStopped()
        {
            _fixture.Fresh().Field.Add(new SimulatedTag(EPC1));
            while (RRU4DotNetEventHandler.ListASyncGetEPCs.TryTake(out _)) { }

            var start = await ReaderFunctions.ASyncGetEPCsTask();
            Assert.True(RRU4DotNetEventHandler.ListASyncGetEPCs.TryTake(out var tags, 2000));
            var stop = await ReaderFunctions.ASyncStopCommandTask();
            Assert.True(await RRU4DotNetEventHandler.EventASyncGetEPCsSync.WaitAsync(2000));

            Assert.Equal(tStartStopHeartbeatFlag.START, start.ResultData.StartStopHeartbeatFlag);
            Assert.Equal(tComingGoingFlag.EPC_COMING, tags.ComingGoingFlag);
            Assert.Equal(EPC1, tags.EPCList.Single().pEPC.GetEPC().Reverse());
            Assert.Equal(tResultFlag.NOERROR, stop.ResultData.ResultFlag);
            Assert.Equal(tStartStopHeartbeatFlag.STOP, RRU4DotNetEventHandler.DataASyncGetEPCsSync.StartStopHeartbeatFlag);
        }

        [Fact]
        public async Task TagMemory_ReadAfterWriteReturnsTheWrittenWords()
        {
            _fixture.Fresh().Field.AddRange(new[] { new SimulatedTag(EPC1), new SimulatedTag(EPC2) });
            var epc = new CEPC(EPC2.Reverse().ToArray());

            var write = await ReaderFunctions.SyncWriteDataSpecificTask(epc, 0, tTagMemoryBank.USER, 4, new ushort[] { 0xCAFE, 0xBEEF });
            var read = await ReaderFunctions.SyncReadDataSpecificTask(epc, 0, tTagMemoryBank.USER, 3, 3);

            Assert.Equal(tTagErrorCode.NOERROR, write.ResultData.EPCList.Single().enTagErrorCode);
            Assert.Equal(new ushort[] { 0, 0xCAFE, 0xBEEF }, read.ResultData.EPCList.Single().rguwData);
        }

        [Fact]
        public async Task TagMemory_ReadingPastTheBankIsAMemoryOverrun()
        {
            _fixture.Fresh().Field.Add(new SimulatedTag(EPC1, user: new ushort[4]));

            var read = await ReaderFunctions.SyncReadDataSpecificTask(new CEPC(EPC1.Reverse().ToArray()), 0, tTagMemoryBank.USER, 2, 4);

            Assert.Equal(tTagErrorCode.ERROR_MEMORY_OVERRUN, read.ResultData.EPCList.Single().enTagErrorCode);
        }

        [Fact]
        public async Task CustomCommand_AnswersTheHardwareIni_AndRebootWithDataIsAnswered()
        {
            _fixture.Fresh().HardwareIni = "[global]\nReaderSerialNumber=4711";

            var ini = await ReaderFunctions.ReaderCustomCommandTask(16161);
            var reboot = await ReaderFunctions.RebootSystemTask(new byte[] { 1 });

            Assert.Equal("[global]\nReaderSerialNumber=4711", Encoding.ASCII.GetString(ini.ResultData.Data));
            Assert.Equal(tReaderErrorCode.NOERROR, reboot.ReaderErrorCode);
            Assert.False(reboot.Timeout);
        }

        [Fact]
        public async Task NotConnected_CommandIsRefusedWithItsErrorCode()
        {
            _fixture.Fresh().DisconnectReader();

            var result = await ReaderFunctions.GetModeTask();

            Assert.Equal(tReaderErrorCode.NOVALIDHANDLE, result.ReaderErrorCode);
            Assert.False(result.Timeout);
        }

        [Fact]
        public async Task UnansweredCommand_TimesOut()
        {
            _fixture.Fresh().Unanswered.Add(nameof(CRRU4.GetTemperature));
            ReaderFunctions.SetTimeout(200);
            try
            {
                var result = await ReaderFunctions.GetTemperatureTask();

                Assert.Equal(tReaderErrorCode.NOERROR, result.ReaderErrorCode);
                Assert.True(result.Timeout);
            }
            finally
            {
                ReaderFunctions.SetTimeout(5000);
            }
        }

        [Fact]
        public async Task Search_AFoundReaderBringsItsNameInterfaceAddressesAndReachabilityToThePick()
        {
            CRRU4.FoundReaders.Add(new tFoundReaderIP
            {
                rgubMACAddress = new byte[] { 0x00, 0x17, 0x9E, 0x01, 0x02, 0x03 }, sHostname = "RRU4-4711", sInterface = "eth0",
                rgubIPAddr = IPAddress.Loopback.GetAddressBytes(), rgubIPv6Addr1 = IPAddress.IPv6Loopback.GetAddressBytes(), enIPv6Connectable1 = tConnectable.CantReach,
            });
            var found = new TaskCompletionSource<SearchForReaderClass>();
            // as FlyoutSearchForReaderViewModel.ResultHandlerFoundReaderIP: each found reader becomes a SearchForReaderClass, whose fields picking it hands on
            CRRU4.SetResultHandlerFoundReaderIP(c => found.TrySetResult(new SearchForReaderClass(c, null, null, null)));
            try
            {
                CRRU4.StartSearchReaderIP();
                var reader = await found.Task.WaitAsync(TimeSpan.FromSeconds(5));

                Assert.Equal(("RRU4-4711", "eth0", "00:17:9E:01:02:03"), (reader.Hostname, reader.Interface, reader.MACAddressAsString));
                Assert.Equal(("127.0.0.1", "::1", null), (reader.IPAddrAsString, reader.IPv6Addr1AsString, reader.IPv6Addr2AsString));
                Assert.Equal(tConnectable.CantReach, reader.IPv6Connectable_1);
                Assert.NotEqual(tConnectable.CantReach, reader.Connectable);
            }
            finally
            {
                CRRU4.StopSearchReaderIP();
                CRRU4.SetResultHandlerFoundReaderIP(null);
                CRRU4.FoundReaders.Clear();
            }
        }
    }
}
