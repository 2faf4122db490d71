using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Caliburn.Micro;
using MahApps.Metro.Controls;
using ReaderStartV3.Interfaces;

namespace ReaderStartV3.Caliburn
{
    /// <summary>
    /// Shows a dialog view model's view (ReaderStartV3.Views.XxxView) in a modal window, activates the view model while the window is open
    /// and returns the result the view model closes with
    /// </summary>
    internal class DialogManager : IDialogManager
    {
        public DialogManager(IEventAggregator eventAggregator)
        {
        }

        public async Task<T> ShowDialogAsync<T>(DialogViewModel<T> viewModel, MetroWindow parent = null, bool showMaximizeButton = false)
        {
            viewModel.Result = default;
            await ShowDialogAsync((DialogViewModel)viewModel, parent, showMaximizeButton);
            return viewModel.Result;
        }

        public async Task ShowDialogAsync(DialogViewModel viewModel, MetroWindow parent = null, bool showMaximizeButton = false)
        {
            var window = new MetroWindow
            {
                Content = ViewLocator.LocateForModel(viewModel, null, null),
                DataContext = viewModel,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            // the dialogs name their caption "Title"
            window.SetBinding(Window.TitleProperty, new Binding("Title"));
            window.Owner = parent ?? Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ResizeMode = showMaximizeButton ? ResizeMode.CanResize : ResizeMode.NoResize;
            window.ShowInTaskbar = false;

            // activate once the window is shown, so that a view model working in OnActivateAsync is seen busy and may close it
            window.Loaded += async (sender, e) => await ((IActivate)viewModel).ActivateAsync();
            viewModel.CloseWindow = window.Close;

            window.ShowDialog();

            viewModel.CloseWindow = null;
            await ((IDeactivate)viewModel).DeactivateAsync(true);
        }
    }
}
