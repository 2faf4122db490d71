using System.Threading.Tasks;
using MahApps.Metro.Controls;
using ReaderStartV3.Caliburn;

namespace ReaderStartV3.Interfaces
{
    /// <summary>
    /// Shows dialog view models modally over a window (the main window if none is given)
    /// </summary>
    public interface IDialogManager
    {
        Task<T> ShowDialogAsync<T>(DialogViewModel<T> viewModel, MetroWindow parent = null, bool showMaximizeButton = false);

        Task ShowDialogAsync(DialogViewModel viewModel, MetroWindow parent = null, bool showMaximizeButton = false);
    }
}
