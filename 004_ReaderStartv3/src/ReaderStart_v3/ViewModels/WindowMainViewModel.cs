/*
 * Main window view model, created once and shared. It orders the exported tabs and activates only
 * the selected one. It listens on the UI thread for status messages, flyouts, control messages and
 * published program or reader versions. Status messages stack newest first, flyouts are added once
 * and reopened, and versions feed an update check whose hits fill and open the update flyout.
 * Window position, size and state pass straight through to the application settings, which are
 * saved on close and on a language change. Activation selects the first shown tab and publishes
 * the program's own version, which can start the first update check.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using ClassLibrary;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.OEM;
using ReaderFunctionsClass;
using RRU4DotNet;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// The main window: shows the exported tabs in their order and activates the selected one, the status messages,
    /// the flyouts and the language menu; keeps the window's position and size in the application settings; starts and stops the
    /// Linux module's FTP server; checks for updates of the program and the reader and shows them in the update flyout
    /// </summary>
    [Export(typeof(WindowMainViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class WindowMainViewModel : Screen, IHandle<StatusDataClass>, IHandle<FlyoutBaseViewModel>, IHandle<CaliburnMessageClass>,
        IHandle<UpdateEventClass>
    {
        /// <summary>
        /// The assembly name is the base window title; UpdateWindowTitle appends to it.
        /// </summary>
        private static readonly string Title = Assembly.GetExecutingAssembly().GetName().Name;

        private readonly IEventAggregator _eventAggregator;
        private readonly ApplicationSettings _applicationSettings;
        private readonly IDialogManager _dialogManager;
        private readonly IGlobalReader _globalReader;
        /// <summary>
        /// One instance for the lifetime of this shared view model, so versions passed to Add by
        /// earlier messages are still there for later checks.
        /// </summary>
        private readonly UpdateCheckClass _updateCheck = new UpdateCheckClass();

        #region Constructor

        /// <summary>
        /// MEF supplies every exported TabViewModelClass through ImportMany; the order they arrive
        /// in does not matter, because they are sorted below.
        /// </summary>
        [ImportingConstructor]
        public WindowMainViewModel(IEventAggregator eventAggregator, ApplicationSettings applicationSettings, [ImportMany] IEnumerable<TabViewModelClass> tabs,
            IDialogManager dialogManager, IGlobalReader globalReader, OEMSettings oemSettings)
        {
            _eventAggregator = eventAggregator;
            _applicationSettings = applicationSettings;
            _dialogManager = dialogManager;
            _globalReader = globalReader;
            OEMSettings = oemSettings;

            DisplayName = Title;
            // TabViewModelComparer compares the tabs' types and so fixes their display order.
            Tabs = new BindableCollection<TabViewModelClass>(tabs.OrderBy(t => t.GetType(), new TabViewModelComparer()));
            // Checks the language whose LCID equals the current resource culture's; when
            // Resources.Culture is null, no entry is checked.
            Languages = GetLanguages().Select(c => new MenuItemLanguageClass(c) { IsChecked = c.LCID == Properties.Resources.Culture?.LCID }).ToList();
            SelectLanguageCommand = new RelayCommand(SelectLanguage);

            // Subscribing comes last, after the collections exist; handlers are marshalled to the
            // UI thread.
            _eventAggregator.SubscribeOnUIThread(this);
        }

        public OEMSettings OEMSettings { get; }

        #endregion

        #region Tabs

        public BindableCollection<TabViewModelClass> Tabs { get; }

        private TabViewModelClass _selectedTab;
        public TabViewModelClass SelectedTab
        {
            get => _selectedTab;
            set
            {
                // Selecting the same tab again returns here, so no deactivate/activate cycle runs.
                if (_selectedTab == value)
                    return;

                var previousTab = _selectedTab;
                _selectedTab = value;
                NotifyOfPropertyChange();

                // While the window isn't active, only the selection changes; OnActivateAsync
                // activates the selected tab later.
                if (IsActive)
                    ChangeActiveTab(previousTab, value);
            }
        }

        /// <summary>
        /// Deactivates the previous tab before activating the new one; the setter starts this
        /// without awaiting it. DeactivateAsync(false) deactivates without closing, so the tab can
        /// be activated again.
        /// </summary>
        private static async void ChangeActiveTab(TabViewModelClass previousTab, TabViewModelClass tab)
        {
            if (previousTab != null)
                await ((IDeactivate)previousTab).DeactivateAsync(false);
            if (tab != null)
                await ((IActivate)tab).ActivateAsync();
        }

        #endregion

        #region Status messages and flyouts

        /// <summary>
        /// The status messages the screens published, the newest first
        /// </summary>
        public BindableCollection<StatusDataClass> StatusMessages { get; } = new BindableCollection<StatusDataClass>();

        public BindableCollection<FlyoutBaseViewModel> Flyouts { get; } = new BindableCollection<FlyoutBaseViewModel>();

        public Task HandleAsync(StatusDataClass message, CancellationToken cancellationToken)
        {
            StatusMessages.Insert(0, message);
            return Task.CompletedTask;
        }

        public Task HandleAsync(FlyoutBaseViewModel message, CancellationToken cancellationToken)
        {
            // A flyout published again is not added twice; it is only reopened.
            if (!Flyouts.Contains(message))
                Flyouts.Add(message);
            message.IsOpen = true;
            return Task.CompletedTask;
        }

        public async Task HandleAsync(CaliburnMessageClass message, CancellationToken cancellationToken)
        {
            switch (message.MessageType)
            {
                case Caliburn.EnumMessageType.UpdateWindowTitle:
                    // Null data restores the plain title; otherwise data "X" gives "<assembly
                    // name> - X".
                    DisplayName = message.Data == null ? Title : $"{Title} - {message.Data}";
                    break;
                case Caliburn.EnumMessageType.NoCommunicationStandard:
                    // Awaited, so this handler finishes only after the dialog closes and the
                    // command's result is published.
                    await SelectCommunicationStandardTask();
                    break;
                case Caliburn.EnumMessageType.LinuxModuleHasChanged:
                    // Both cases only refresh the FTP menu's visibility, which depends on
                    // HasLinuxModule.
                    NotifyOfPropertyChange(nameof(ShowMenuItemFTP));
                    break;
                case Caliburn.EnumMessageType.ReaderDisconnected:
                    NotifyOfPropertyChange(nameof(ShowMenuItemFTP));
                    // The update check's RemoveReader runs and the flyout's per-reader entries are
                    // cleared; the program's own entries in PerReaderStart stay.
                    _updateCheck.RemoveReader();
                    IoC.Get<FlyoutUpdateViewModel>().PerReader.Clear();
                    break;
            }
        }

        /// <summary>
        /// The reader has no communication standard: the user picks one of those its licence grants and the reader is set to it
        /// </summary>
        private async Task SelectCommunicationStandardTask()
        {
            var dialogSelectCommunicationStandardViewModel = IoC.Get<DialogSelectCommunicationStandardViewModel>();
            dialogSelectCommunicationStandardViewModel.CommunicationStandards = _globalReader.CommunicationStandards;
            var communicationStandard = await _dialogManager.ShowDialogAsync(dialogSelectCommunicationStandardViewModel);
            // A null result means the dialog closed without a choice, and the reader is left
            // unchanged.
            if (communicationStandard == null) return;

            // The chosen entry's Value is cast to the reader's enum; its Key only labels the
            // status message.
            var result = await ReaderFunctions.SetCommunicationStandardTask((tCommunicationStandard)communicationStandard.Value);
            var (ok, message) = Outcome(result.ReaderErrorCode, result.Timeout, result.ResultData.ResultFlag);
            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetCommunicationStandard({communicationStandard.Key}): {message}",
                ok ? Classes.EnumMessageType.Info : Classes.EnumMessageType.Error));
        }

        #endregion

        #region FTP menu (the Linux module's FTP server)

        /// <summary>
        /// Needs both the OEM option and a reader with a Linux module; the message handler
        /// re-raises this on module change and on disconnect.
        /// </summary>
        public bool ShowMenuItemFTP => OEMSettings.ShowMainWindow_MenuItemFTP && _globalReader.HasLinuxModule;

        public Task StartFTPServer() => FTPServerTask(ReaderFunctions.EnumRRU4Configurator.StartFTPServer);
        public Task StopFTPServer() => FTPServerTask(ReaderFunctions.EnumRRU4Configurator.StopFTPServer);

        private async Task FTPServerTask(ReaderFunctions.EnumRRU4Configurator command)
        {
            var result = await ReaderFunctions.RRU4ConfiguratorTask(command);
            // Shares Outcome with SelectCommunicationStandardTask, so both report failures with
            // the same precedence.
            var (ok, message) = Outcome(result.ReaderErrorCode, result.Timeout, result.ResultFlag);
            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: {command}: {message}",
                ok ? Classes.EnumMessageType.Info : Classes.EnumMessageType.Error));
        }

        /// <summary>
        /// Whether a reader command succeeded, and the status text of its result
        /// </summary>
        private static (bool Ok, string Message) Outcome(tReaderErrorCode readerErrorCode, bool timeout, tResultFlag resultFlag)
        {
            // Reader error comes first, then timeout, then result flag; for example, a timeout
            // together with a failed flag reports only the timeout.
            if (readerErrorCode != tReaderErrorCode.NOERROR)
                return (false, readerErrorCode.Translate());
            if (timeout)
                return (false, Properties.Resources.Timeout);
            if (resultFlag != tResultFlag.NOERROR)
                return (false, resultFlag.Translate());
            return (true, Properties.Resources.Successful);
        }

        #endregion

        #region Updates (the versions published as UpdateEventClass against the update index; the update flyout)

        /// <summary>
        /// Keeps the published version and checks it against the update index at once
        /// </summary>
        public async Task HandleAsync(UpdateEventClass message, CancellationToken cancellationToken)
        {
            // Versions are collected even when automatic checks are off, so a later manual check
            // still has them.
            _updateCheck.Add(message);
            if (OEMSettings.ShowMainWindow_MenuItemCheckForUpdates)
                await CheckForUpdatesTask(false);
        }

        public Task CheckForUpdates() => CheckForUpdatesTask(true);

        /// <summary>
        /// Fills the update flyout with the entries of the update index newer than the published versions and opens it; on demand says
        /// so when nothing is newer or the index can't be read
        /// </summary>
        private async Task CheckForUpdatesTask(bool onDemand)
        {
            var flyoutUpdateViewModel = IoC.Get<FlyoutUpdateViewModel>();
            try
            {
                // The flyout's two collections go to CheckTask. On true, publishing the flyout
                // makes HandleAsync(FlyoutBaseViewModel) add it and open it.
                if (await _updateCheck.CheckTask(flyoutUpdateViewModel.PerReaderStart, flyoutUpdateViewModel.PerReader))
                    await _eventAggregator.PublishOnCurrentThreadAsync(flyoutUpdateViewModel);
                else if (onDemand)
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("CheckForUpdates: " + Properties.Resources.NoNewUpdatesAvailable, Classes.EnumMessageType.Info));
            }
            catch (System.Exception exception)
            {
                // Any exception from the check is swallowed on automatic checks and published as
                // an error only on demand.
                if (onDemand)
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("CheckForUpdates: " + exception.Message, Classes.EnumMessageType.Error));
            }
        }

        #endregion

        #region Window position and size (bound to the window, stored in the application settings)

        public double Left
        {
            get => _applicationSettings.Left;
            // Writes only change the settings object; they are persisted when Save runs on close
            // or on a language change.
            set => _applicationSettings.Left = value;
        }

        public double Top
        {
            get => _applicationSettings.Top;
            set => _applicationSettings.Top = value;
        }

        public double Width
        {
            get => _applicationSettings.Width;
            set => _applicationSettings.Width = value;
        }

        public double Height
        {
            get => _applicationSettings.Height;
            set => _applicationSettings.Height = value;
        }

        public WindowState WindowState
        {
            get => _applicationSettings.WindowState;
            set => _applicationSettings.WindowState = value;
        }

        #endregion

        #region Language menu

        public List<MenuItemLanguageClass> Languages { get; }

        public RelayCommand SelectLanguageCommand { get; }

        /// <summary>
        /// Stores the chosen language; the program starts in it next time (App reads it through UtilityFunctions.GetLCID)
        /// </summary>
        private void SelectLanguage(object parameter)
        {
            // The command parameter must be a MenuItemLanguageClass; any other type throws
            // InvalidCastException.
            var language = (MenuItemLanguageClass)parameter;
            // Checks exactly the chosen item and unchecks all others, like radio buttons.
            Languages.Apply(l => l.IsChecked = l == language);
            _applicationSettings.LCID = language.LCID;
            // Saved at once rather than waiting for the window to close.
            _applicationSettings.Save();
        }

        /// <summary>
        /// The languages the program offers, as UtilityFunctions.GetLCID accepts them: English and each culture with a folder of
        /// translations beside the program
        /// </summary>
        private static IEnumerable<CultureInfo> GetLanguages()
        {
            // 1033 is en-US, listed first whether or not a folder exists.
            var cultures = new List<CultureInfo> { new CultureInfo(1033) };
            var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (folder != null)
            {
                // Folder names are matched against culture names, so a folder named "de" adds
                // German. Folders that aren't culture names are ignored, and the invariant
                // culture, whose name is empty, is excluded.
                var names = Directory.GetDirectories(folder).Select(d => new DirectoryInfo(d).Name).ToList();
                cultures.AddRange(CultureInfo.GetCultures(CultureTypes.AllCultures).Where(c => c.Name.Length > 0 && names.Contains(c.Name)));
            }
            return cultures;
        }

        #endregion

        #region Windows menu (the windows nothing else opens)

        public Task ShowWindowAbout() => ShowWindow<WindowAboutViewModel>();
        public Task ShowWindowReaderInformation() => ShowWindow<WindowReaderInformationViewModel>();
        public Task ShowWindowLicense() => ShowWindow<WindowLicenseViewModel>();
        public Task ShowWindowFirmwareUpdate() => ShowWindow<WindowFirmwareUpdateViewModel>();
        public Task ShowWindowFirmwareUpdateLinuxModule() => ShowWindow<WindowFirmwareUpdateLinuxModuleViewModel>();
        public Task ShowWindowLoadReaderConfigurationFromFile() => ShowWindow<WindowLoadReaderConfigurationFromFileViewModel>();
        public Task ShowWindowSaveReaderConfigurationToFile() => ShowWindow<WindowSaveReaderConfigurationToFileViewModel>();
        public Task ShowWindowDateTimeSettings() => ShowWindow<WindowDateTimeSettingsViewModel>();
        public Task ShowWindowLinuxModuleDNSServerSettings() => ShowWindow<WindowLinuxModuleDNSServerSettingsViewModel>();
        public Task ShowWindowLinuxModuleNTPSettings() => ShowWindow<WindowLinuxModuleNTPSettingsViewModel>();
        public Task ShowWindowChangeLinuxPassword() => ShowWindow<WindowChangeLinuxPasswordViewModel>();
        public Task ShowWindowConnectionConfig() => ShowWindow<WindowConnectionConfigViewModel>();

        /// <summary>
        /// Each call resolves a window from the container and shows it through the dialog manager.
        /// </summary>
        private Task ShowWindow<T>() where T : DialogViewModel => _dialogManager.ShowDialogAsync(IoC.Get<T>());

        #endregion

        #region Activation

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            // Only the first activation picks a tab: the first with ShowTab set, or none. The
            // field is set directly, so the setter doesn't also run ChangeActiveTab.
            if (_selectedTab == null)
            {
                _selectedTab = Tabs.FirstOrDefault(t => t.ShowTab);
                NotifyOfPropertyChange(nameof(SelectedTab));
            }
            // The selected tab is activated on every window activation, matching its deactivation
            // in OnDeactivateAsync.
            if (_selectedTab != null)
                await ((IActivate)_selectedTab).ActivateAsync(cancellationToken);

            // This reaches this class's own UpdateEventClass handler, which runs the automatic
            // update check if the OEM option allows it.
            await _eventAggregator.PublishOnCurrentThreadAsync(new UpdateEventClass(UpdateEventClass.ReaderStartUUID, "ReaderStart", new VersionClass(AssemblyInformationClass.Version)));
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // On close, unsubscribes and saves the settings, window position and size included,
            // before the tab is handled.
            if (close)
            {
                _eventAggregator.Unsubscribe(this);
                _applicationSettings.Save();
            }

            if (_selectedTab != null)
                await ((IDeactivate)_selectedTab).DeactivateAsync(close, cancellationToken);

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        #endregion
    }
}
