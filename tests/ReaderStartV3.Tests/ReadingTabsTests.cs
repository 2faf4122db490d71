/*
 * Tests the reading tabs against the shared simulated reader. The tag scan and spectral scan tabs
 * are driven through their view models: Activated runs their activation as if the reader were
 * connected, Start and Stop run the scan, and Until waits for the plotted values. The direct mode
 * and RSSI LED bar tabs hold WPF types, so their tests make the same reader calls those tabs make.
 * Tags are built from two fixed EPCs, and each test fills the field after Fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>The tag scan and spectral scan tabs against the simulated reader; the direct mode and RSSI LED bar tabs hold WPF types:
    /// their reader calls.</summary>
    [Collection("Reader")]
    public class ReadingTabsTests
    {
        private static readonly ushort[] EPC1 = { 0x3034, 0x0001 };
        private static readonly ushort[] EPC2 = { 0x3034, 0x0002 };
        private readonly ReaderFixture _fixture;

        public ReadingTabsTests(ReaderFixture fixture) => _fixture = fixture;

        private async Task<T> Activated<T>(T tab) where T : IActivate
        {
            // Activation sees a connected reader; IsConnected is set back to false even if
            // activation throws, so that other tests still see the shared GlobalReader as not
            // connected.
            _fixture.GlobalReader.IsConnected = true;
            try
            {
                await tab.ActivateAsync();
            }
            finally
            {
                _fixture.GlobalReader.IsConnected = false;
            }
            return tab;
        }

        private TabTagScanViewModel TagScan()
        {
            var eventAggregator = new EventAggregator();
            return new TabTagScanViewModel(eventAggregator, new ApplicationSettings(eventAggregator), _fixture.GlobalReader);
        }

        [Fact]
        public async Task TagScan_ActivationListsTheTagsInTheFieldAndScansTheFirstInASlidingWindow()
        {
            var reader = _fixture.Fresh();
            reader.Field.AddRange(new[] { new SimulatedTag(EPC1, rssi: 180), new SimulatedTag(EPC2) });
            // With the RSSI flag set, tags carry their RSSI. The last assertion checks that the
            // scan leaves this setting as it found it.
            reader.Values["ExtendedResultFlag"] = tExtendedResultFlagMask.EXTENDED_RESULT_FLAG_RSSI;

            var tab = await Activated(TagScan());
            // The plot keeps only the last 3 points. Waiting until X reaches 6 means more points
            // were scanned than the window holds, so older ones have dropped out.
            tab.NumberOfDatapoints = 3;
            tab.Start();
            await Until(() => tab.TagScanValuesRSSI.LastOrDefault()?.X >= 6);
            tab.Stop();
            await Until(() => !tab.TagScanIsBusy);

            Assert.Equal(new[] { "3034 0001", "3034 0002" }, tab.Tags.Select(c => c.EPCAsFormattedString));
            // Activation lists both tags in field order and selects the first one for scanning.
            Assert.Same(tab.Tags[0], tab.Tag);
            Assert.Equal(3, tab.TagScanValuesRSSI.Count);
            Assert.All(tab.TagScanValuesRSSI, c => Assert.Equal(180, c.Y));
            // Consecutive points differ in X by exactly 1: for example, 4, 5 and 6 give
            // differences of 1 and 1.
            Assert.Equal(new[] { 1d, 1d }, tab.TagScanValuesRSSI.Zip(tab.TagScanValuesRSSI.Skip(1), (a, b) => b.X - a.X));
            Assert.Equal(tExtendedResultFlagMask.EXTENDED_RESULT_FLAG_RSSI, reader.Values["ExtendedResultFlag"]);
        }

        [Fact]
        public async Task TagScan_ATagThatLeftTheFieldIsPlottedAsNoRead()
        {
            var reader = _fixture.Fresh();
            reader.Field.Add(new SimulatedTag(EPC1));
            var tab = await Activated(TagScan());
            // The tag is listed at activation, then leaves the field, so every scan round gets no
            // read.
            reader.Field.Clear();

            tab.Start();
            await Until(() => tab.TagScanValuesPhase.Count >= 2);
            tab.Stop();
            await Until(() => !tab.TagScanIsBusy);

            // A round without a read is plotted at 30 for RSSI and -90 for phase.
            Assert.All(tab.TagScanValuesRSSI, c => Assert.Equal(30, c.Y));
            Assert.All(tab.TagScanValuesPhase, c => Assert.Equal(-90, c.Y));
        }

        [Fact]
        public async Task SpectralScan_SweepsTheStandardsFrequenciesOnTheChosenPortAndReturnsToNormalMode()
        {
            var reader = _fixture.Fresh();
            // Bit mask 0x05 sets bits 0 and 2, which the tab lists as ports 1 and 3.
            reader.Values["AntennaList"] = (byte)0x05;
            reader.Interferers.Add(new SimulatedInterferer { Port = 3, Frequency = 866300, Power = -45.12f });
            reader.Interferers.Add(new SimulatedInterferer { Port = 1, Frequency = 865700, Power = -30f });
            var standards = _fixture.GlobalReader.CommunicationStandards;
            // Activation takes its frequencies from the GlobalReader's standards, so only ETSI is
            // offered while it runs, and the shared list is restored right after.
            _fixture.GlobalReader.CommunicationStandards = new BindableCollection<CommunicationStandardClass> { CommunicationStandardClass.CommunicationStandardETSI };
            var eventAggregator = new EventAggregator();

            TabSpectralScanViewModel tab;
            try
            {
                tab = await Activated(new TabSpectralScanViewModel(eventAggregator, new ApplicationSettings(eventAggregator), _fixture.GlobalReader));
            }
            finally
            {
                _fixture.GlobalReader.CommunicationStandards = standards;
            }
            // Index 1 of ports 1 and 3 picks port 3, so only the interferer on port 3 is measured.
            tab.AntennaPort = tab.AntennaPorts[1];
            tab.Start();
            // Every frequency starts at NaN until it has been measured once.
            await Until(() => tab.Values.All(c => !double.IsNaN(c.Y)));
            tab.Stop();
            await Until(() => !tab.SpectralScanIsBusy);

            Assert.Equal(new[] { 1, 3 }, tab.AntennaPorts.Select(c => c.Port));
            Assert.Equal(CommunicationStandardClass.CommunicationStandardETSI.Frequencies.Select(c => (double)c.Frequency), tab.Values.Select(c => c.X));
            // Only 866300 on port 3 shows its interferer. Every other frequency, including 865700
            // whose interferer is on port 1, reads -90.
            Assert.Equal(CommunicationStandardClass.CommunicationStandardETSI.Frequencies.Select(c => c.Frequency == 866300 ? -45.12 : -90), tab.Values.Select(c => c.Y));
            Assert.Equal((byte)3, reader.Values["Antenna"]);
            Assert.Equal(tCommandFunctionMode.normal, reader.Values["Mode"]);
            // ResetMaxima is called after deactivation and must still end in OK.
            await ((IDeactivate)tab).DeactivateAsync(false);
            tab.ResetMaxima();
            Assert.Equal(Effects.GlowBehavior.GlowState.OK, tab.ResetMaximaGlowState);
        }

        [Fact]
        public async Task DirectMode_TagReadingRoundEndsWithTheTagsOfTheField()
        {
            _fixture.Fresh().Field.AddRange(new[] { new SimulatedTag(EPC1), new SimulatedTag(EPC2) });
            var tags = new List<tEPCListEntry>();

            // as TabDirectModeViewModel reads tags: StartInventory, then OpenNoninventoriedTag until it answers no more tags
            var start = await ReaderFunctions.StartInventoryTask();
            var open = await ReaderFunctions.OpenNoninventoriedTagTask(0);
            // At most 10 rounds as a guard. The loop ends at the first answer that is not NOERROR,
            // which must be NOTAG.
            for (var i = 0; i < 10 && open.ResultData.ResultFlag == tResultFlag.NOERROR; i++)
            {
                tags.AddRange(open.ResultData.EPCList);
                open = await ReaderFunctions.OpenNoninventoriedTagTask(0);
            }

            Assert.Equal(tResultFlag.NOERROR, start.ResultData.ResultFlag);
            Assert.Equal(tResultFlag.NOTAG, open.ResultData.ResultFlag);
            Assert.Equal(new[] { "3034 0001", "3034 0002" }, tags.Select(c => c.pEPC.ToString(" ")));
        }

        [Fact]
        public async Task RSSILEDBar_AllPortsFindsTheTagOnAnyPort()
        {
            _fixture.Fresh().Field.Add(new SimulatedTag(EPC1, port: 2));

            // the tab starts with "All": port and property 0
            var all = await ReaderFunctions.SyncRSSILedBarSpecificTask(new CEPC(EPC1.Reverse().ToArray()), tRSSILedBarControlFlag.RSSI_LED_BAR_CONTROL_START, 0);
            // The same tag asked for on port 1 only is answered with NOTAG.
            var port1 = await ReaderFunctions.SyncRSSILedBarSpecificTask(new CEPC(EPC1.Reverse().ToArray()), tRSSILedBarControlFlag.RSSI_LED_BAR_CONTROL_START, 1);

            Assert.Equal(tResultFlag.NOERROR, all.ResultData.ResultFlag);
            Assert.Equal(2, Assert.Single(all.ResultData.EPCList).ubPort);
            Assert.Equal(tResultFlag.NOTAG, port1.ResultData.ResultFlag);
        }
    }
}
