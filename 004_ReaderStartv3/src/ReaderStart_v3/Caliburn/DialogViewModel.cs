using System;
using Caliburn.Micro;

namespace ReaderStartV3.Caliburn
{
    /// <summary>
    /// A screen that the DialogManager shows as a modal dialog; TryClose closes it without a result
    /// </summary>
    public class DialogViewModel : Screen
    {
        /// <summary>
        /// Closes the dialog's window; set by the DialogManager while the dialog is shown
        /// </summary>
        internal Action CloseWindow { get; set; }

        public void TryClose()
        {
            Execute.OnUIThread(() => CloseWindow?.Invoke());
        }
    }

    /// <summary>
    /// A dialog that closes with a result, which the DialogManager returns to its caller
    /// </summary>
    public class DialogViewModel<T> : DialogViewModel
    {
        internal T Result { get; set; }

        public void TryClose(T result)
        {
            Result = result;
            TryClose();
        }
    }
}
