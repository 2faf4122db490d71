/*
 * Drives the GPIO functions tab view model against the fixture's simulated reader, and checks that
 * the settings file survives a save and reload. Each GPIO test resets the reader with Fresh,
 * builds a new tab and calls one tab command. It then polls with Until until that command's glow
 * state reaches OK or Error and IsBusy is false, because the commands finish asynchronously.
 * Results are read back either from the reader's Values dictionary or from the reader itself
 * through ReaderFunctions.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Caliburn.Micro;
using Effects;
using ReaderFunctionsClass;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.ViewModels;
using RRU4DotNet;
using Xunit;
using static ReaderStartV3.Tests.ReaderFixture;

namespace ReaderStartV3.Tests
{
    /// <summary>The settings tabs that load without WPF (the GPIO functions tab) against the simulated reader, and the user's settings file.</summary>
    [Collection("Reader")]
    public class SettingsTabsTests
    {
        /// <summary>
        /// One action list entry shared by the set and disconnected tests; the first test expects
        /// exactly this byte array both stored on the reader and read back into the tab.
        /// </summary>
        private static readonly byte[] Action = { 0x10, 0x00, 0x01 };
        private readonly ReaderFixture _fixture;

        public SettingsTabsTests(ReaderFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Builds a tab wired to the fixture's GlobalReader; each call makes a new EventAggregator
        /// that only this tab and its ApplicationSettings share.
        /// </summary>
        private TabGPIOFunctionsViewModel NewGPIOTab()
        {
            var eventAggregator = new EventAggregator();
            return new TabGPIOFunctionsViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), _fixture.GlobalReader);
        }

        [Fact]
        public async Task GPIOTab_SetActionListStoresTheActionsOnTheReaderAndReadsThemBack()
        {
            var reader = _fixture.Fresh();
            var tab = NewGPIOTab();
            tab.ActionsDetail.Add(new ActionListActionClass(Action));

            tab.SetActionList();
            // The wait also needs IsBusy to be false, so the assertions see the tab after the
            // command's work ends and not just after the glow state changes.
            await Until(() => tab.GetActionListGlowState == GlowBehavior.GlowState.OK && !tab.IsBusy);

            // The reader keeps the list under a key ending in 0, as an array of byte arrays whose
            // single entry must match Action byte for byte.
            Assert.Equal(new[] { Action }, (byte[][])reader.Values["GPIOActionlist0"]);
            Assert.Equal(Action, Assert.Single(tab.ActionsDetail).CommandData);
        }

        [Fact]
        public async Task GPIOTab_AssignToRisingEdgeAssignsTheInputsRisingEdgeToTheChosenActionList()
        {
            var reader = _fixture.Fresh();
            var tab = NewGPIOTab();
            tab.Input = new GPIOInputClass(1, tConfigId.CID_SENSORSTAND_VALUE_1, tConfigId.CID_SENSORSTAND_VALUE_1_0);
            tab.ActionListAssign = GPIOActionListClass.GPIOActionList2;

            tab.AssignToRisingEdge();
            await Until(() => tab.AssignToRisingEdgeGlowState == GlowBehavior.GlowState.OK && !tab.IsBusy);

            // Choosing GPIOActionList2 must leave the byte value 2 under the input's key on the
            // reader.
            Assert.Equal((byte)2, reader.Values["GPIOInput0.1.255"]);
        }

        [Fact]
        public async Task GPIOTab_SetActionListOnADisconnectedReaderShowsTheError()
        {
            var reader = _fixture.Fresh();
            // With the reader disconnected, the command must end in the Error glow state and write
            // nothing, so the key stays absent.
            reader.DisconnectReader();
            var tab = NewGPIOTab();
            tab.ActionsDetail.Add(new ActionListActionClass(Action));

            tab.SetActionList();
            await Until(() => tab.SetActionListGlowState == GlowBehavior.GlowState.Error && !tab.IsBusy);

            Assert.False(reader.Values.ContainsKey("GPIOActionlist0"));
        }

        [Fact]
        public async Task GPIOTab_OutputOnSwitchesTheOutputOnForTheDuration_OffSwitchesItOff()
        {
            _fixture.Fresh();
            var tab = NewGPIOTab();
            tab.Output = new GPIOOutputClass(2, tConfigId.CID_SENSORSTAND_2, tConfigId.CID_GPIO2_SELECT, tConfigId.CID_GPIO2_FUNCTION, tConfigId.CID_GPIO2_VALUE_TIME, tConfigId.CID_SENSORSTAND_2_0);
            // The long duration of 60000 keeps the output on when its state is read right after
            // the command.
            tab.OutputDuration = 60000;

            tab.SetOutputOn();
            await Until(() => tab.SetOutputOnGlowState == GlowBehavior.GlowState.OK && !tab.IsBusy);
            var on = await ReaderFunctions.GPIOGetIODataTask(0);
            tab.SetOutputOff();
            await Until(() => tab.SetOutputOffGlowState == GlowBehavior.GlowState.OK && !tab.IsBusy);
            var off = await ReaderFunctions.GPIOGetIODataTask(0);

            // Output 2 appears as bit 2 of LogicOutputs (0b100 = 4); after SetOutputOff no bit is
            // set, so the value is 0.
            Assert.Equal(0b100, on.ResultData.LogicOutputs);
            Assert.Equal(0, off.ResultData.LogicOutputs);
        }

        /// <summary>The main window saves the settings when it closes; the next start loads them.</summary>
        [Fact]
        public void ApplicationSettings_TheYesNoOptionsTurnedOnAreOnAgainAtTheNextStart()
        {
            // The test writes the real user settings file, so its previous bytes are kept and put
            // back in finally; if no file existed, the one written here is deleted again.
            var file = GlobalStrings.Paths.ApplicationSettings;
            var before = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                new ApplicationSettings(new EventAggregator()) { AutoTagReadOnTabChange = true, ShowNoTagAsWarning = true }.Save();
                // A second instance built after Save has to take the saved values from the file,
                // as the next start would.
                var loaded = new ApplicationSettings(new EventAggregator());

                Assert.Equal((true, true), (loaded.AutoTagReadOnTabChange, loaded.ShowNoTagAsWarning));
            }
            finally
            {
                if (before == null) File.Delete(file);
                else File.WriteAllBytes(file, before);
            }
        }
    }
}
