using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.ViewModels;
using Xunit;

namespace ReaderStartV3.Tests
{
    public class ShellTests
    {
        private class Tab : TabViewModelClass
        {
            public override string Abbreviation { get; set; }
            public override bool IsBusy { get; set; }
        }

        [Fact]
        public async Task MainWindow_ActivatesTheFirstShownTabAndMovesActivationWithTheSelection()
        {
            var hidden = new Tab { ShowTab = false };
            var first = new Tab();
            var second = new Tab();
            var eventAggregator = new EventAggregator();
            var shell = new WindowMainViewModel(eventAggregator, new ApplicationSettings(eventAggregator), new[] { hidden, first, second }, null);

            await ((IActivate)shell).ActivateAsync();
            Assert.Same(first, shell.SelectedTab);
            Assert.True(first.IsActive);

            shell.SelectedTab = second;
            await Task.Delay(50);
            Assert.False(first.IsActive);
            Assert.True(second.IsActive);
            Assert.False(hidden.IsActive);
        }

        [Fact]
        public async Task MainWindow_ShowsPublishedStatusMessagesNewestFirstAndTheTitle()
        {
            var eventAggregator = new EventAggregator();
            var shell = new WindowMainViewModel(eventAggregator, new ApplicationSettings(eventAggregator), new Tab[0], null);

            await eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("first"));
            await eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("second", Classes.EnumMessageType.Error));
            await eventAggregator.PublishOnCurrentThreadAsync(new CaliburnMessageClass(Caliburn.EnumMessageType.UpdateWindowTitle, "COM 3"));

            Assert.Equal(new[] { "second", "first" }, new[] { shell.StatusMessages[0].Message, shell.StatusMessages[1].Message });
            Assert.EndsWith(" - COM 3", shell.DisplayName);
        }
    }
}
