using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using Effects;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.ViewModels.Apps.AccessManager;
using RRU4DotNet;
using Xunit;
using static ReaderFunctionsClass.ReaderFunctions;

namespace ReaderStartV3.Tests
{
    /// <summary>
    /// The AccessManager app on the simulated reader, through AppAccessManagerViewModel. Its add actions open a dialog
    /// (IDialogManager takes a MetroWindow, a WPF type), so the adding goes through the call its add task makes.
    /// </summary>
    [Collection("Reader")]
    public class AccessManagerTests
    {
        private readonly ReaderFixture _fixture;

        public AccessManagerTests(ReaderFixture fixture) => _fixture = fixture;

        private void AccessManagerOnReader()
        {
            var reader = _fixture.Fresh();
            reader.LinuxModule = new SimulatedLinuxModule();
            reader.LinuxModule.Apps.Add(new SimulatedAccessManager());
        }

        private static Task<AppResultClass> SQLTableCommand(string command) =>
            AccessManagerTask(EnumAccessManager.SQLTableCommand, Encoding.UTF8.GetBytes($"{command}\0"));

        [Fact]
        public async Task UserGroupAddedIsReadBackByTheViewModel()
        {
            AccessManagerOnReader();
            var eventAggregator = new EventAggregator();
            var viewModel = new AppAccessManagerViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), _fixture.GlobalReader);

            await SQLTableCommand(AccessManagerUserGroupClass.Add(new AccessManagerUserGroupClass(-1, "Staff \"B\"")));
            viewModel.RefreshUserGroup();
            for (var i = 0; i < 200 && viewModel.RefreshUserGroupGlowState == GlowBehavior.GlowState.None; i++)
                await Task.Delay(25);

            Assert.Equal(GlowBehavior.GlowState.OK, viewModel.RefreshUserGroupGlowState);
            Assert.Equal(new[] { (1, "Staff \"B\"") }, viewModel.UserGroups.Select(c => (c.Id, c.Name)));
        }

        [Fact]
        public async Task FailingStatement_ReachesTheProgramAsAnError()
        {
            AccessManagerOnReader();
            var tagOfNoUserGroup = new AccessManagerTagUserGroupClass(-1, "Tag", "E200", "E280", new AccessManagerUserGroupClass(7, "none"));

            var add = await SQLTableCommand(AccessManagerTagUserGroupClass.Add(tagOfNoUserGroup));
            var select = await SQLTableCommand(AccessManagerTagUserGroupClass.Select);

            Assert.Equal(tResultFlag.NONSPECIFIC, add.ResultFlag);
            Assert.Contains("FOREIGN KEY", Encoding.UTF8.GetString(add.ResultData));
            Assert.Equal(0, BitConverter.ToInt32(select.ResultData, 0));
        }
    }
}
