/*
 * Runs a dialog that uploads a .tar firmware image to a reader's Linux module, shows progress and
 * timestamped status lines, and offers cancel and reboot. Update sets the busy flags and awaits
 * DoUpdate. DoUpdate sends a prepare command holding the file length and CRC, streams the file in
 * blocks through the configurator channel, then starts flashing and waits on a semaphore. That
 * semaphore is released by a reader event callback or by a three-minute watchdog timer. Cancel and
 * CloseDialog set PauseUpdate while asking the user, which stalls the transfer loop, and set the
 * cancel flag that the loop checks between blocks. A ReaderDisconnected message received while the
 * dialog is active cancels silently and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using Microsoft.Win32;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Enums;
using ReaderStartV3.Globals;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using RRU4DotNet;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// NonShared creation gives every import a fresh instance, so progress, status lines and flags
    /// start clean each time the dialog is created.
    /// </summary>
    [Export(typeof(WindowFirmwareUpdateLinuxModuleViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowFirmwareUpdateLinuxModuleViewModel : DialogViewModel, IHandle<CaliburnMessageClass>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// Supplies the version text shown in the dialog and the reader whose inter-process call
        /// starts the flash step.
        /// </summary>
        private readonly IGlobalReader _globalReader;

        /// <summary>
        /// Holds the connection type, which selects the transfer block size, and the recent update
        /// file list that DoUpdate reorders.
        /// </summary>
        public ApplicationSettings ApplicationSettings { get; }

        #region Command properties
        private bool _isBusy = false;
        /// <summary>
        /// True from the start of Update until DoUpdate returns. The setter re-notifies all four
        /// Can guards because each of them reads _isBusy.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanUpdate);
                    NotifyOfPropertyChange(() => CanCancel);
                    NotifyOfPropertyChange(() => CanReboot);
                    NotifyOfPropertyChange(() => CanCloseDialog);
                }
            }
        }

        private bool _canCancelUpdate = false;
        /// <summary>
        /// True during prepare and transfer, and set false once flashing begins, so Cancel and
        /// CloseDialog cannot interrupt the flash step.
        /// </summary>
        public bool CanCancelUpdate
        {
            get { return _canCancelUpdate; }
            set
            {
                if (_canCancelUpdate != value)
                {
                    _canCancelUpdate = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanCancel);
                    NotifyOfPropertyChange(() => CanCloseDialog);
                }
            }
        }

        private bool _cancelUpdate = false;
        /// <summary>
        /// Checked by the transfer loop before each block and again after the transfer; once true,
        /// DoUpdate skips flashing. Update resets it to false before each run.
        /// </summary>
        public bool CancelUpdate
        {
            get { return _cancelUpdate; }
            set
            {
                if (_cancelUpdate != value)
                {
                    _cancelUpdate = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanCancel);
                    NotifyOfPropertyChange(() => CanCloseDialog);
                }
            }
        }

        private bool _pauseUpdate = false;
        /// <summary>
        /// While true, the transfer loop waits in 100 ms steps instead of sending, so no block goes
        /// out while a cancel confirmation is open.
        /// </summary>
        public bool PauseUpdate
        {
            get { return _pauseUpdate; }
            set
            {
                if (_pauseUpdate != value)
                {
                    _pauseUpdate = value;
                    NotifyOfPropertyChange();
                }
            }
        }
        #endregion

        #region Version informations
        /// <summary>
        /// Joins the module firmware version and the kernel version into one display string of the
        /// form "version (Kernel: version)".
        /// </summary>
        public string LinuxModuleFirmwareVersion => _globalReader.LinuxModuleFirmwareVersion.AsString + @" (Kernel: " + _globalReader.LinuxKernelVersion.AsString + @")";
        #endregion

        #region Update
        private string _updateFile;
        private bool _fileExists;
        /// <summary>
        /// Feeds CanUpdate, so the Update command is enabled only for an existing file.
        /// </summary>
        public bool FileExists
        {
            get { return _fileExists; }
            set
            {
                if (_fileExists != value)
                {
                    _fileExists = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanUpdate);
                }
            }
        }

        /// <summary>
        /// Every assignment re-checks the path on disk; File.Exists returns false for null or empty
        /// paths, so clearing the path disables Update.
        /// </summary>
        public string UpdateFile
        {
            get { return _updateFile; }
            set
            {
                _updateFile = value;
                FileExists = File.Exists(_updateFile);
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// During transfer this counts bytes sent against a maximum of the file length. During
        /// flashing it counts down seconds from 180 toward the watchdog timeout.
        /// </summary>
        private double _updateProgress = 0;
        public double UpdateProgress
        {
            get { return _updateProgress; }
            set
            {
                _updateProgress = value;
                NotifyOfPropertyChange();
            }
        }

        private double _updateProgressMaximum = 1;
        public double UpdateProgressMaximum
        {
            get { return _updateProgressMaximum; }
            set
            {
                _updateProgressMaximum = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Cleared for the whole of DoUpdate and restored at its end.
        /// </summary>
        private bool _uiEnabled = true;
        public bool UIEnabled
        {
            get { return _uiEnabled; }
            set
            {
                if (_uiEnabled != value)
                {
                    _uiEnabled = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Label text for the progress bar; DoUpdate switches it to the timeout text while the
        /// flashing countdown runs and back afterwards.
        /// </summary>
        private string _progressTimeout = Resources.Progress;
        public string ProgressTimeout
        {
            get { return _progressTimeout; }
            set
            {
                if (_progressTimeout != value)
                {
                    _progressTimeout = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Timestamped log lines. AddStatus appends a line, and EditLastStatus overwrites the last
        /// line so running progress updates in place.
        /// </summary>
        public BindableCollection<string> Status { get; } = new BindableCollection<string>();

        public List<string> UpdateOptions { get; } = new List<string>();

        private string _updateOption = string.Empty;
        public string UpdateOption
        {
            get { return _updateOption; }
            set
            {
                if (_updateOption != value)
                {
                    _updateOption = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        private bool _silentCancel = false;
        /// <summary>
        /// When true, DoUpdate shows no result message boxes. It is set by the ReaderDisconnected
        /// handler because the dialog is closing.
        /// </summary>
        public bool SilentCancel
        {
            get { return _silentCancel; }
            set
            {
                if (_silentCancel != value)
                {
                    _silentCancel = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Update needs an idle dialog and an existing file.
        /// </summary>
        public bool CanUpdate => !_isBusy && _fileExists;

        /// <summary>
        /// The flags are reset first so that a cancel or pause left over from a previous run does
        /// not stop this one. IsBusy is cleared only after DoUpdate completes, and DoUpdate catches
        /// its own exceptions.
        /// </summary>
        public async void Update()
        {
            IsBusy = true;
            CancelUpdate = false;
            PauseUpdate = false;
            await DoUpdate();
            IsBusy = false;
        }
        #endregion

        #region Cancel
        /// <summary>
        /// Cancel is offered only while an update runs, before flashing starts, and only if it has
        /// not already been requested.
        /// </summary>
        public bool CanCancel => _isBusy && _canCancelUpdate && !_cancelUpdate;

        /// <summary>
        /// Pausing first keeps the loop from sending while the question is open. On Yes the cancel
        /// flag is set and the Cancel button glows OK. PauseUpdate is cleared on either answer, so
        /// the loop resumes and sees the flag on its next pass.
        /// </summary>
        public async void Cancel()
        {
            PauseUpdate = true;

            if (await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.AreYouSureToCancelFirmwareUpdate, null, MessageBoxImage.Question, MessageBoxButton.YesNo)) == MessageBoxResult.Yes)
            {
                _cancelUpdate = true;
                CancelGlowState = Effects.GlowBehavior.GlowState.OK;
            }

            PauseUpdate = false;
        }
        #endregion

        #region Reboot
        /// <summary>
        /// Reboot is offered only when no update is running.
        /// </summary>
        public bool CanReboot => !_isBusy;

        /// <summary>
        /// Sends the configurator Reboot command with its fixed two-byte payload after the user
        /// confirms. The result is checked in order: reader error code, then timeout, then result
        /// flag. Only full success sets the Reboot glow to OK, and every outcome logs one status
        /// line.
        /// </summary>
        public async void Reboot()
        {
            if (await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.RebootLinuxModule, null, MessageBoxImage.Question, MessageBoxButton.YesNo)) == MessageBoxResult.Yes)
            {
                ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.Reboot, new byte[] { 0x5A, 0xA5 });

                if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!appResult.Timeout)
                    {
                        if (appResult.ResultFlag == tResultFlag.NOERROR)
                        {
                            RebootGlowState = Effects.GlowBehavior.GlowState.OK;
                            AddStatus("RRU4Configurator: Reboot" + @": " + Resources.Successful);
                        }
                        else
                        {
                            RebootGlowState = Effects.GlowBehavior.GlowState.None;
                            AddStatus("RRU4Configurator: Reboot" + @": " + Helper.TranslateResultFlag.Translate(appResult.ResultFlag));
                        }
                    }
                    else
                    {
                        RebootGlowState = Effects.GlowBehavior.GlowState.None;
                        AddStatus("RRU4Configurator: Reboot" + @": " + Resources.Timeout);
                    }
                }
                else
                {
                    RebootGlowState = Effects.GlowBehavior.GlowState.None;
                    AddStatus("RRU4Configurator: Reboot" + @": " + Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode));
                }
            }
        }
        #endregion

        #region CloseDialog
        /// <summary>
        /// Closing is allowed when idle, or when busy but still cancellable and not yet canceled;
        /// during flashing CanCancelUpdate is false, so close is disabled.
        /// </summary>
        public bool CanCloseDialog => !_isBusy || (_canCancelUpdate && !_cancelUpdate);

        /// <summary>
        /// While busy, closing only asks to cancel and the dialog stays open; the user can close
        /// after DoUpdate ends. Setting CancelUpdate through the property refreshes the guards.
        /// </summary>
        public async void CloseDialog()
        {
            if (_isBusy)
            {
                PauseUpdate = true;
                if (await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.FirmwareUpdateLinuxModule, Resources.AreYouSureToCancelFirmwareUpdate, MessageBoxImage.Question, MessageBoxButton.YesNo)) == MessageBoxResult.Yes)
                    CancelUpdate = true;
                PauseUpdate = false;
            }
            else
                TryClose();
        }
        #endregion

        #region IBrowseFile
        /// <summary>
        /// GetDirectoryName(null) returns null, which becomes empty. An empty or missing folder
        /// leaves the starting location to the file dialog. ShowDialog returns a nullable bool, so
        /// only an explicit true is accepted.
        /// </summary>
        public void Browse()
        {
            string initialDirectory = Path.GetDirectoryName(string.IsNullOrWhiteSpace(_updateFile) ? null : _updateFile) ?? string.Empty;
            if (!Directory.Exists(initialDirectory))
                initialDirectory = string.Empty;

            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = Resources.ReaderUpdateFile + @"|*.tar",
                InitialDirectory = initialDirectory
            };

            if (openFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow) == true)
                UpdateFile = openFileDialog.FileName;
        }
        #endregion

        #region IClearUpdateFiles
        /// <summary>
        /// Empties the stored list of recently used update files.
        /// </summary>
        public void ClearUpdateFiles() => ApplicationSettings.FirmwareUpdateLinuxModuleFiles.Clear();
        #endregion

        #region Constructor
        /// <summary>
        /// MEF calls this private constructor and supplies all four dependencies.
        /// </summary>
        [ImportingConstructor]
        private WindowFirmwareUpdateLinuxModuleViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager, IGlobalReader globalReader, ApplicationSettings applicationSettings)
        {
            _eventAggregator = eventAggregator;
            _dialogManager = dialogManager;
            _globalReader = globalReader;

            ApplicationSettings = applicationSettings;
        }
        #endregion

        #region Property DoUpdate
        /// <summary>
        /// Both timers are replaced with new instances on each flash run, created on the dispatcher
        /// of the first instances. The first timer is the three-minute watchdog and the second is
        /// the one-second countdown.
        /// </summary>
        private DispatcherTimer _dispatcherTimer1 = new DispatcherTimer();
        private DispatcherTimer _dispatcherTimer2 = new DispatcherTimer();

        /// <summary>
        /// Runs the whole update in stages: record the file as most recent, prepare, transfer,
        /// flash, then report. Any stage that fails sets error, and later stages are skipped.
        /// lastStatus always holds the newest status text, which the error dialog shows at the end.
        /// </summary>
        private async Task DoUpdate()
        {
            string lastStatus = string.Empty;
            bool error = false;

            UIEnabled = false;
            CanCancelUpdate = true;

            // Moves the chosen path to the front of the recent list. Index 0 leaves the list as it
            // is, a higher index moves the entry, and -1 inserts it. Execute.OnUIThread marshals
            // the change to the UI thread.
            int index = ApplicationSettings.FirmwareUpdateLinuxModuleFiles.IndexOf(_updateFile);
            if (index > 0)
                Execute.OnUIThread(() => ApplicationSettings.FirmwareUpdateLinuxModuleFiles.Move(index, 0));
            else
                if (index == -1)
                Execute.OnUIThread(() => ApplicationSettings.FirmwareUpdateLinuxModuleFiles.Insert(0, _updateFile));

            try
            {
                FileInfo fileInfo = new FileInfo(_updateFile);
                // The length is cast to uint because the prepare header carries it in four bytes.
                uint fileLength = (uint)fileInfo.Length;

                using (FileStream fileStream = fileInfo.OpenRead())
                {
                    // The CRC pass reads the stream in 16384-byte chunks, which is why the
                    // position is reset to 0 before the transfer.
                    ushort crc = await global::Helper.HelperClass.CRC16(fileStream, 16384);

                    byte[] updateData = new byte[6];

                    bool prepareOK = false;

                    // The prepare payload is the length in little-endian order followed by the CRC
                    // in little-endian order. For example, a length of 0x00012345 and a CRC of
                    // 0xBEEF give 45 23 01 00 EF BE.
                    updateData[0] = Convert.ToByte(fileLength & 0xFF);
                    updateData[1] = Convert.ToByte(fileLength >> 8 & 0xFF);
                    updateData[2] = Convert.ToByte(fileLength >> 16 & 0xFF);
                    updateData[3] = Convert.ToByte(fileLength >> 24 & 0xFF);
                    updateData[4] = Convert.ToByte(crc & 0xFF);
                    updateData[5] = Convert.ToByte(crc >> 8 & 0xFF);

                    Status.Clear();

                    AddStatus(lastStatus = Resources.Preparing);

                    // Any failure here sets error, and prepareOK stays false, so no data is sent.
                    ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.FirmwareUpdatePrepare, updateData);

                    if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (!appResult.Timeout)
                        {
                            if (appResult.ResultFlag == tResultFlag.NOERROR)
                            {
                                EditLastStatus(lastStatus = Resources.Preparing + @": " + Resources.Done);

                                prepareOK = true;
                            }
                            else
                            {
                                AddStatus(lastStatus = Helper.TranslateResultFlag.Translate(appResult.ResultFlag));

                                error = true;
                            }
                        }
                        else
                        {
                            AddStatus(lastStatus = Resources.Timeout);

                            error = true;
                        }
                    }
                    else
                    {
                        AddStatus(lastStatus = Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode));

                        error = true;
                    }

                    if (prepareOK)
                    {
                        uint blockSize;

                        // Blocks are 8192 bytes over COM and 262144 bytes on other connections.
                        if (ApplicationSettings.ConnectionType == EnumConnectionType.COM)
                            blockSize = 8192;
                        else
                            blockSize = 262144;

                        uint bytesSent = 0;
                        uint bytesLeft = fileLength;

                        UpdateProgress = 0;
                        UpdateProgressMaximum = fileLength;

                        AddStatus(lastStatus = Resources.TransferringData);

                        fileStream.Position = 0;

                        // The loop ends when every byte is sent, on the first error, or on cancel.
                        // For example, 20000 bytes over COM go out as 8192, 8192 and 3616.
                        while (bytesLeft > 0 && !error && !_cancelUpdate)
                        {
                            if (_pauseUpdate)
                                await Task.Delay(100);
                            else
                            {
                                uint bytesToSendLength = bytesLeft > blockSize ? blockSize : bytesLeft;

                                byte[] bytesToSend = new byte[bytesToSendLength];
                                // A short read sets error without a new status line, so the final
                                // error dialog shows the previous status text.
                                if (bytesToSendLength == await fileStream.ReadAsync(bytesToSend, 0, (int)bytesToSendLength))
                                {
                                    bytesSent += bytesToSendLength;
                                    bytesLeft -= bytesToSendLength;

                                    appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.FirmwareUpdateTransmitData, bytesToSend);

                                    if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                    {
                                        if (!appResult.Timeout)
                                        {
                                            if (appResult.ResultFlag == tResultFlag.NOERROR)
                                            {
                                                // Overwrites the "transferring" line with the
                                                // running byte count instead of adding a line per
                                                // block.
                                                EditLastStatus(lastStatus = Resources.TransferringData + @": " + string.Format(Resources.BytesSent, bytesSent, fileLength));

                                                UpdateProgress = bytesSent;
                                            }
                                            else
                                            {
                                                error = true;

                                                AddStatus(lastStatus = Helper.TranslateResultFlag.Translate(appResult.ResultFlag));
                                            }
                                        }
                                        else
                                        {
                                            error = true;

                                            AddStatus(lastStatus = Resources.Timeout);
                                        }
                                    }
                                    else
                                    {
                                        error = true;

                                        AddStatus(lastStatus = Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode));
                                    }
                                }
                                else
                                    error = true;
                            }
                        }

                        // The "done" text is written only when the loop ended because all bytes
                        // were sent.
                        if (!error && !_cancelUpdate)
                            EditLastStatus(lastStatus = Resources.TransferringData + @": " + Resources.Done);
                    }
                }

                // Flashing runs only after a transfer with no error and no cancel. A cancel here
                // logs a canceled line instead.
                if (!error)
                {
                    if (!_cancelUpdate)
                    {
                        // The semaphore starts at zero, so WaitAsync below waits until the event
                        // callback or the watchdog releases it.
                        SemaphoreSlim semaphoreSlim = new SemaphoreSlim(0);

                        _dispatcherTimer1 = new DispatcherTimer(DispatcherPriority.Normal, _dispatcherTimer1.Dispatcher);
                        _dispatcherTimer2 = new DispatcherTimer(DispatcherPriority.Normal, _dispatcherTimer2.Dispatcher);

                        _dispatcherTimer1.Interval = TimeSpan.FromMinutes(3);
                        _dispatcherTimer2.Interval = TimeSpan.FromSeconds(1);

                        // Fires if the reader sends no output for three minutes. It marks an
                        // error, stops both timers and releases the waiting update.
                        _dispatcherTimer1.Tick += (b, c) =>
                        {
                            AddStatus(lastStatus = Resources.Timeout);

                            error = true;

                            _dispatcherTimer1.Stop();
                            _dispatcherTimer2.Stop();

                            semaphoreSlim.Release();
                        };

                        // Counts the progress bar down by one each second, so 180 shows the
                        // seconds left before the watchdog fires.
                        _dispatcherTimer2.Tick += (b, c) => --UpdateProgress;

                        // From here on the update cannot be canceled or the dialog closed.
                        CanCancelUpdate = false;

                        AddStatus(lastStatus = Resources.Flashing);

                        _dispatcherTimer1.Stop();
                        _dispatcherTimer2.Stop();

                        ProgressTimeout = Resources.Timeout;

                        UpdateProgressMaximum = 180;
                        UpdateProgress = 180;

                        _dispatcherTimer1.Start();
                        _dispatcherTimer2.Start();

                        byte[] updateOptionData = new byte[] { 0x13, 0x00 };

                        // The callback is installed before the flash command is sent. Non-empty
                        // data means progress output: it restarts the watchdog and resets the
                        // countdown to 180. Empty data with no error means completion and releases
                        // the semaphore. An error flag logs the translated flag plus any reader
                        // text with trailing NULs trimmed, then releases the semaphore.
                        RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.RRU4ConfiguratorFirmwareUpdateFlash = (RRU4DotNet.CRRU4 b, RRU4DotNet.tResultFlag resultFlag, byte[] data) =>
                        {
                            if (resultFlag == tResultFlag.NOERROR)
                            {
                                if (data.Length > 0)
                                {
                                    _dispatcherTimer1.Stop();
                                    _dispatcherTimer2.Stop();

                                    UpdateProgress = 180;

                                    _dispatcherTimer1.Start();
                                    _dispatcherTimer2.Start();

                                    // The ASCII output is split into lines. A line replaces the
                                    // last status when that status contains '%', so percentage
                                    // lines update in place. For example, with lastStatus
                                    // "Flashing", "a 10%" is appended, and a following "b 20%"
                                    // then overwrites it.
                                    foreach (string data1 in Encoding.ASCII.GetString(data).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                                    {
                                        if (lastStatus.Contains(@"%"))
                                            EditLastStatus(lastStatus = data1);
                                        else
                                            AddStatus(lastStatus = data1);
                                    }
                                }
                                else
                                {
                                    AddStatus(lastStatus = Resources.FirmwareUpdateSuccessful);

                                    semaphoreSlim.Release();
                                }
                            }
                            else
                            {
                                error = true;

                                lastStatus = Helper.TranslateResultFlag.Translate(resultFlag);

                                if (data.Length > 0)
                                    lastStatus += @" (" + Encoding.ASCII.GetString(data).TrimEnd('\0') + @")";

                                AddStatus(lastStatus);

                                semaphoreSlim.Release();
                            }
                        };

                        tReaderErrorCode readerErrorCode;
                        // The call runs on the thread pool. Only an accepted command waits for the
                        // semaphore, and a rejected one logs the reader error.
                        if ((readerErrorCode = await Task.Run(() => _globalReader.Reader.KBRPTInterProcComm((ushort)ReaderFunctions.EnumIPCClients.RRU4Configurator, updateOptionData))) == tReaderErrorCode.NOERROR)
                            await semaphoreSlim.WaitAsync();
                        else
                        {
                            AddStatus(lastStatus = Helper.TranslateReaderErrorCode.Translate(readerErrorCode));

                            error = true;
                        }

                        // The handler is removed after the wait, so later flash events from the
                        // reader no longer touch this dialog.
                        RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.RRU4ConfiguratorFirmwareUpdateFlash = null;

                        _dispatcherTimer1.Stop();
                        _dispatcherTimer2.Stop();

                        ProgressTimeout = Resources.Progress;
                    }
                    else
                        AddStatus(lastStatus = Resources.FirmwareUpdateCanceled);
                }
            }
            catch (Exception exception)
            {
                error = true;

                // File and stream exceptions are shown in their own dialog. Because error is set,
                // the error result dialog below also appears with the last status text.
                await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(exception));
            }

            // A cancel takes priority over an error when reporting. Success also logs a reboot
            // hint and makes the Reboot button glow as a warning.
            if (_cancelUpdate)
            {
                if (!_silentCancel)
                    await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.FirmwareUpdateLinuxModule, Resources.CanceledByUser, MessageBoxImage.Exclamation, MessageBoxButton.OK));

                UpdateGlowState = Effects.GlowBehavior.GlowState.None;
            }
            else
            {
                if (error)
                {
                    if (!_silentCancel)
                        await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.FirmwareUpdateLinuxModule, lastStatus, MessageBoxImage.Error, MessageBoxButton.OK));

                    UpdateGlowState = Effects.GlowBehavior.GlowState.None;
                }
                else
                {
                    if (!_silentCancel)
                        await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.FirmwareUpdateLinuxModule, Resources.Successful + Environment.NewLine + Environment.NewLine + Resources.PleaseRebootTheReaderToApplyChanges));

                    AddStatus(lastStatus = Resources.PleaseRebootTheReaderToApplyChanges);

                    UpdateGlowState = Effects.GlowBehavior.GlowState.OK;

                    RebootGlowState = Effects.GlowBehavior.GlowState.Warning;
                }
            }

            // The progress bar is reset and the UI re-enabled on every path, including cancel and
            // error.
            UpdateProgress = 0;
            UIEnabled = true;
        }
        #endregion

        #region Property AddStatus
        private void AddStatus(string status)
        {
            // "T" is the long time pattern of the resource culture, so each line starts with the
            // local clock time.
            Status.Add(DateTime.Now.ToString(@"T", Resources.Culture) + @": " + status);
        }
        #endregion

        #region EditLastStatus
        private void EditLastStatus(string status)
        {
            // The list must hold at least one line, or the index -1 throws. In DoUpdate every call
            // comes after an AddStatus.
            Status[Status.Count - 1] = DateTime.Now.ToString(@"T", Resources.Culture) + @": " + status;
        }
        #endregion

        #region Property UpdateGlowState
        /// <summary>
        /// Glow states for the Update, Cancel and Reboot buttons; setters notify on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        private Effects.GlowBehavior.GlowState _updateGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState UpdateGlowState
        {
            get { return _updateGlowState; }
            set
            {
                _updateGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        #region Property CancelGlowState
        private Effects.GlowBehavior.GlowState _cancelGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState CancelGlowState
        {
            get { return _cancelGlowState; }
            set
            {
                _cancelGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        #region Property RebootGlowState
        private Effects.GlowBehavior.GlowState _rebootGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState RebootGlowState
        {
            get { return _rebootGlowState; }
            set
            {
                _rebootGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        #region IDialogActivate
        /// <summary>
        /// Subscribes on activation and unsubscribes on deactivation, so reader messages are
        /// handled only while the dialog is active.
        /// </summary>
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            _eventAggregator.SubscribeOnUIThread(this);

            return Task.CompletedTask;
        }
        #endregion

        #region IDialogDeactivate
        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            _eventAggregator.Unsubscribe(this);

            return Task.CompletedTask;
        }
        #endregion

        #region IHandle
        /// <summary>
        /// On disconnect, the cancel is made silent, the flag stops the transfer loop at its next
        /// check, and the dialog is asked to close. Other message types are ignored.
        /// </summary>
        public Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                case EnumMessageType.ReaderDisconnected:
                    SilentCancel = true;
                    CancelUpdate = true;
                    TryClose();
                    break;
            }

            return Task.CompletedTask;
        }
        #endregion
    }
}
