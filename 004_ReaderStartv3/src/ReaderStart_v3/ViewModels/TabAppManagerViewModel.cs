/*
 * Lists the apps installed on a connected reader's Linux module and manages them through
 * ReaderFunctions.RRU4ConfiguratorTask commands: list, install, start, stop, uninstall, and read
 * or write auto-start. Each public menu action follows the same pattern. It closes the pane,
 * brackets a private *Task method with IsBusy, and that method sends the command, publishes a
 * StatusDataClass, sets a glow state and often refreshes the list. GetAllAppsTask builds the
 * IAppContract list from the reader's zero-separated reply and restores the previous selection by
 * UUID. Setting App runs the app hooks in the background and rewires PropertyChanged so the Can*
 * guards follow the selected app's IsBusy.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Effects;
using Caliburn.Micro;
using Microsoft.Win32;
using Helper;
using MahApps.Metro.Controls;
using NLog;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.OEM;
using ReaderStartV3.Properties;
using RRU4DotNet;
using ReaderStartV3Contracts;
using ReaderStartV3.ViewModels.Apps.AccessManager;
using ReaderStartV3.ViewModels.Apps.TorvozoEthernet;
using ReaderStartV3.ViewModels.Apps.TagBlower;
using ReaderStartV3.ViewModels.Apps.ProfinetIO;
using ReaderStartV3.ViewModels.Apps.CrossTalk;
using ReaderStartV3.ViewModels.Apps.SJ5511;
using ReaderStartV3.ViewModels.Apps.MoBiLEAxess;
using ReaderStartV3.ViewModels.Apps.Unknown;
using System.Windows;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Exported to MEF under the base type TabViewModelClass, so it is supplied wherever the set of
    /// tab view models is imported.
    /// </summary>
    [Export(typeof(TabViewModelClass))]
    internal class TabAppManagerViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        #region private
        /// <summary>
        /// Used in both directions: it receives CaliburnMessageClass messages after the constructor
        /// subscribes, and it publishes StatusDataClass and UpdateEventClass messages from the
        /// command methods.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Shows the uninstall confirmation, the install progress window and every result or
        /// exception message box.
        /// </summary>
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// Supplies UnlockPasswordEntered for tab visibility and CommandTimeout, which is scaled by
        /// file size for the single-command install.
        /// </summary>
        private readonly ApplicationSettings _applicationSettings;



        #endregion
        #region properties

        public IGlobalReader GlobalReader { get; }
        public OEMSettings OEMSettings { get; }

        /// <summary>
        /// The setter discards any value, so the tab caption stays fixed no matter who assigns
        /// DisplayName.
        /// </summary>
        public override string DisplayName
        {
            get => "AppManager";
            set { }
        }

        bool _isBusy;
        /// <summary>
        /// Tab-level busy flag, separate from each app's own IsBusy. It raises PropertyChanged only
        /// when the value actually changes.
        /// </summary>
        public override bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public override string Abbreviation { get; set; } = Resources.AbbreviationAppManager;

        bool _showTab;
        /// <summary>
        /// Written only through UpdateShowTab, both at construction and when unlock or Linux module
        /// messages arrive.
        /// </summary>
        public sealed override bool ShowTab
        {
            get => _showTab;
            set
            {
                if (_showTab != value)
                {
                    _showTab = value;
                    NotifyOfPropertyChange();
                }
            }
        }



        List<IAppContract> _apps;
        /// <summary>
        /// The setter notifies even when the same list is assigned. GetAllAppsTask replaces the
        /// whole list, and a reader disconnect sets it to null.
        /// </summary>
        public List<IAppContract> Apps
        {
            get => _apps;
            set
            {
                _apps = value;
                NotifyOfPropertyChange();
            }
        }

        IAppContract _app;
        /// <summary>
        /// Any assignment closes the pane, even one that leaves the selection unchanged. Hooks,
        /// event wiring and guard notifications run only when the app really changes.
        /// </summary>
        public IAppContract App
        {
            get => _app;
            set
            {
                IsPaneOpen = false;

                if (!Equals(_app, value))
                {
                    // The hook delegates are bound before _app is overwritten, so the deactivate
                    // hook always targets the previously selected instance.
                    Func<Task> doOnDeactivate = null;
                    Func<Task> doOnActivate = null;
                    if (_app != null)
                        doOnDeactivate = new Func<Task>(_app.DoOnDeactivate);
                    if (value != null)
                        doOnActivate = new Func<Task>(value.DoOnActivate);
                    // Runs without being awaited, so the setter returns at once. It first
                    // refreshes the new app's IsAlive and AutoStart, then awaits the old app's
                    // DoOnDeactivate, then the new app's DoOnActivate, in that order.
                    Task.Run(async () =>
                    {
                        await CheckIsAliveAndAutoStart(value).ConfigureAwait(false);
                        if (doOnDeactivate != null)
                            await doOnDeactivate().ConfigureAwait(false);
                        if (doOnActivate != null)
                            await doOnActivate().ConfigureAwait(false);
                    });

                    // Unhooking the old app first stops its later IsBusy changes from refreshing
                    // the guards of an app that is no longer selected.
                    if (_app is PropertyChangedBase oldApp)
                        oldApp.PropertyChanged -= OnPropertyChanged;
                    _app = value;
                    if (_app is PropertyChangedBase newApp)
                        newApp.PropertyChanged += OnPropertyChanged;

                    NotifyOfPropertyChange();

                    // All four Can* guards read _app, so each must be re-evaluated after the
                    // selection changes.
                    NotifyOfPropertyChange(() => CanStartApp);
                    NotifyOfPropertyChange(() => CanStopApp);
                    NotifyOfPropertyChange(() => CanUninstallApp);
                    NotifyOfPropertyChange(() => CanSetAutoStartApp);
                }
            }
        }

        bool _isPaneOpen;
        public bool IsPaneOpen
        {
            get => _isPaneOpen;
            set
            {
                if (_isPaneOpen != value)
                {
                    _isPaneOpen = value;
                    NotifyOfPropertyChange();
                }
            }
        }
        #endregion

        /// <summary>
        /// Listens to the selected app and re-raises only the guards that depend on the app's
        /// IsBusy. CanSetAutoStartApp is left out because it checks only that an app exists.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "IsBusy")
            {
                NotifyOfPropertyChange(() => CanStartApp);
                NotifyOfPropertyChange(() => CanStopApp);
                NotifyOfPropertyChange(() => CanUninstallApp);
            }
        }

        /// <summary>
        /// Sends two UUID commands in sequence. Each payload is the UUID encoded as UTF-8 plus a
        /// terminating zero byte, passed with -1 and the app's own Timeout. A reply counts only if
        /// there is no reader error, no timeout, a NOERROR result flag and at least one data byte.
        /// Otherwise the property is set to null rather than left stale. For example, a reply of
        /// {0x01} gives true, {0x00} gives false and an empty reply gives null.
        /// </summary>
        private static async Task CheckIsAliveAndAutoStart(IAppContract appContract)
        {
            if (appContract != null)
            {
                bool? isAlive = null;
                bool? autoStart = null;

                var ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.IsAppAlive, Encoding.UTF8.GetBytes(appContract.UUID + '\0'), -1, appContract.Timeout).ConfigureAwait(false);
                if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR && !ret.Timeout && ret.ResultFlag == tResultFlag.NOERROR)
                    if (ret.ResultData != null && ret.ResultData.Length > 0)
                        isAlive = ret.ResultData[0] > 0;

                appContract.IsAlive = isAlive;

                // The auto-start query is sent whatever the outcome of the IsAppAlive query was.
                ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetAutoStartApp, Encoding.UTF8.GetBytes(appContract.UUID + '\0'), -1, appContract.Timeout).ConfigureAwait(false);
                if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR && !ret.Timeout && ret.ResultFlag == tResultFlag.NOERROR)
                    if (ret.ResultData != null && ret.ResultData.Length > 0)
                        autoStart = ret.ResultData[0] > 0;

                appContract.AutoStart = autoStart;
            }
        }

        #region methods to menu

        #region GetAllApps
        /// <summary>
        /// async void so Caliburn can bind it as a menu action. The list refresh happens between
        /// raising and clearing IsBusy.
        /// </summary>
        public async void GetAllApps()
        {
            IsPaneOpen = false;


            IsBusy = true;
            await GetAllAppsTask();
            IsBusy = false;
        }
        #endregion

        #region InstallApp
        /// <summary>
        /// The file dialog is owned by the main window. Cancel or a null result does nothing.
        /// </summary>
        public async void InstallApp()
        {
            IsPaneOpen = false;

            OpenFileDialog ofd = new OpenFileDialog();
            bool? showDialog = ofd.ShowDialog(Application.Current.MainWindow);
            if (showDialog.HasValue && showDialog.Value)
            {
                // InstallAppTask sets and clears IsBusy on its own, so IsBusy is raised here only
                // around the list refresh that follows.
                await InstallAppTask(ofd.FileName);

                IsBusy = true;
                await GetAllAppsTask();
                IsBusy = false;
            }
        }
        #endregion

        #region StartApp
        /// <summary>
        /// Caliburn guard for StartApp. _app is read once into a local, so the null check and the
        /// IsBusy read apply to the same instance even if App changes in between.
        /// </summary>
        public bool CanStartApp
        {
            get
            {
                IAppContract appContract = _app;
                return appContract != null && !appContract.IsBusy;
            }
        }

        /// <summary>
        /// Tests _app directly instead of the guard, so the action only needs a selected app once
        /// invoked.
        /// </summary>
        public async void StartApp()
        {
            IsPaneOpen = false;


            if (_app != null)
            {
                IsBusy = true;
                await StartAppTask(_app);
                IsBusy = false;
            }
        }
        #endregion

        #region StopApp
        public bool CanStopApp
        {
            get
            {
                IAppContract appContract = _app;
                return appContract != null && !appContract.IsBusy;
            }
        }

        public async void StopApp()
        {
            IsPaneOpen = false;


            if (_app != null)
            {
                IsBusy = true;
                await StopAppTask(_app);
                IsBusy = false;
            }
        }
        #endregion

        #region UninstallApp
        public bool CanUninstallApp
        {
            get
            {
                IAppContract appContract = _app;
                return appContract != null && !appContract.IsBusy;
            }
        }

        /// <summary>
        /// Proceeds only on an explicit Yes. After the uninstall attempt the list is refreshed
        /// whatever the result.
        /// </summary>
        public async void UninstallApp()
        {
            IsPaneOpen = false;


            if (_app != null)
            {
                WindowMessageBoxViewModel q = new(Resources.UninstallApp + " \"" + _app.Name + "\"?", Resources.AreYouSure, MessageBoxImage.Question, MessageBoxButton.YesNo, false);
                MessageBoxResult result = await _dialogManager.ShowDialogAsync(q);
                if (result == MessageBoxResult.Yes)
                {
                    IsBusy = true;
                    await UninstallAppTask(_app);
                    await GetAllAppsTask();
                    IsBusy = false;
                }
            }
        }
        #endregion

        #region SetAutoStartApp
        /// <summary>
        /// Unlike the other guards, this one ignores the app's IsBusy and only requires a
        /// selection.
        /// </summary>
        public bool CanSetAutoStartApp
        {
            get
            {
                return _app != null;
            }
        }

        /// <summary>
        /// Does nothing while AutoStart is unknown (null). Otherwise it sends the current AutoStart
        /// value and reads it back, so the property ends up showing what the reader reports, or
        /// null if the read fails.
        /// </summary>
        public async void SetAutoStartApp()
        {
            if (_app is { AutoStart: not null })
            {
                IsBusy = true;
                await SetAutoStartAppTask(_app, _app.AutoStart.Value);
                await GetAutoStartAppTask(_app);
                IsBusy = false;
            }
        }
        #endregion

        #region Glows
        /// <summary>
        /// Each glow state holds the last outcome, OK or Error, of its command. The setters notify
        /// on every assignment, so repeating the same state still raises PropertyChanged.
        /// </summary>
        GlowBehavior.GlowState _getAllAppsGlowState;
        public GlowBehavior.GlowState GetAllAppsGlowState
        {
            get => _getAllAppsGlowState;
            set
            {
                _getAllAppsGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        GlowBehavior.GlowState _installAppGlowState;
        public GlowBehavior.GlowState InstallAppGlowState
        {
            get => _installAppGlowState;
            set
            {
                _installAppGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        GlowBehavior.GlowState _startAppGlowState;
        public GlowBehavior.GlowState StartAppGlowState
        {
            get => _startAppGlowState;
            set
            {
                _startAppGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        GlowBehavior.GlowState _stopAppGlowState;
        public GlowBehavior.GlowState StopAppGlowState
        {
            get => _stopAppGlowState;
            set
            {
                _stopAppGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        GlowBehavior.GlowState _uninstallAppGlowState;
        public GlowBehavior.GlowState UninstallAppGlowState
        {
            get => _uninstallAppGlowState;
            set
            {
                _uninstallAppGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        #endregion

        #region Constructor
        #region Fields
        /// <summary>
        /// One-shot guard for CheckAllAppsVersionTask. It is cleared on the first check and set
        /// again on ReaderDisconnected, so versions are published once per connection.
        /// </summary>
        bool _doCheckAllAppsVersion = true;
        #endregion
        /// <summary>
        /// Subscribing with SubscribeOnUIThread makes HandleAsync run on the UI thread.
        /// UpdateShowTab is called last because it reads GlobalReader and _applicationSettings,
        /// which must already be assigned.
        /// </summary>
        [ImportingConstructor]
        public TabAppManagerViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager, ApplicationSettings applicationSettings, IGlobalReader globalReader, OEMSettings oemSettings)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.SubscribeOnUIThread(this);
            _dialogManager = dialogManager;
            _applicationSettings = applicationSettings;

            GlobalReader = globalReader;
            OEMSettings = oemSettings;

            UpdateShowTab();
        }
        #endregion

        #region Methods

        #region UpdateShowTab
        /// <summary>
        /// The tab is shown when the development flag is set, or when both the Linux module is
        /// present and the unlock password has been entered.
        /// </summary>
        void UpdateShowTab()
        {
            ShowTab = GlobalDevelopment.DevelopmentTrue || (GlobalReader.HasLinuxModule && _applicationSettings.UnlockPasswordEntered);
        }
        #endregion

        #region RRU4ConfiguratorTasks
        #region GetAllApps
        /// <summary>
        /// Saves the selected UUID, then clears App, which triggers the old app's deactivate hook.
        /// Without a Linux module no command is sent, and the method ends with an empty list and no
        /// selection.
        /// </summary>
        private async Task GetAllAppsTask()
        {
            string oldUUID = _app?.UUID;
            App = null;

            var apps = new List<IAppContract>();

            if (GlobalReader.HasLinuxModule)
            {
                var ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetAllApps);
                if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!ret.Timeout)
                    {
                        if (ret.ResultFlag == tResultFlag.NOERROR)
                        {
                            if (ret.ResultData != null && ret.ResultData.Length > 0)
                            {
                                // The reply is parsed as records of zero-terminated UTF-8 fields:
                                // uuid, name, version, then a description that is not stored. j
                                // counts the bytes still unparsed. The next record starts one byte
                                // after offsetDescription. For example, the 7 bytes "A\0B\0C\0\0"
                                // give offsetName 2, offsetVersion 4 and offsetDescription 6,
                                // which yields uuid "A", name "B" and version "C". start then
                                // becomes 7 and j becomes 7 - 7 = 0. Whenever a terminator is
                                // missing, j is set to 0 and the loop stops, keeping the records
                                // already parsed.
                                int start = 0;
                                for (int j = ret.ResultData.Length; j > 0;)
                                {
                                    int offsetUUID = start;
                                    int offsetName = Array.IndexOf(ret.ResultData, (byte)0, offsetUUID) + 1;
                                    if (offsetName != 0)
                                    {
                                        int offsetVersion = Array.IndexOf(ret.ResultData, (byte)0, offsetName) + 1;
                                        if (offsetVersion != 0)
                                        {
                                            int offsetDescription = Array.IndexOf(ret.ResultData, (byte)0, offsetVersion) + 1;
                                            if (offsetDescription != 0)
                                            {
                                                string uuid = Encoding.UTF8.GetString(ret.ResultData, offsetUUID, offsetName - offsetUUID - 1);
                                                string name = Encoding.UTF8.GetString(ret.ResultData, offsetName, offsetVersion - offsetName - 1);
                                                string version = Encoding.UTF8.GetString(ret.ResultData, offsetVersion, offsetDescription - offsetVersion - 1);

                                                IAppContract app;
#pragma warning disable IDE0010
                                                // Each known UUID string resolves its dedicated view
                                                // model from the IoC container. Any other UUID falls
                                                // back to AppUnknownViewModel.
                                                switch (uuid)
                                                {
                                                    case "EC5BD95F-1296-4F94-957F-897219748C9C":
                                                        app = IoC.Get<AppAccessManagerViewModel>();
                                                        break;
                                                    case "156EF677-B2BF-47A2-BB18-81455695A742":
                                                        app = IoC.Get<AppTorvozoEthernetViewModel>();
                                                        break;
                                                    case "786E42EE-3A8F-4FFE-BA2E-81866302BDC2":
                                                        app = IoC.Get<AppTagBlowerViewModel>();
                                                        break;
                                                    case "D93F7187-7A5B-47D1-AA1D-9B68E10445AF":
                                                        app = IoC.Get<AppProfinetIOViewModel>();
                                                        break;
                                                    case "E0D8AB77-1A0C-4605-AA46-22E538AE1451":
                                                        app = IoC.Get<AppCrossTalkViewModel>();
                                                        // Only this app type gets ForceEnableView set during
                                                        // listing.
                                                        app.ForceEnableView = true;
                                                        break;
                                                    case "BB329CD6-B256-4C32-AD43-7484F2FBAE3D":
                                                        app = IoC.Get<AppSJ5511ViewModel>();
                                                        break;
                                                    case "A58E5500-B1E0-4E1C-A0D7-D64A298AE992":
                                                        app = IoC.Get<AppMoBiLEAxessViewModel>();
                                                        break;
                                                    default:
                                                        app = IoC.Get<AppUnknownViewModel>();
                                                        break;
                                                }
#pragma warning restore IDE0010

                                                // Identity fields are written after resolution, so
                                                // every view model type carries the values the
                                                // reader reported.
                                                app.UUID = uuid;
                                                app.Name = name;
                                                app.Version = version;
                                                apps.Add(app);

                                                start = offsetDescription + 1;
                                                j -= offsetDescription - offsetUUID + 1;
                                            }
                                            else
                                                j = 0;
                                        }
                                        else
                                            j = 0;
                                    }
                                    else
                                        j = 0;
                                }
                            }

                            // Success is reported whenever the result flag is NOERROR, even when
                            // the data was empty and no app was parsed.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetAllApps: " + Resources.Successful, EnumMessageType.Info));
                            GetAllAppsGlowState = GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetAllApps: " + ret.ResultFlag.Translate(), EnumMessageType.Error));
                            GetAllAppsGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetAllApps: " + Resources.Timeout, EnumMessageType.Error));
                        GetAllAppsGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetAllApps: " + ret.ReaderErrorCode.Translate(), EnumMessageType.Error));
                    GetAllAppsGlowState = GlowBehavior.GlowState.Error;
                }

                // Sorting and the IsAppAlive loop run whether or not the list command succeeded.
                // On failure, apps is simply empty.
                apps.Sort((first, second) => string.Compare(first.Name, second.Name, StringComparison.InvariantCulture));

                foreach (IAppContract app in apps)
                {
                    // Apps are queried one at a time. On any failure only an error status is
                    // published and IsAlive keeps its previous value, unlike
                    // CheckIsAliveAndAutoStart, which sets it to null.
                    ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.IsAppAlive, Encoding.UTF8.GetBytes(app.UUID + '\0'), -1, app.Timeout);
                    if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (!ret.Timeout)
                        {
                            if (ret.ResultFlag == tResultFlag.NOERROR)
                            {
                                if (ret.ResultData != null && ret.ResultData.Length > 0)
                                {
                                    app.IsAlive = BitConverter.ToBoolean(ret.ResultData, 0);
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: IsAppAlive " + app.Name + ": " + Resources.Successful, EnumMessageType.Info));
                                }
                                else
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: IsAppAlive " + app.Name + ": " + Resources.NoData, EnumMessageType.Error));
                            }
                            else
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: IsAppAlive " + app.Name + ": " + ret.ResultFlag.Translate(), EnumMessageType.Error));
                        }
                        else
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: IsAppAlive " + app.Name + ": " + Resources.Timeout, EnumMessageType.Error));
                    }
                    else
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: IsAppAlive " + app.Name + ": " + ret.ReaderErrorCode.Translate(), EnumMessageType.Error));
                }
            }

            // The selection is restored by the saved UUID, or falls back to the first app, or
            // becomes null when the list is empty. This assignment also starts the background
            // IsAlive and AutoStart check and the activate hook.
            Apps = apps;
            App = Apps.FirstOrDefault(c => c.UUID == oldUUID) ?? Apps.FirstOrDefault();
        }
        /// <summary>
        /// Publishes one UpdateEventClass per listed app, carrying its UUID, name and version. The
        /// flag is cleared before _apps is checked, so a null list publishes nothing and the check
        /// is not retried until the next disconnect.
        /// </summary>
        private async Task CheckAllAppsVersionTask()
        {
            if (_doCheckAllAppsVersion)
            {
                _doCheckAllAppsVersion = false;
                if (_apps != null)
                    foreach (IAppContract app in _apps)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new UpdateEventClass(app.UUID, app.Name, new VersionClass(app.Version)));
                    }
            }
        }
        #endregion

        #region InstallApp
        /// <summary>
        /// First sends a 6-byte InstallAppPrepare header. If the reader accepts it, the transfer is
        /// left to WindowInstallAppViewModel. If the reader does not accept it, the whole file is
        /// sent as one InstallApp command. Both paths end with a message box, a status message and
        /// the install glow state.
        /// </summary>
        private async Task InstallAppTask(string filename)
        {
            try
            {
                bool installApp = false;

                var fi = new FileInfo(filename);
                uint fileLength = (uint)fi.Length;
                IsBusy = true;
                ushort crc;
                byte[] data;
                ReaderFunctions.AppResultClass ret;
                using (FileStream fileStream = fi.OpenRead())
                {
                    // The CRC is computed from the opened stream, and the using block closes the
                    // file before the dialog or File.ReadAllBytes opens it again.
                    crc = await HelperClass.CRC16(fileStream);
                    // Little-endian header: four length bytes, then two CRC bytes. For example,
                    // length 0x00012345 and CRC 0xABCD give 45 23 01 00 CD AB.
                    data = new byte[6];
                    data[0] = (byte)fileLength;
                    data[1] = (byte)(fileLength >> 0x8);
                    data[2] = (byte)(fileLength >> 0x10);
                    data[3] = (byte)(fileLength >> 0x18);
                    data[4] = (byte)(crc);
                    data[5] = (byte)(crc >> 0x8);
                    ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.InstallAppPrepare, data);
                    if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR && !ret.Timeout && ret.ResultFlag == tResultFlag.NOERROR)
                        installApp = true;
                }
                // IsBusy is cleared before either branch, so the busy indicator is not raised
                // while the install window is open.
                IsBusy = false;
                if (installApp)
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: InstallAppPrepare: " + Resources.Successful, EnumMessageType.Info));

                    WindowInstallAppViewModel windowInstallAppViewModel = IoC.Get<WindowInstallAppViewModel>();
                    windowInstallAppViewModel.Filename = filename;
                    
                    // The install window returns the outcome as Error and Info, and the lines that
                    // follow use these values for the message box, the status and the glow state.
                    var invalues =  await _dialogManager.ShowDialogAsync(windowInstallAppViewModel);
                    bool error = invalues.Error;
                    string info = invalues.Info;

                    WindowMessageBoxViewModel q = new(Resources.InstallApp, info, error ? MessageBoxImage.Error : MessageBoxImage.Information, MessageBoxButton.OK, false);
                    await _dialogManager.ShowDialogAsync(q);
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(info, error ? EnumMessageType.Error : EnumMessageType.Info));
                    InstallAppGlowState = error ? GlowBehavior.GlowState.Error : GlowBehavior.GlowState.OK;
                }
                else
                {
                    IsBusy = true;
                    byte[] appsbin = File.ReadAllBytes(filename);
                    // The timeout grows with each started MiB. For example, 2,621,440 bytes is 2.5
                    // MiB, which rounds up to 3, giving 3 × CommandTimeout. A 0-byte file gives a
                    // factor of 0.
                    var timeoutFactor = (int)Math.Ceiling(appsbin.Length / 1048576D);
                    ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.InstallApp, appsbin, -1, timeoutFactor * _applicationSettings.CommandTimeout);
                    bool error;
                    string info;
                    if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (!ret.Timeout)
                        {
                            if (ret.ResultFlag == tResultFlag.NOERROR)
                            {
                                error = false;
                                info = Resources.Successful;
                            }
                            else
                            {
                                error = true;
                                info = ret.ResultFlag.Translate();
                                // On a failing result flag, any reply bytes are decoded as ASCII
                                // with trailing zero bytes trimmed, then appended in parentheses
                                // to the translated flag.
                                if (ret.ResultData != null && ret.ResultData.Length > 0)
                                    info += " (" + Encoding.ASCII.GetString(ret.ResultData).TrimEnd('\0') + ")";
                            }
                        }
                        else
                        {
                            error = true;
                            info = Resources.Timeout;
                        }
                    }
                    else
                    {
                        error = true;
                        info = ret.ReaderErrorCode.Translate();
                    }
                    IsBusy = false;
                    WindowMessageBoxViewModel q = new(Resources.InstallApp, info, error ? MessageBoxImage.Error : MessageBoxImage.Information, MessageBoxButton.OK, false);
                    await _dialogManager.ShowDialogAsync(q);
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: InstallApp: " + info, error ? EnumMessageType.Error : EnumMessageType.Info));
                    InstallAppGlowState = error ? GlowBehavior.GlowState.Error : GlowBehavior.GlowState.OK;
                }
            }
            catch (Exception exception)
            {
                IsBusy = false;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(exception.Message, EnumMessageType.Error));
                WindowMessageBoxViewModel q = new(exception);
                await _dialogManager.ShowDialogAsync(q);
                InstallAppGlowState = GlowBehavior.GlowState.Error;
            }
        }
        #endregion

        #region StartApp
        /// <summary>
        /// ok becomes true only when the reader reports no error, no timeout and a NOERROR flag.
        /// Only then is IsAlive re-queried (set to null on any failure) and the app's DoAfterStart
        /// hook awaited.
        /// </summary>
        private async Task StartAppTask(IAppContract appContract)
        {
            bool ok = false;
            var ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.StartApp, Encoding.UTF8.GetBytes(appContract.UUID + '\0'), -1, appContract.Timeout);
            if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!ret.Timeout)
                {
                    if (ret.ResultFlag == tResultFlag.NOERROR)
                    {
                        ok = true;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: StartApp: " + appContract.Name + ": " + Resources.Successful, EnumMessageType.Info));
                        StartAppGlowState = GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: StartApp: " + appContract.Name + ": " + ret.ResultFlag.Translate(), EnumMessageType.Error));
                        StartAppGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: StartApp: " + appContract.Name + ": " + Resources.Timeout, EnumMessageType.Error));
                    StartAppGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: StartApp: " + appContract.Name + ": " + ret.ReaderErrorCode.Translate(), EnumMessageType.Error));
                StartAppGlowState = GlowBehavior.GlowState.Error;
            }
            if (ok)
            {
                ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.IsAppAlive, Encoding.UTF8.GetBytes(appContract.UUID + '\0'), -1, appContract.Timeout);
                // BitConverter.ToBoolean reads the first byte and treats any nonzero value as
                // true, the same rule the byte comparisons elsewhere use.
                if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR && !ret.Timeout && ret.ResultFlag == tResultFlag.NOERROR && ret.ResultData != null && ret.ResultData.Length > 0)
                    appContract.IsAlive = BitConverter.ToBoolean(ret.ResultData, 0);
                else
                    appContract.IsAlive = null;
                await appContract.DoAfterStart();
            }
        }
        #endregion

        #region StopApp
        /// <summary>
        /// DoBeforeStop is awaited before the stop command is sent, even if the command then fails.
        /// DoAfterStop runs only after a successful stop and the IsAlive refresh.
        /// </summary>
        private async Task StopAppTask(IAppContract appContract)
        {
            bool ok = false;
            await appContract.DoBeforeStop();
            var ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.StopApp, Encoding.UTF8.GetBytes(appContract.UUID + '\0'), -1, appContract.Timeout);
            if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!ret.Timeout)
                {
                    if (ret.ResultFlag == tResultFlag.NOERROR)
                    {
                        ok = true;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: StopApp: " + appContract.Name + ": " + Resources.Successful, EnumMessageType.Info));
                        StopAppGlowState = GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: StopApp: " + appContract.Name + ": " + ret.ResultFlag.Translate(), EnumMessageType.Error));
                        StopAppGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: StopApp: " + appContract.Name + ": " + Resources.Timeout, EnumMessageType.Error));
                    StopAppGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: StopApp: " + appContract.Name + ": " + ret.ReaderErrorCode.Translate(), EnumMessageType.Error));
                StopAppGlowState = GlowBehavior.GlowState.Error;
            }
            if (ok)
            {
                ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.IsAppAlive, Encoding.UTF8.GetBytes(appContract.UUID + '\0'), -1, appContract.Timeout);
                if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR && !ret.Timeout && ret.ResultFlag == tResultFlag.NOERROR && ret.ResultData != null && ret.ResultData.Length > 0)
                    appContract.IsAlive = BitConverter.ToBoolean(ret.ResultData, 0);
                else
                    appContract.IsAlive = null;
                await appContract.DoAfterStop();
            }
        }
        #endregion

        #region UninstallApp
        /// <summary>
        /// A successful uninstall clears App, which starts the removed app's deactivate hook. The
        /// message box is shown before the status is published, so the status appears only after
        /// the user closes the box.
        /// </summary>
        private async Task UninstallAppTask(IAppContract appContract)
        {
            var ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.UninstallApp, Encoding.UTF8.GetBytes(appContract.UUID + '\0'), -1, appContract.Timeout);
            bool error;
            string info;
            if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!ret.Timeout)
                {
                    if (ret.ResultFlag == tResultFlag.NOERROR)
                    {
                        info = "RRU4Configurator: UninstallApp: " + appContract.Name + ": " + Resources.Successful;
                        error = false;
                        App = null;
                    }
                    else
                    {
                        info = "RRU4Configurator: UninstallApp: " + appContract.Name + ": " + ret.ResultFlag.Translate();
                        error = true;
                    }
                }
                else
                {
                    info = "RRU4Configurator: UninstallApp: " + appContract.Name + ": " + Resources.Timeout;
                    error = true;
                }
            }
            else
            {
                info = "RRU4Configurator: UninstallApp: " + appContract.Name + ": " + ret.ReaderErrorCode.Translate();
                error = true;
            }
            WindowMessageBoxViewModel q = new(Resources.UninstallApp, info, error ? MessageBoxImage.Error : MessageBoxImage.Information, MessageBoxButton.OK, false);
            await _dialogManager.ShowDialogAsync(q);
            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(info, error ? EnumMessageType.Error : EnumMessageType.Info));
            UninstallAppGlowState = error ? GlowBehavior.GlowState.Error : GlowBehavior.GlowState.OK;
        }
        #endregion

        #region GetAutoStartApp
        /// <summary>
        /// Every failure path leaves autoStart null and publishes an error. On success, a nonzero
        /// first byte means true.
        /// </summary>
        private async Task GetAutoStartAppTask(IAppContract appContract)
        {
            bool? autoStart = null;

            var ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetAutoStartApp, Encoding.UTF8.GetBytes(appContract.UUID + '\0'), -1, appContract.Timeout);
            if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!ret.Timeout)
                {
                    if (ret.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (ret.ResultData != null && ret.ResultData.Length > 0)
                        {
                            autoStart = ret.ResultData[0] > 0;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetAutoStartApp: " + appContract.Name + ": " + Resources.Successful, EnumMessageType.Info));
                        }
                        else
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetAutoStartApp " + appContract.Name + ": " + Resources.NoData, EnumMessageType.Error));
                    }
                    else
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetAutoStartApp: " + appContract.Name + ": " + ret.ResultFlag.Translate(), EnumMessageType.Error));
                }
                else
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetAutoStartApp: " + appContract.Name + ": " + Resources.Timeout, EnumMessageType.Error));
            }
            else
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetAutoStartApp: " + appContract.Name + ": " + ret.ReaderErrorCode.Translate(), EnumMessageType.Error));

            appContract.AutoStart = autoStart;
        }
        #endregion

        #region SetAutoStartApp
        /// <summary>
        /// Payload is the UUID as UTF-8, a zero terminator, then one flag byte. For a 36-character
        /// ASCII UUID that is 37 bytes plus the flag, 38 in all, ending in 1 or 0. AutoStart itself
        /// is not changed here, and the caller reads it back.
        /// </summary>
        private async Task SetAutoStartAppTask(IAppContract appContract, bool autoStart)
        {
            byte[] data = Encoding.UTF8.GetBytes(appContract.UUID + '\0');
            Array.Resize(ref data, data.Length + 1);
            data[data.Length - 1] = (byte)(autoStart ? 1 : 0);
            var ret = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetAutoStartApp, data, -1, appContract.Timeout);
            if (ret.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!ret.Timeout)
                {
                    if (ret.ResultFlag == tResultFlag.NOERROR)
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: SetAutoStartApp: " + appContract.Name + ": " + Resources.Successful, EnumMessageType.Info));
                    else
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: SetAutoStartApp: " + appContract.Name + ": " + ret.ResultFlag.Translate(), EnumMessageType.Error));
                }
                else
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: SetAutoStartApp: " + appContract.Name + ": " + Resources.Timeout, EnumMessageType.Error));
            }
            else
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: SetAutoStartApp: " + appContract.Name + ": " + ret.ReaderErrorCode.Translate(), EnumMessageType.Error));
        }
        #endregion
        #endregion

        

        #region TabViewModelClass
        /// <summary>
        /// Runs only while a reader is connected. The list refresh must come before the version
        /// check, because CheckAllAppsVersionTask reads the _apps list it fills.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            if (GlobalReader.IsConnected)
            {
                IsBusy = true;
                await GetAllAppsTask();
                await CheckAllAppsVersionTask();
                IsBusy = false;
            }
        }

        /// <summary>
        /// The selected app's deactivate hook runs before the base deactivation. App itself stays
        /// selected, so reactivating the tab refreshes the list and restores the same app by UUID.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            IsPaneOpen = false;

            if (GlobalReader.IsConnected && _app != null)
            {
                await _app.DoOnDeactivate();
            }

            await base.OnDeactivateAsync(close, cancellationToken);
        }
        #endregion
        #region IHandle
        /// <summary>
        /// Handled synchronously, returning a completed task. On disconnect the current app's
        /// DoOnDeactivate is started without being awaited, and the selection and list are cleared.
        /// The version flag is reset so versions are published again after the next connection.
        /// Unlock and Linux module messages only recompute ShowTab.
        /// </summary>
        public Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                case ReaderStartV3.Caliburn.EnumMessageType.ReaderDisconnected:
                    _app?.DoOnDeactivate();
                    App = null;
                    Apps = null;
                    _doCheckAllAppsVersion = true;
                    break;
                case ReaderStartV3.Caliburn.EnumMessageType.UnlockPasswordEntered:
                case ReaderStartV3.Caliburn.EnumMessageType.LinuxModuleHasChanged:
                    UpdateShowTab();
                    break;
            }
            return Task.CompletedTask;
        }
        #endregion
        #endregion


    }
}
