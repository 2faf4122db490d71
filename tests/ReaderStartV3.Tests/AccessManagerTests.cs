/*
 * Runs AppAccessManagerViewModel against a simulated reader whose Linux module holds the
 * AccessManager app. Each test builds a fresh reader and view model and calls private add or edit
 * tasks by reflection through Call. It then checks the glow state, and it checks the database
 * either through the view model or with SQL sent straight to the app through AccessManagerTask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using Effects;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Interfaces;
using ReaderStartV3.ViewModels.Apps.AccessManager;
using RRU4DotNet;
using Xunit;
using static ReaderFunctionsClass.ReaderFunctions;
using static ReaderStartV3.Tests.ReaderFixture;

namespace ReaderStartV3.Tests
{
    /// <summary>
    /// The AccessManager app on the simulated reader, through AppAccessManagerViewModel. Its add actions open a dialog
    /// (IDialogManager takes a MetroWindow, a WPF type) and then call the view model's add tasks, which the tests call.
    /// </summary>
    [Collection("Reader")]
    public class AccessManagerTests
    {
        private readonly ReaderFixture _fixture;

        public AccessManagerTests(ReaderFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Fresh gives each test a new simulated reader, so the first user group added gets Id 1.
        /// The dialog manager is null, since no test opens a dialog.
        /// </summary>
        private AppAccessManagerViewModel AccessManagerOnReader()
        {
            var reader = _fixture.Fresh();
            reader.LinuxModule = new SimulatedLinuxModule();
            reader.LinuxModule.Apps.Add(new SimulatedAccessManager());
            var eventAggregator = new EventAggregator();
            return new AppAccessManagerViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), _fixture.GlobalReader);
        }

        /// <summary>
        /// Looks up a non-public instance method by name and invokes it with one argument; the name
        /// must match a private task exactly.
        /// </summary>
        private static Task Call(AppAccessManagerViewModel viewModel, string task, object argument) =>
            (Task)typeof(AppAccessManagerViewModel).GetMethod(task, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(viewModel, new[] { argument });

        [Fact]
        public async Task UserGroupAddedIsReadBackByTheViewModel()
        {
            var viewModel = AccessManagerOnReader();

            // The name holds double quotes to check that they survive the statement Add builds and
            // come back unchanged.
            await Call(viewModel, "AddUserGroupTask", new AccessManagerUserGroupClass(-1, "Staff \"B\""));
            viewModel.RefreshUserGroup();
            // RefreshUserGroup is not awaited, so the test waits until its glow state leaves None.
            await Until(() => viewModel.RefreshUserGroupGlowState != GlowBehavior.GlowState.None);

            Assert.Equal(GlowBehavior.GlowState.OK, viewModel.AddUserGroupGlowState);
            Assert.Equal(GlowBehavior.GlowState.OK, viewModel.RefreshUserGroupGlowState);
            Assert.Equal(new[] { (1, "Staff \"B\"") }, viewModel.UserGroups.Select(c => (c.Id, c.Name)));
        }

        [Fact]
        public async Task OutputEdited_OnADatabaseOfSchema3WithoutColor_IsSaved()
        {
            var viewModel = AccessManagerOnReader();
            // Rebuilds Output without the colour column, adds one row and marks the database as
            // schema 3.
            await AccessManagerTask(EnumAccessManager.SQLTableCommand, Encoding.UTF8.GetBytes("DROP TABLE Output; CREATE TABLE Output (Id INTEGER PRIMARY KEY, Name TEXT, GPIOCard INTEGER, GPIOOutput INTEGER, Duration INTEGER); " +
                "INSERT INTO Output (Name, GPIOCard, GPIOOutput, Duration) VALUES ('Door', 0, 1, 500); UPDATE DBInfo SET Value = '3' WHERE Key = 'SchemaVersion'\0"));
            // what GetSchemaVersionTask reads from DBInfo; its SchemaVersion setter notifies a WPF Visibility
            typeof(AppAccessManagerViewModel).GetField("_schemaVersion", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(viewModel, 3);
            var card = new AccessManagerGPIOCardClass("GPIO", 0, null, new List<IKeyValue> { new AccessManagerGPIOInputClass("1", 1, false) });

            // Edits row 1 from Door with duration 500 to Gate with 300, on output 1 of card 0.
            await Call(viewModel, "EditOutputTask", new AccessManagerOutputClass(1, "Gate", card, card.Outputs[0], 300, 0));
            var select = await AccessManagerTask(EnumAccessManager.SQLTableCommand, Encoding.UTF8.GetBytes($"{AccessManagerOutputClass.Select(3)}\0"));

            Assert.Equal(GlowBehavior.GlowState.OK, viewModel.EditOutputGlowState);
            // Name, card, output and duration appear as consecutive NUL-separated cells, so the
            // update wrote all four.
            Assert.Contains("Gate\0" + "0\0" + "1\0" + "300", Encoding.UTF8.GetString(select.ResultData));
        }

        [Fact]
        public async Task FailingStatement_ReachesTheProgramAsAnError()
        {
            var viewModel = AccessManagerOnReader();
            // Refers to user group 7, which the fresh database does not have.
            var tagOfNoUserGroup = new AccessManagerTagUserGroupClass(-1, "Tag", "E200", "E280", new AccessManagerUserGroupClass(7, "none"));

            await Call(viewModel, "AddTagUserGroupTask", tagOfNoUserGroup);
            var select = await AccessManagerTask(EnumAccessManager.SQLTableCommand, Encoding.UTF8.GetBytes($"{AccessManagerTagUserGroupClass.Select}\0"));

            // The app's refusal reaches the view model as an Error glow, and the row count in the
            // first four bytes of the select is 0, so nothing was inserted.
            Assert.Equal(GlowBehavior.GlowState.Error, viewModel.AddTagUserGroupGlowState);
            Assert.Equal(0, BitConverter.ToInt32(select.ResultData, 0));
        }
    }
}
