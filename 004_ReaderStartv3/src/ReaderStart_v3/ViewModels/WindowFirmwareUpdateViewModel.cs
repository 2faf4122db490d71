/*
 * Lets the user pick a .tar firmware file and sends it to the connected reader, which then writes
 * the new image. Update marks the dialog busy and awaits FirmwareUpdateAsync. That method computes
 * a CRC-16 of the file, announces its length and CRC with a prepare call, streams the file in
 * blocks (8 KiB over COM, 256 KiB otherwise), then waits up to three minutes for the reader to
 * finish flashing while a one-second timer counts the progress bar down. Cancel and CloseDialog
 * pause the transfer while a confirmation box is open and may set CancelUpdate, which the loop
 * checks before each block. A ReaderDisconnected message cancels silently and closes the dialog.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ReaderStartV3.Helper;
using Caliburn.Micro;
using Effects;
using Helper;
using Microsoft.Win32;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Globals;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Exported through MEF as non-shared, so each resolve gets a fresh instance with its own
    /// flags, progress state and timer.
    /// </summary>
    [Export(typeof(WindowFirmwareUpdateViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowFirmwareUpdateViewModel : DialogViewModel, IHandle<CaliburnMessageClass>
    {
        #region private

        //----- Services

        readonly DispatcherTimer _dispatcherTimerUpdateFlash = new DispatcherTimer();
        /// <summary>
        /// Used to receive the reader-disconnected message and to publish the reboot status.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Shows the confirmation questions and the message boxes that report the final result.
        /// </summary>
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// Read once on activation to show the reader's current firmware version.
        /// </summary>
        private readonly IGlobalReader _globalReader;

        //----- Properties

        private bool _isBusy = false;
        /// <summary>
        /// Set true when an update starts and false when the flash step begins, so cancelling is
        /// offered only during prepare and transfer.
        /// </summary>
        private bool _canCancelUpdate = false;
        /// <summary>
        /// Stop request from Cancel, CloseDialog or a disconnect. The transfer loop checks it
        /// before each block, and the final report checks it first.
        /// </summary>
        private bool _cancelUpdate = false;
        /// <summary>
        /// While true, the transfer loop waits 100 ms per pass instead of sending, which holds the
        /// transfer still while a confirmation box is open.
        /// </summary>
        private bool _pauseUpdate = false;

        /// <summary>
        /// Firmware version text shown in the dialog, taken from the global reader on activation.
        /// </summary>
        private string _versionReader = null;

        private string _updateFile = null;
        /// <summary>
        /// Holds bytes sent during transfer and seconds left during flashing, measured against
        /// UpdateProgressMaximum.
        /// </summary>
        private double _updateProgress = 0d;
        /// <summary>
        /// File length in bytes during transfer and 180 during flashing.
        /// </summary>
        private double _updateProgressMaximum = 1d;
        /// <summary>
        /// Label for the progress bar. It switches to the timeout text while flashing and back to
        /// the progress text afterwards.
        /// </summary>
        private string _progressTimeout = Resources.Progress;
        private string _updateStatus = null;
        /// <summary>
        /// True only while UpdateFile names an existing file. Together with IsBusy it decides
        /// CanUpdate.
        /// </summary>
        private bool _fileValid = false;
        /// <summary>
        /// False for the whole run of FirmwareUpdateAsync, which disables Browse.
        /// </summary>
        private bool _uiEnabled = true;

        /// <summary>
        /// Suppresses every closing message box in FirmwareUpdateAsync, so no dialog is shown after
        /// the window has been closed.
        /// </summary>
        private bool _silentCancel = false;  // is set, if reader is disconnected

        /// <summary>
        /// Glow states for the Update, Cancel and Reboot buttons, used to mark success, error or a
        /// hint.
        /// </summary>
        private GlowBehavior.GlowState _updateGlowState;
        private GlowBehavior.GlowState _cancelGlowState;
        private GlowBehavior.GlowState _rebootGlowState;

        #region public

        //----- Containers
        
        public ApplicationSettings ApplicationSettings { get; }

        //----- Properties

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Events are raised only on a real change. The Can* guards derive from _isBusy, so
                // they are notified too, and Caliburn.Micro uses them to enable or disable the
                // matching buttons.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange(nameof(IsBusy));
                    NotifyOfPropertyChange(() => CanUpdate);
                    NotifyOfPropertyChange(() => CanCancel);
                    NotifyOfPropertyChange(() => CanReboot);
                    NotifyOfPropertyChange(() => CanCloseDialog);
                }
            }
        }

        /// <summary>
        /// CanCancel and CanCloseDialog both read this flag, so they are re-notified here.
        /// </summary>
        public bool CanCancelUpdate
        {
            get => _canCancelUpdate;
            set
            {
                if (_canCancelUpdate != value)
                {
                    _canCancelUpdate = value;
                    NotifyOfPropertyChange(nameof(CanCancelUpdate));
                    NotifyOfPropertyChange(() => CanCancel);
                    NotifyOfPropertyChange(() => CanCloseDialog);
                }
            }
        }
        /// <summary>
        /// Setting this flag disables Cancel and, while busy, the close button, so a second cancel
        /// request cannot be made.
        /// </summary>
        public bool CancelUpdate
        {
            get => _cancelUpdate;
            set
            {
                if (_cancelUpdate != value)
                {
                    _cancelUpdate = value;
                    NotifyOfPropertyChange(nameof(CancelUpdate));
                    NotifyOfPropertyChange(() => CanCancel);
                    NotifyOfPropertyChange(() => CanCloseDialog);
                }
            }
        }
        /// <summary>
        /// Only raises its own notification, because no guard depends on pausing.
        /// </summary>
        public bool PauseUpdate
        {
            get => _pauseUpdate;
            set
            {
                if (_pauseUpdate != value)
                {
                    _pauseUpdate = value;
                    NotifyOfPropertyChange(nameof(PauseUpdate));
                }
            }
        }

        /// <summary>
        /// Only notifies on change; set once on activation.
        /// </summary>
        public string VersionReader
        {
            get => _versionReader;
            set
            {
                if (_versionReader != value)
                {
                    _versionReader = value;
                    NotifyOfPropertyChange(nameof(VersionReader));
                }
            }
        }

        /// <summary>
        /// Re-notifies CanUpdate so the Update button follows file existence.
        /// </summary>
        public bool FileValid
        {
            get => _fileValid;
            set
            {
                if (_fileValid != value)
                {
                    _fileValid = value;
                    NotifyOfPropertyChange(nameof(FileValid));
                    NotifyOfPropertyChange(() => CanUpdate);
                }
            }
        }
        /// <summary>
        /// No equality check, so every assignment re-checks the disk. File.Exists returns false for
        /// null or empty paths, so clearing the path disables Update.
        /// </summary>
        public string UpdateFile
        {
            get => _updateFile;
            set
            {
                _updateFile = value;
                FileValid = File.Exists(_updateFile);
                NotifyOfPropertyChange(nameof(UpdateFile));
            }
        }

        /// <summary>
        /// No equality check, so the timer's per-second decrement always raises a change and the
        /// bar moves.
        /// </summary>
        public double UpdateProgress
        {
            get => _updateProgress;
            set
            {
                _updateProgress = value;
                NotifyOfPropertyChange(nameof(UpdateProgress));
            }
        }

        public double UpdateProgressMaximum
        {
            get => _updateProgressMaximum;
            set
            {
                _updateProgressMaximum = value;
                NotifyOfPropertyChange(nameof(UpdateProgressMaximum));
            }
        }

        /// <summary>
        /// Only notifies on change, so switching labels back and forth costs nothing extra.
        /// </summary>
        public string ProgressTimeout
        {
            get => _progressTimeout;
            set
            {
                if (_progressTimeout != value)
                {
                    _progressTimeout = value;
                    NotifyOfPropertyChange(nameof(ProgressTimeout));
                }
            }
        }

        /// <summary>
        /// Also passed as the text of the error box when the update fails, so the last value set
        /// here is what the user reads.
        /// </summary>
        public string UpdateStatus
        {
            get => _updateStatus;
            set
            {
                if (_updateStatus != value)
                {
                    _updateStatus = value;
                    NotifyOfPropertyChange(nameof(UpdateStatus));
                }
            }
        }

        /// <summary>
        /// Re-notifies CanBrowse so the file picker is locked during an update.
        /// </summary>
        public bool UIEnabled
        {
            get => _uiEnabled;
            set
            {
                if (_uiEnabled != value)
                {
                    _uiEnabled = value;
                    NotifyOfPropertyChange(nameof(UIEnabled));
                    NotifyOfPropertyChange(() => CanBrowse);
                }
            }
        }

        /// <summary>
        /// Set only by HandleAsync when the reader disconnects.
        /// </summary>
        public bool SilentCancel
        {
            get => _silentCancel;
            set
            {
                if (_silentCancel != value)
                {
                    _silentCancel = value;
                    NotifyOfPropertyChange(nameof(SilentCancel));

                }
            }
        }

        /// <summary>
        /// Assigned without an equality check, so setting the same state again raises another
        /// notification.
        /// </summary>
        public GlowBehavior.GlowState UpdateGlowState
        {
            get => _updateGlowState;
            set
            {
                _updateGlowState = value;
                NotifyOfPropertyChange(nameof(UpdateGlowState));
            }
        }

        /// <summary>
        /// Set to OK when the user confirms Cancel.
        /// </summary>
        public GlowBehavior.GlowState CancelGlowState
        {
            get => _cancelGlowState;
            set
            {
                _cancelGlowState = value;
                NotifyOfPropertyChange(nameof(CancelGlowState));
            }
        }

        /// <summary>
        /// Set after a reboot attempt and to Hint after a successful update.
        /// </summary>
        public GlowBehavior.GlowState RebootGlowState
        {
            get => _rebootGlowState;
            set
            {
                _rebootGlowState = value;
                NotifyOfPropertyChange(nameof(RebootGlowState));
            }
        }

        //----- Can functions

        public bool CanUpdate => !_isBusy && _fileValid;

        // ReSharper disable once UnusedMember.Global
        public async void Update()
        {
            // Pause and cancel flags are cleared before starting, so a stop request from an
            // earlier run cannot end this one at once.
            IsBusy = true;
            PauseUpdate = false;
            CancelUpdate = false;
            await FirmwareUpdateAsync();
            // Reached only after FirmwareUpdateAsync has shown its final message box, so the
            // buttons stay locked until the user has seen the result.
            IsBusy = false;
        }

        /// <summary>
        /// Example: busy, not yet cancelled and still in transfer gives true. Once flashing starts,
        /// _canCancelUpdate is false and the button disables.
        /// </summary>
        public bool CanCancel => _isBusy && !_cancelUpdate && _canCancelUpdate;
        // ReSharper disable once UnusedMember.Global
        public async void Cancel()
        {
            // Pauses the transfer loop while the question is open, so no block is sent while the
            // user decides.
            PauseUpdate = true;
            var messageBoxViewModel = new WindowMessageBoxViewModel(Properties.Resources.AreYouSureToCancelFirmwareUpdate, null, MessageBoxImage.Question);

            if (await _dialogManager.ShowDialogAsync(messageBoxViewModel) == MessageBoxResult.Yes)
            {
                // Only marks the request. The loop notices CancelUpdate before its next block and
                // then exits.
                CancelGlowState = GlowBehavior.GlowState.OK;
                CancelUpdate = true;
            }

            // Resumes the loop whatever the answer. If cancel was confirmed, the loop breaks on
            // its next pass instead of sending.
            PauseUpdate = false;
        }

        /// <summary>
        /// Rebooting is blocked while an update is running.
        /// </summary>
        public bool CanReboot => !_isBusy;
        // ReSharper disable once UnusedMember.Global
        public async void Reboot()
        {
            // Nothing is sent to the reader unless the user answers Yes.
            var messageBoxViewModel = new WindowMessageBoxViewModel(Resources.RebootReader, null, MessageBoxImage.Question);

            if (await _dialogManager.ShowDialogAsync(messageBoxViewModel) == MessageBoxResult.Yes)
            {
                bool ok = false;
                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructRebootSystem> result = await ReaderFunctions.RebootSystemTask(0);
                string info;

                // Checks run in a fixed order: transport error code, then timeout, then the
                // reader's result flag. The first one that fails supplies the message.
                // FirmwareUpdateAsync uses the same order for each reader call.
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!result.Timeout)
                    {
                        if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            ok = true;
                            info = "RebootSystem: " + Resources.Successful;
                        }
                        else
                        {
                            info = "RebootSystem: " + TranslateResultFlag.Translate(result.ResultData.ResultFlag);
                        }
                    }
                    else
                    {
                        info = "RebootSystem: " + Resources.Timeout;
                    }
                }
                else
                {
                    info = "RebootSystem: " + TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
                }

                // The status goes to other subscribers as Info on success and Error otherwise, and
                // is also shown in this dialog.
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(info, ok ? ReaderStartV3.Classes.EnumMessageType.Info : ReaderStartV3.Classes.EnumMessageType.Error));
                RebootGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
                UpdateStatus = info;
            }
        }

        /// <summary>
        /// Closable when idle, or while busy only if cancelling is still possible and not yet
        /// requested. Example: during flashing, busy with _canCancelUpdate false gives false.
        /// </summary>
        public bool CanCloseDialog => !_isBusy || (_canCancelUpdate && !_cancelUpdate);
        // ReSharper disable once UnusedMember.Global
        public async void CloseDialog()
        {
            // While busy, the close button only requests a cancel after confirmation. It does not
            // close the window; that needs a later click once the update has ended.
            if (_isBusy)
            {
                PauseUpdate = true;
                var messageBoxViewModel = new WindowMessageBoxViewModel(Properties.Resources.FirmwareUpdate, Properties.Resources.AreYouSureToCancelFirmwareUpdate, MessageBoxImage.Question);

                if (await _dialogManager.ShowDialogAsync(messageBoxViewModel) == MessageBoxResult.Yes)
                {
                    CancelUpdate = true;
                }

                PauseUpdate = false;
            }
            else
            {
                // Idle, so the dialog closes directly.
                TryClose();
            }
        }

        /// <summary>
        /// Browsing is possible only while the UI is enabled, that is, outside an update.
        /// </summary>
        public bool CanBrowse => _uiEnabled;
        // ReSharper disable once UnusedMember.Global
        public void Browse()
        {
            // Starts in the folder of the current file. With no file, GetDirectoryName(null) gives
            // null, and that becomes an empty string.
            string currentDirectory = Path.GetDirectoryName(!string.IsNullOrWhiteSpace(_updateFile) ? _updateFile : null) ?? string.Empty;
            // A folder that no longer exists is dropped, so the dialog falls back to its own
            // default folder.
            if (!Directory.Exists(currentDirectory))
            {
                currentDirectory = string.Empty;
            }

            // Only .tar files are offered.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = Resources.ReaderUpdateFile + "|*.tar",
                InitialDirectory = currentDirectory
            };

            // ShowDialog returns a nullable bool. Only an explicit true takes the chosen file, and
            // that re-runs the existence check.
            var result = openFileDialog.ShowDialog(Application.Current.MainWindow);
            if (result != null && result.Value)
            {
                UpdateFile = openFileDialog.FileName;
            }
        }

        // ReSharper disable once UnusedMember.Global
        public void ClearFirmwareUpdateFiles()
        {
            // Empties the list of recently used update files held in the application settings.
            ApplicationSettings.FirmwareUpdateFiles.Clear();
        }

        #endregion

        #endregion

        #region constructor

        /// <summary>
        /// MEF supplies all four dependencies when it creates the instance.
        /// </summary>
        [ImportingConstructor]
        public WindowFirmwareUpdateViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager, IGlobalReader globalReader, ApplicationSettings applicationSettings)
        {
            _eventAggregator = eventAggregator;
            _dialogManager = dialogManager;

            _globalReader = globalReader;

            ApplicationSettings = applicationSettings;
        }

        #endregion

        #region methods

        #region caliburn micro overrides

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Subscribing on the UI thread means HandleAsync runs there and can touch bound
            // properties and close the window.
            _eventAggregator.SubscribeOnUIThread(this);

            VersionReader = _globalReader.FirmwareVersion.AsString;

            // The tick handler is attached here and detached in OnDeactivateAsync. The timer
            // itself is started and stopped only around the flash step.
            _dispatcherTimerUpdateFlash.Interval = TimeSpan.FromSeconds(1);
            _dispatcherTimerUpdateFlash.Tick += DispatcherTimerUpdateFlashOnTick;

            return Task.CompletedTask;
        }
        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Detaching the handler and unsubscribing mirror the two registrations made on
            // activation.
            _dispatcherTimerUpdateFlash.Tick -= DispatcherTimerUpdateFlashOnTick;

            _eventAggregator.Unsubscribe(this);
            return Task.CompletedTask;
        }

        #endregion

        /// <summary>
        /// Counts the flash progress bar down by one per second from 180. Example: after 180 ticks
        /// the value reaches 0, below 1, and the timer stops itself. FirmwareUpdateAsync also stops
        /// it when the flash call returns.
        /// </summary>
        private void DispatcherTimerUpdateFlashOnTick(object sender, EventArgs eventArgs)
        {
            UpdateProgress--;
            if (UpdateProgress < 1)
            {
                _dispatcherTimerUpdateFlash.Stop();
            }
        }

        /// <summary>
        /// Does nothing when no file has been chosen. Otherwise it runs prepare, transfer and
        /// flash, and each stage runs only if the one before succeeded.
        /// </summary>
        private async Task FirmwareUpdateAsync()
        {
            if (_updateFile != null)
            {
                bool error = false;

                // Disables browsing and enables cancelling for the prepare and transfer stages.
                UIEnabled = false;
                CanCancelUpdate = true;

                // Keeps the recent-files list with the latest file on top. Example: the list [a,
                // b, c] updating c gives Move(2, 0) and [c, a, b]. A new file is inserted at the
                // top; a file already first is left alone. The list changes go through
                // Execute.OnUIThread.
                int index = ApplicationSettings.FirmwareUpdateFiles.IndexOf(_updateFile);
                if (index == -1)
                {
                    Execute.OnUIThread(() => ApplicationSettings.FirmwareUpdateFiles.Insert(0, _updateFile));
                }
                else if (index > 0)
                {
                    Execute.OnUIThread(() => ApplicationSettings.FirmwareUpdateFiles.Move(index, 0));
                }

                UpdateStatus = Resources.Preparing;
                try
                {
                    // The length is cast to uint because the prepare call and the byte counters
                    // take unsigned values.
                    FileInfo fileInfo = new FileInfo(_updateFile);

                    // Declaration
                    uint fileLength = (uint)fileInfo.Length;

                    // One stream serves both the CRC calculation and the transfer, and the using
                    // block closes it before the flash step.
                    using (FileStream fileStream = fileInfo.OpenRead())
                    {
                        // Calculating crc-16
                        ushort crc16 = await HelperClass.CRC16(fileStream);

                        // The reader receives the total length and CRC-16 before any data, so it
                        // can check the transfer itself.
                        ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructFirmwareUpdatePrepare> result = await ReaderFunctions.FirmwareUpdatePrepareTask(fileLength, crc16);
                        if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!result.Timeout)
                            {
                                if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    UpdateStatus = Resources.Preparing + ": " + Resources.Done;

                                    // A cancel confirmed while prepare was running is honoured
                                    // here, before any data is sent.
                                    if (!_cancelUpdate)
                                    {
                                        // bytesSent plus bytesLeft always equals fileLength. The
                                        // loop runs until bytesLeft is zero.
                                        uint bytesSent = 0;
                                        uint bytesLeft = fileLength;

                                        const uint blockSizeCom = 8 * 1024;                // max bytes, that can be transferred in one com operation
                                        const uint blockSizeEth = 256 * 1024;              // max bytes, that can be transferred in one ethernet operation
                                        // Example: a 600 KiB file goes as 256, 256 and 88 KiB over
                                        // Ethernet, and as 75 blocks of 8 KiB over COM.
                                        uint blockSize = ApplicationSettings.ConnectionType == EnumConnectionType.COM ? blockSizeCom : blockSizeEth;

                                        // The progress bar is measured in bytes for the transfer
                                        // stage.
                                        UpdateProgress = 0;
                                        UpdateProgressMaximum = fileLength;
                                        UpdateStatus = Resources.TransferringData;

                                        // The CRC calculation was given this same stream, so the
                                        // stream is rewound to send from the first byte.
                                        fileStream.Position = 0;

                                        // The loop ends when all bytes are sent, on the first
                                        // error, or when a cancel is seen.
                                        while (bytesLeft > 0 && !error)
                                        {
                                            // A block already being transmitted always completes;
                                            // the stop takes effect before the next block.
                                            if (_cancelUpdate)
                                            {
                                                break;
                                            }

                                            // While paused, no data is read, so the stream
                                            // position and counters stay put until the loop
                                            // resumes.
                                            if (_pauseUpdate)
                                            {
                                                await Task.Delay(100);
                                            }
                                            else
                                            {
                                                // Every block is full size except possibly the last.
                                                // Example: 88 KiB left with a 256 KiB block size
                                                // sends 88 KiB.
                                                uint bytesToSendLength = bytesLeft > blockSize ? blockSize : bytesLeft;
                                                // A new buffer of the exact block length is made
                                                // each time, so the transmit call receives exactly
                                                // the block's bytes.
                                                byte[] bytesToSend = new byte[bytesToSendLength];

                                                // A short read ends the loop as an error without a
                                                // new status text, so the last status stays visible.
                                                long bytesRead = await fileStream.ReadAsync(bytesToSend, 0, (int)bytesToSendLength);
                                                if (bytesRead == bytesToSendLength)
                                                {
                                                    // The counters move before the transmit result is
                                                    // known. On failure, error ends the loop, so the
                                                    // counters are not used again.
                                                    bytesSent += bytesToSendLength;
                                                    bytesLeft -= bytesToSendLength;

                                                    ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructFirmwareUpdateTransmitData> resultTransmitData = await ReaderFunctions.FirmwareUpdateTransmitDataTask(bytesToSend);
                                                    if (resultTransmitData.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                                    {
                                                        if (!resultTransmitData.Timeout)
                                                        {
                                                            if (resultTransmitData.ResultData.ResultFlag == tResultFlag.NOERROR)
                                                            {
                                                                // Example: a status reading 262144 of 614400 bytes
                                                                // after the first Ethernet block of a 600 KiB file.
                                                                UpdateStatus = Resources.TransferringData + ": " + string.Format(Resources.BytesSent, bytesSent, fileLength);
                                                                UpdateProgress = bytesSent;
                                                            }
                                                            else
                                                            {
                                                                error = true;
                                                                UpdateStatus = TranslateResultFlag.Translate(resultTransmitData.ResultData.ResultFlag);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            error = true;
                                                            UpdateStatus = Resources.Timeout;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        error = true;
                                                        UpdateStatus = TranslateReaderErrorCode.Translate(resultTransmitData.ReaderErrorCode);
                                                    }
                                                }
                                                else
                                                {
                                                    error = true;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the cancel came during prepare: no data was
                                        // sent and no error is recorded.
                                        UpdateStatus = Resources.FirmwareUpdateCanceled;
                                    }
                                }
                                else
                                {
                                    UpdateStatus = TranslateResultFlag.Translate(result.ResultData.ResultFlag);
                                    error = true;
                                }
                            }
                            else
                            {
                                UpdateStatus = Resources.Timeout;
                                error = true;
                            }
                        }
                        else
                        {
                            UpdateStatus = TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
                            error = true;
                        }
                    }

                    // The flash step runs only after a complete transfer with no error and no
                    // cancel.
                    if (!error)
                    {
                        // wait for flashing
                        if (!_cancelUpdate)
                        {
                            // Flashing cannot be cancelled, so CanCancel and CanCloseDialog turn
                            // false while busy.
                            CanCancelUpdate = false;
                            ProgressTimeout = Resources.Timeout;
                            // 180 seconds matches the three-minute limit passed to the flash call,
                            // so the timer's countdown shows the time left until the timeout.
                            UpdateProgressMaximum = 180;
                            UpdateProgress = 180;
                            UpdateStatus = Resources.Flashing;

                            _dispatcherTimerUpdateFlash.Start();

                            // TimeSpan.FromMinutes(3) is 180000 milliseconds, given as the time
                            // the reader may take.
                            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructFirmwareUpdateFlash> result = await ReaderFunctions.FirmwareUpdateFlashTask((int)TimeSpan.FromMinutes(3).TotalMilliseconds);
                            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                            {
                                if (!result.Timeout)
                                {
                                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                                    {
                                        UpdateStatus = Resources.FirmwareUpdateSuccessful;
                                    }
                                    else
                                    {
                                        UpdateStatus = TranslateResultFlag.Translate(result.ResultData.ResultFlag);
                                        error = true;
                                    }
                                }
                                else
                                {
                                    UpdateStatus = Resources.Timeout;
                                    error = true;
                                }
                            }
                            else
                            {
                                UpdateStatus = TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
                                error = true;
                            }

                            // Stopped after every outcome, so the countdown never outlives the
                            // flash call.
                            _dispatcherTimerUpdateFlash.Stop();
                            ProgressTimeout = Resources.Progress;
                        }
                        else
                        {
                            // A cancel that arrived during the last transfer pass skips flashing
                            // without recording an error.
                            UpdateStatus = Resources.FirmwareUpdateCanceled;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, for example from opening or reading the file, becomes the
                    // status text and then the message of the error box.
                    UpdateStatus = ex.Message;
                    error = true;
                }

                // A cancel is reported before any error. A run that was cancelled and also failed
                // shows only the cancel warning.
                if (_cancelUpdate)      // is set to true, if cancel button is clicked
                {
                    if (!_silentCancel) // is set to true, if reader is disconnected
                    {
                        var messageBoxViewModel = new WindowMessageBoxViewModel(Resources.FirmwareUpdate, Resources.CanceledByUser, MessageBoxImage.Warning);
                        await _dialogManager.ShowDialogAsync(messageBoxViewModel);
                    }

                    UpdateGlowState = GlowBehavior.GlowState.Error;
                }
                else
                {
                    // The error box repeats UpdateStatus, the text set by whichever stage failed.
                    if (error)
                    {
                        if (!_silentCancel) // is set to true, if reader is disconnected
                        {
                            var messageBoxViewModel = new WindowMessageBoxViewModel(Resources.FirmwareUpdate, UpdateStatus, MessageBoxImage.Error);
                            await _dialogManager.ShowDialogAsync(messageBoxViewModel);
                        }

                        UpdateGlowState = GlowBehavior.GlowState.Error;
                    }
                    else
                    {
                        if (!_silentCancel) // is set to true, if reader is disconnected
                        {
                            var messageBoxViewModel = new WindowMessageBoxViewModel(Resources.FirmwareUpdate, Resources.Successful + Environment.NewLine + Environment.NewLine + Resources.PleaseRebootTheReaderToApplyChanges);
                            await _dialogManager.ShowDialogAsync(messageBoxViewModel);
                        }

                        // On success the Reboot button glows as a hint, because the new firmware
                        // applies only after a reboot.
                        UpdateStatus = Resources.PleaseRebootTheReaderToApplyChanges;
                        UpdateGlowState = GlowBehavior.GlowState.OK;
                        RebootGlowState = GlowBehavior.GlowState.Hint;
                    }
                }

                // Runs after every path, including cancel and error, so the bar empties and
                // browsing is possible again.
                UpdateProgress = 0;
                UIEnabled = true;
            }
        }

        #region IHandle

        /// <summary>
        /// Only ReaderDisconnected is handled. It cancels any running update without message boxes
        /// and closes the dialog; other message types are ignored.
        /// </summary>
        public Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            if (caliburnMessage.MessageType == ReaderStartV3.Caliburn.EnumMessageType.ReaderDisconnected)
            {
                // Cancel loading
                SilentCancel = true;
                CancelUpdate = true;

                TryClose();
            }

            return Task.CompletedTask;
        }

        #endregion

        #endregion
    }
}
