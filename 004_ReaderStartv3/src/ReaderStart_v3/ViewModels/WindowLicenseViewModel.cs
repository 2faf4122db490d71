/*
 * Shows, saves and loads the reader's license key. Each action asks the reader for the key or
 * sends it one, writes a Status line, sets the glow state of its own button and publishes a
 * StatusDataClass through the event aggregator. The key text in License is filled only on request,
 * by GetLicense or by switching MoreInformation on; switching it off clears the text. Loading a
 * key from a file writes it to the reader and, on success, refreshes the shown text if it is
 * visible and publishes a LicenseKeyChangedInternal message. MaxPortPower is fixed once, when the
 * instance is built, from GlobalReader.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.OEM;
using ReaderStartV3.Properties;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using static Effects.GlowBehavior;
using static ReaderFunctionsClass.ReaderFunctions;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// NonShared gives each opening of the dialog its own status, glow states and license text.
    /// </summary>
    [Export(typeof(WindowLicenseViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowLicenseViewModel : DialogViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogManager _dialogManager;
        private readonly ApplicationSettings _applicationSettings;

        private bool _isBusy;
        private bool _moreInformation;
        private string _status;
        private string _license;
        private double _maxPortPower;
        /// <summary>
        /// Each of the four actions has its own glow state, so one button's OK or Error mark is
        /// independent of the others.
        /// </summary>
        private GlowState _saveLicenseToFileGlowState;
        private GlowState _loadLicenseFromFileGlowState;
        private GlowState _getLicenseGlowState;
        private GlowState _setLicenseGlowState;

        public OEMSettings OEMSettings { get; }
        public IGlobalReader GlobalReader { get; }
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

        public bool MoreInformation
        {
            get => _moreInformation;

            set
            {
                if (_moreInformation != value)
                {
                    _moreInformation = value;

                    // Switching on starts the fetch on a thread-pool thread and discards the task,
                    // so the setter returns at once. IsBusy and License are then set from that
                    // thread, and MoreInformation is notified before the license arrives.
                    if (_moreInformation == true)
                    {
                        _ = Task.Run(async () =>
                          {
                              IsBusy = true;
                              await GetLicenseTask();
                              IsBusy = false;
                          });
                    }
                    else
                    {
                        // Switching off only clears the shown text and makes no call to the
                        // reader.
                        License = null;
                    }

                    NotifyOfPropertyChange(() => MoreInformation);
                }
            }
        }

        public string Status
        {
            get => _status;

            set
            {
                if (_status != value)
                {
                    _status = value;
                    NotifyOfPropertyChange(() => Status);
                }
            }
        }

        public string License
        {
            get => _license;

            set
            {
                if (_license != value)
                {
                    _license = value;
                    NotifyOfPropertyChange(() => License);
                }
            }
        }

        /// <summary>
        /// MaxPortPower is assigned once, in the constructor; the setter raises a notification even
        /// when the value is unchanged.
        /// </summary>
        public double MaxPortPower
        {
            get => _maxPortPower;

            set
            {
                _maxPortPower = value;

                NotifyOfPropertyChange(() => MaxPortPower);
            }
        }

        public void CloseDialog()
        {
            TryClose();
        }

        /// <summary>
        /// Unlike the MoreInformation path, this awaits the fetch on the caller's context, with
        /// IsBusy held for the whole call.
        /// </summary>
        public async void GetLicense()
        {
            IsBusy = true;
            await GetLicenseTask();
            IsBusy = false;
        }

        public async void SaveLicenseToFile()
        {
            await SaveLicenseToFileTask();
        }

        public async void LoadLicenseFromFile()
        {
            await LoadLicenseFromFileTask();
        }

        /// <summary>
        /// This follows Caliburn.Micro's Can-prefix guard convention, so the OEM setting enables or
        /// disables the load action itself and not just the button.
        /// </summary>
        public bool CanLoadLicenseFromFile => OEMSettings.ShowWindowLicenseKey_ButtonLoadLicenseFromFile;

        public GlowState SaveLicenseToFileGlowState
        {
            get => _saveLicenseToFileGlowState;

            set
            {
                _saveLicenseToFileGlowState = value;

                NotifyOfPropertyChange(() => SaveLicenseToFileGlowState);
            }
        }

        public GlowState LoadLicenseFromFileGlowState
        {
            get => _loadLicenseFromFileGlowState;

            set
            {
                _loadLicenseFromFileGlowState = value;

                NotifyOfPropertyChange(() => LoadLicenseFromFileGlowState);
            }
        }

        public GlowState GetLicenseGlowState
        {
            get => _getLicenseGlowState;

            set
            {
                _getLicenseGlowState = value;

                NotifyOfPropertyChange(() => GetLicenseGlowState);
            }
        }

        public GlowState SetLicenseGlowState
        {
            get => _setLicenseGlowState;

            set
            {
                _setLicenseGlowState = value;

                NotifyOfPropertyChange(() => SetLicenseGlowState);
            }
        }

        [ImportingConstructor]
        private WindowLicenseViewModel(
            IGlobalReader globalReader,
            IEventAggregator eventAggregator,
            IDialogManager dialogManager,
            ApplicationSettings applicationSettings,
            OEMSettings oemSettings)
        {
            GlobalReader = globalReader;

            // A configured port power limit takes precedence. Otherwise the largest of the three
            // transmitter maximums is used; for example, 30, 33 and 31 give 33.
            if (GlobalReader.PortPowerLimit.HasValue)
            {
                MaxPortPower = GlobalReader.PortPowerLimit.Value;
            }
            else
            {
                MaxPortPower = new List<int>() { GlobalReader.Tx40MaxPortPower, GlobalReader.Tx80MaxPortPower, GlobalReader.Tx160MaxPortPower }.Max();
            }

            _eventAggregator = eventAggregator;
            _dialogManager = dialogManager;
            _applicationSettings = applicationSettings;
            OEMSettings = oemSettings;
        }

        private async Task SaveLicenseToFileTask()
        {
            // A blank or missing serial number gives the default name "Reader_Lic"; otherwise the
            // name is the serial number plus "_Lic", passed through ReplaceInvalidChars.
            string initialFileName = $"{(string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? "Reader" : GlobalReader.ReaderSerialNumber)}_Lic".ReplaceInvalidChars();

            DialogSaveFileViewModel dialogSaveFileViewModel = IoC.Get<DialogSaveFileViewModel>();
            dialogSaveFileViewModel.Filter = "License file|*.txt";
            dialogSaveFileViewModel.InitialFileName = initialFileName;
            dialogSaveFileViewModel.Title = Resources.SaveLicenseToFile;

            string file = await _dialogManager.ShowDialogAsync(dialogSaveFileViewModel);

            // A null result means the save dialog was cancelled. Nothing is fetched, and IsBusy is
            // left untouched.
            if (file != null)
            {
                IsBusy = true;

                // The key is read again from the reader instead of being taken from License. The
                // saved file therefore holds the full key text, without the trimming that
                // GetLicenseTask applies.
                ResultClass<RRU4DotNetEventHandler.StructGetLicenseKey> resultClass = await GetLicenseKeyTask();

                // Success here depends only on the error code and the timeout; unlike the load
                // path, there is no result flag to check.
                if (resultClass.ReaderErrorCode == 0)
                {
                    if (resultClass.Timeout == false)
                    {
                        try
                        {
                            // File.CreateText overwrites an existing file of the same name.
                            using (StreamWriter fileStream = File.CreateText(file))
                            {
                                await fileStream.WriteAsync(resultClass.ResultData.LicenseKey);
                                await fileStream.FlushAsync();
                            }

                            Status = Resources.SaveLicenseToFile + ": " + Resources.Successful;
                            SaveLicenseToFileGlowState = GlowState.OK;

                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Info));
                        }
                        catch (Exception exception)
                        {
                            Status = Resources.SaveLicenseToFile + ": " + exception.Message;
                            SaveLicenseToFileGlowState = GlowState.Error;

                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        Status = Resources.SaveLicenseToFile + ": " + Resources.Timeout;
                        SaveLicenseToFileGlowState = GlowState.Error;

                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Error));
                    }
                }
                else
                {
                    Status = Resources.SaveLicenseToFile + ": " + TranslateReaderErrorCode.Translate(resultClass.ReaderErrorCode);
                    SaveLicenseToFileGlowState = GlowState.Error;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Error));
                }

                IsBusy = false;
            }
        }

        private async Task LoadLicenseFromFileTask()
        {
            DialogLoadFileViewModel dialogLoadFileViewModel = IoC.Get<DialogLoadFileViewModel>();
            dialogLoadFileViewModel.Filter = "License file|*.txt";
            dialogLoadFileViewModel.Title = Resources.LoadLicenseFromFile;

            string file = await _dialogManager.ShowDialogAsync(dialogLoadFileViewModel);

            if (file != null)
            {
                // License stays null if reading the file failed, which skips the reader call
                // below. An empty file reads as "" and is still sent.
                string license = null;

                try
                {
                    using (StreamReader fileStream = File.OpenText(file))
                    {
                        license = await fileStream.ReadToEndAsync();
                    }
                }
                catch (Exception exception)
                {
                    Status = Resources.LoadLicenseFromFile + ": " + exception.Message;
                    LoadLicenseFromFileGlowState = GlowState.Error;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Error));
                }

                if (license != null)
                {
                    IsBusy = true;

                    // The whole file content is sent as it is, with no trimming or validation.
                    ResultClass<RRU4DotNetEventHandler.StructSetLicenseKey> resultClass = await SetLicenseKeyTask(license);

                    if (resultClass.ReaderErrorCode == 0)
                    {
                        if (resultClass.Timeout == false)
                        {
                            if (resultClass.ResultData.ResultFlag == 0)
                            {
                                Status = Resources.LoadLicenseFromFile + ": " + Resources.Successful;
                                LoadLicenseFromFileGlowState = GlowState.OK;

                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Info));

                                // The shown text is refreshed only if it is visible, so a hidden
                                // view does not trigger an extra reader call.
                                if (_moreInformation == true)
                                {
                                    await GetLicenseTask();
                                }

                                // Published last, after the refresh, so listeners are told about
                                // the change only once the reader has accepted the new key.
                                await _eventAggregator.PublishOnCurrentThreadAsync(new CaliburnMessageClass(ReaderStartV3.Caliburn.EnumMessageType.LicenseKeyChangedInternal, null));
                            }
                            else
                            {
                                Status = Resources.LoadLicenseFromFile + ": " + TranslateResultFlag.Translate(resultClass.ResultData.ResultFlag);
                                LoadLicenseFromFileGlowState = GlowState.Error;

                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Error));
                            }

                        }
                        else
                        {
                            Status = Resources.LoadLicenseFromFile + ": " + Resources.Timeout;
                            LoadLicenseFromFileGlowState = GlowState.Error;

                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        Status = Resources.LoadLicenseFromFile + ": " + TranslateReaderErrorCode.Translate(resultClass.ReaderErrorCode);
                        LoadLicenseFromFileGlowState = GlowState.Error;

                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Error));
                    }

                    // Reset on every reader outcome, including error code, timeout and rejected
                    // flag.
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Fetches the key, trims it and stores it in License. On any reader failure License
        /// becomes null, which also clears the text previously shown.
        /// </summary>
        private async Task GetLicenseTask()
        {
            string license = null;

            ResultClass<RRU4DotNetEventHandler.StructGetLicenseKey> resultClass = await GetLicenseKeyTask();

            if (resultClass.ReaderErrorCode == 0)
            {
                if (resultClass.Timeout == false)
                {
                    license = resultClass.ResultData.LicenseKey;

                    // Everything after the end marker is cut off. For example, "…;--- END LICENSE
                    // ---\0\0" keeps the text up to and including the marker; if the marker is
                    // missing, the key is kept whole.
                    int licenseEndIndex = license.IndexOf(";--- END LICENSE ---", StringComparison.InvariantCulture);

                    if (licenseEndIndex != -1)
                    {
                        licenseEndIndex += ";--- END LICENSE ---".Length;

                        license = license.Remove(licenseEndIndex);
                    }

                    Status = "GetLicense: " + Resources.Successful;
                    GetLicenseGlowState = GlowState.OK;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Info));
                }
                else
                {
                    Status = "GetLicense: " + Resources.Timeout;
                    GetLicenseGlowState = GlowState.Error;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Error));
                }
            }
            else
            {
                Status = "GetLicense: " + TranslateReaderErrorCode.Translate(resultClass.ReaderErrorCode);
                GetLicenseGlowState = GlowState.Error;

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Status, EnumMessageType.Error));
            }

            // Assigned on every path, so a failed fetch always replaces the earlier key with null.
            License = license;
        }
    }
}
