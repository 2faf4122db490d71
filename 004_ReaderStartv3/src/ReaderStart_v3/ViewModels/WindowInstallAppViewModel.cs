/*
 * Copies a file to the reader block by block and then has the reader flash it, showing transfer
 * progress and then a countdown, and closes the dialog with an (Error, Info) pair. Activation runs
 * InstallAppTask, so Filename must be set before the dialog is shown. The transfer loop polls the
 * shared _pauseInstallation and _cancel flags, which CancelInstallApp sets from the UI while a
 * block transfer is awaited. The flash step runs only if every block was accepted, cannot be
 * cancelled, and drives its countdown from a DispatcherTimer. A confirmed cancel replaces any
 * other outcome in the returned pair.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using static ReaderFunctionsClass.ReaderFunctions;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import a fresh instance, so progress and cancel flags do not
    /// carry over between installs.
    /// </summary>
    [Export(typeof(WindowInstallAppViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowInstallAppViewModel : DialogViewModel<(bool Error, string Info)>
    {
        private readonly IDialogManager _dialogManager;
        private readonly ApplicationSettings _applicationSettings;

        private bool _isBusy;
        private bool _pauseInstallation;
        private bool _canCancel;
        private bool _cancel;
        private string _filename;

        private string _progressOrTimeout = Resources.Progress;
        private double _progressValue;
        private double _progressValueMaximum;

        public bool IsBusy
        {
            get => _isBusy;

            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;

                    NotifyOfPropertyChange(() => IsBusy);
                }
            }
        }

        public bool PauseInstallation
        {
            get => _pauseInstallation;

            set
            {
                if (_pauseInstallation != value)
                {
                    _pauseInstallation = value;

                    NotifyOfPropertyChange(() => PauseInstallation);
                }
            }
        }

        public bool CanCancel
        {
            get => _canCancel;

            set
            {
                if (_canCancel != value)
                {
                    _canCancel = value;

                    NotifyOfPropertyChange(() => CanCancel);
                    // CanCancelInstallApp is derived from both _canCancel and _cancel, so a change
                    // to either must also raise its notification, or the cancel button keeps a
                    // stale enabled state.
                    NotifyOfPropertyChange(() => CanCancelInstallApp);
                }
            }
        }

        public bool Cancel
        {
            get => _cancel;

            set
            {
                if (_cancel != value)
                {
                    _cancel = value;

                    NotifyOfPropertyChange(() => Cancel);
                    NotifyOfPropertyChange(() => CanCancelInstallApp);
                }
            }
        }

        public string Filename
        {
            get => _filename;

            set
            {
                if (_filename != value)
                {
                    _filename = value;

                    NotifyOfPropertyChange(() => Filename);
                }
            }
        }

        public string ProgressOrTimeout
        {
            get => _progressOrTimeout;

            set
            {
                if (_progressOrTimeout != value)
                {
                    _progressOrTimeout = value;

                    NotifyOfPropertyChange(() => ProgressOrTimeout);
                }
            }
        }

        /// <summary>
        /// Unlike the flag properties, this setter raises a notification on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public double ProgressValue
        {
            get => _progressValue;

            set
            {
                _progressValue = value;

                NotifyOfPropertyChange(() => ProgressValue);
            }
        }

        public double ProgressValueMaximum
        {
            get => _progressValueMaximum;

            set
            {
                _progressValueMaximum = value;

                NotifyOfPropertyChange(() => ProgressValueMaximum);
            }
        }

        /// <summary>
        /// True only during the transfer phase and only until a cancel has been confirmed, so a
        /// second cancel request cannot be made.
        /// </summary>
        public bool CanCancelInstallApp => !_cancel && _canCancel;

        /// <summary>
        /// Pausing first keeps the transfer loop from sending further blocks while the confirmation
        /// box is open; answering No simply resumes the loop, and Yes makes the loop stop at its
        /// next check.
        /// </summary>
        public async void CancelInstallApp()
        {
            PauseInstallation = true;

            if (await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.AreYouSure, messageBoxImage: MessageBoxImage.Question, messageBoxButton: MessageBoxButton.YesNo)) == MessageBoxResult.Yes)
            {
                Cancel = true;
            }

            PauseInstallation = false;
        }

        /// <summary>
        /// Bound to the application dispatcher, so Tick runs on the UI thread and may set bound
        /// properties directly.
        /// </summary>
        private readonly DispatcherTimer _dispatcherTimerUpdateStatus = new DispatcherTimer(DispatcherPriority.Normal, Application.Current.Dispatcher);

        [ImportingConstructor]
        private WindowInstallAppViewModel(
            IDialogManager dialogManager,
            ApplicationSettings applicationSettings)
        {
            _dialogManager = dialogManager;
            _applicationSettings = applicationSettings;
        }

        private async Task InstallAppTask()
        {
            int blockSize;
            long dataLengthTotal = 0;
            int dataLengthSent = 0;
            string info = null;
            bool error = false;

            // COM connections send 8192-byte blocks; every other connection type sends 262144-byte
            // blocks.
            if (_applicationSettings.ConnectionType == Enums.EnumConnectionType.COM)
            {
                blockSize = 8192;
            }
            else
            {
                blockSize = 262144;
            }

            // Puts all UI state into the transfer phase: cancellable, not paused, and a 0–100
            // percentage bar.
            PauseInstallation = false;
            CanCancel = true;
            Cancel = false;
            ProgressOrTimeout = Resources.Progress;
            ProgressValueMaximum = 100;
            ProgressValue = 0;

            // Transmit data
            try
            {
                // A missing or unreadable file throws here and ends up in the catch below, so the
                // dialog closes with the exception message as Info.
                using (FileStream fileStream = new FileStream(_filename, FileMode.Open, FileAccess.Read))
                {
                    dataLengthTotal = fileStream.Length;

                    // Stops at the first failed block or after a confirmed cancel; in either case
                    // the rest of the file is not sent.
                    while (dataLengthSent < dataLengthTotal && error == false && _cancel == false)
                    {
                        // While the cancel confirmation is open the loop only waits in 100 ms
                        // steps and reads nothing.
                        if (_pauseInstallation == true)
                        {
                            await Task.Delay(100);
                        }
                        else
                        {
                            // The final block may be shorter than blockSize, so the byte count
                            // actually read is passed along with the buffer.
                            byte[] data = new byte[blockSize];
                            int dataLengthSend = await fileStream.ReadAsync(data, 0, blockSize);

                            if (dataLengthSend > 0)
                            {
                                AppResultClass appResultClass = await RRU4ConfiguratorTask(EnumRRU4Configurator.InstallAppTransmitData, data, dataLengthSend, -1);

                                // The reader error code is checked first, then the timeout, then
                                // the result flag. Any failure sets error and an Info text
                                // prefixed with the command name, which ends the loop.
                                if (appResultClass.ReaderErrorCode == 0)
                                {
                                    if (appResultClass.Timeout == false)
                                    {
                                        if (appResultClass.ResultFlag == 0)
                                        {
                                            dataLengthSent += dataLengthSend;

                                            // The bar only moves on every second full block.
                                            // Example with COM blocks and a 20000-byte file: 8192
                                            // sent gives no update, 16384 sent gives 81.9%, and
                                            // the final 20000 is not a multiple of 16384, so the
                                            // bar stays at 81.9% until the flash phase resets it.
                                            if (dataLengthSent % (2 * blockSize) == 0)
                                            {
                                                ProgressValue = (dataLengthSent * 100.0 / dataLengthTotal);
                                            }
                                        }
                                        else
                                        {
                                            error = true;
                                            info = "RRU4Configurator: InstallAppTransmitData: " + TranslateResultFlag.Translate(appResultClass.ResultFlag);

                                            if (appResultClass.ResultData?.Length > 0)
                                            {
                                                // Any detail bytes from the reader are appended as
                                                // ASCII text with trailing NUL padding removed.
                                                info += " (" + Encoding.ASCII.GetString(appResultClass.ResultData).TrimEnd('\0') + ")";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        error = true;
                                        info = "RRU4Configurator: InstallAppTransmitData: " + Resources.Timeout;
                                    }
                                }
                                else
                                {
                                    error = true;
                                    info = "RRU4Configurator: InstallAppTransmitData: " + TranslateReaderErrorCode.Translate(appResultClass.ReaderErrorCode);
                                }
                            }
                            else
                            {
                                // If a read returns no bytes, the loop waits 1 ms and tries again.
                                await Task.Delay(1);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                error = true;
                info = exception.Message;
            }

            // Flash image
            if ((_cancel == false) && (error == false))
            {
                // Allows one CommandTimeout per started mebibyte. Example: a 3,000,000-byte file
                // is 2.86 MiB, rounded up to 3, so the timeout is 3 × CommandTimeout; an empty
                // file gives 0.
                int flashTimeout = (int)Math.Ceiling(dataLengthTotal * 1.0 / (1024 * 1024)) * _applicationSettings.CommandTimeout;

                _dispatcherTimerUpdateStatus.Interval = TimeSpan.FromSeconds(1);
                // Each tick takes one second off the bar. The check against 1.0 keeps the value
                // from going below zero if the flash takes longer than the estimate.
                _dispatcherTimerUpdateStatus.Tick += (sender, e) =>
                {
                    if (_progressValue >= 1.0)
                    {
                        ProgressValue -= 1.0;
                    }
                };

                // The flash cannot be interrupted, so the cancel button is disabled before it
                // starts.
                CanCancel = false;
                ProgressOrTimeout = Resources.Timeout;
                // flashTimeout is divided by 1000 for a countdown in seconds. For example, 15000
                // gives a bar that starts full at 15 and drops by 1 each tick.
                ProgressValueMaximum = flashTimeout / 1000.0;
                ProgressValue = ProgressValueMaximum;
                _dispatcherTimerUpdateStatus.Start();
                AppResultClass appResultClass = await RRU4ConfiguratorTask(EnumRRU4Configurator.InstallAppFlash, null, 0, flashTimeout);
                // The timer is stopped as soon as the reader answers or times out, so the
                // countdown freezes at the remaining time.
                _dispatcherTimerUpdateStatus.Stop();

                if (appResultClass.ReaderErrorCode == 0)
                {
                    if (appResultClass.Timeout == false)
                    {
                        if (appResultClass.ResultFlag == 0)
                        {
                            info = "RRU4Configurator: InstallAppFlash: " + Resources.Successful;
                        }
                        else
                        {
                            error = true;
                            info = "RRU4Configurator: InstallAppFlash: " + TranslateResultFlag.Translate(appResultClass.ResultFlag);

                            if (appResultClass.ResultData?.Length > 0)
                            {
                                info += " (" + Encoding.ASCII.GetString(appResultClass.ResultData).TrimEnd('\0') + ")";
                            }
                        }
                    }
                    else
                    {
                        error = true;
                        info = "RRU4Configurator: InstallAppFlash: " + Resources.Timeout;
                    }
                }
                else
                {
                    error = true;
                    info = "RRU4Configurator: InstallAppFlash: " + TranslateReaderErrorCode.Translate(appResultClass.ReaderErrorCode);
                }
            }

            // A confirmed cancel overrides any error text set earlier, so the caller always sees
            // the cancel message in that case.
            if (_cancel == true)
            {
                error = true;
                info = Resources.CanceledByUser;
            }

            // The pair becomes the dialog result; on success Info holds the flash success message
            // and Error is false.
            TryClose((error, info));
        }

        /// <summary>
        /// Activation does not complete until the whole transfer and flash have finished and the
        /// dialog has closed itself.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await InstallAppTask();
        }
    }
}
