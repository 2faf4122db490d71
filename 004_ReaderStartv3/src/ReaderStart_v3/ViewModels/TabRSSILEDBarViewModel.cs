/*
 * Drives a tab that shows, for one chosen tag, a bar of eight coloured LEDs per antenna entry that
 * grows with received signal strength. On activation it reads the tags in the field and builds an
 * antenna tree from the reader's port count and per-port EVSANEX info. StartLEDBar then switches
 * the reader's extended result flag to RSSI, sends one Start request, repeats Do requests until
 * LEDBarCancel is set, sends Stop and writes the earlier flag back. The _ledBarIsBusy and
 * _ledBarCancel fields are shared by that loop, the Caliburn action guards, deactivation and
 * aggregator messages; the last three set the cancel flag and then poll until the loop has ended.
 */
using Caliburn.Micro;
using Effects;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.OEM;
using ReaderStartV3.Properties;
using RRU4DotNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Exported under the TabViewModelClass contract so MEF composition supplies it where tab view
    /// models are imported; the IHandle interface lets the aggregator deliver CaliburnMessageClass
    /// messages to HandleAsync.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(ReaderStartV3.Classes.TabViewModelClass))]
    class TabRSSILEDBarViewModel : TabViewModelClass, IHandle<ReaderStartV3.Caliburn.CaliburnMessageClass>
    {
        /// <summary>
        /// Used to publish status lines and Caliburn messages, and, through the subscription made
        /// in the constructor, to receive messages on the UI thread.
        /// </summary>
        readonly IEventAggregator _eventAggregator;
        private bool _isBusy = false;
        private bool _showTab = false;
        /// <summary>
        /// True from the start of StartLEDBar until DoLEDBarAsync has fully returned, including the
        /// Stop request and the flag restore; the three Can guards and every wait loop read it.
        /// </summary>
        private bool _ledBarIsBusy = false;
        /// <summary>
        /// Cooperative cancel flag: the Do loop checks it before each pass, so setting it ends the
        /// session after the current request, not at once. StartLEDBar clears it; StopLEDBar,
        /// deactivation, messages and any failed Do request set it.
        /// </summary>
        private bool _ledBarCancel = false;
        List<TagClass> _tags;
        TagClass _tag;
        /// <summary>
        /// Pseudo-entry that carries the highest RSSI of the latest response so it gets its own LED
        /// bar; replaced on each start by InitializeColors and set to null on disconnect.
        /// </summary>
        private TabRSSILEDBarViewModelAntennaClass _bestRSSI;
        /// <summary>
        /// Index 0 holds the synthetic All entry inserted by RefreshAntennasAsync and the real
        /// ports follow in order, which is why most loops here use Skip(1).
        /// </summary>
        List<TabRSSILEDBarViewModelAntennaClass> _antennas;
        /// <summary>
        /// Flat list of the property entries chosen by InitializeAntennas for the current
        /// selection, with DetailDescription filled in for display.
        /// </summary>
        List<TabRSSILEDBarViewModelAntennaClass> _antennasDetail;
        private GlowBehavior.GlowState _refreshTagsGlowState;
        private GlowBehavior.GlowState _startLEDBarGlowState;
        private GlowBehavior.GlowState _stopLEDBarGlowState;

        /// <summary>
        /// GlobalReader supplies connection state, port count and Linux-module presence; the two
        /// settings objects decide tab visibility and whether a missing tag is shown as a warning.
        /// </summary>
        public IGlobalReader GlobalReader { get; }
        public ApplicationSettings ApplicationSettings { get; }
        public OEMSettings OEMSettings { get; }
        /// <summary>
        /// The setter is empty, so the tab title stays fixed whatever a binding or the framework
        /// writes to it.
        /// </summary>
        public override string DisplayName { set { } get { return "RSSI LED Bar"; } }

        public override string Abbreviation { get; set; } = Properties.Resources.AbbreviationRSSILEDBar;
        /// <summary>
        /// Raises a change notification only when the value actually changes; set around tag and
        /// antenna refreshes.
        /// </summary>
        public override bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if(_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange(() => IsBusy);
                }
            }
        }
        public override bool ShowTab
        {
            get { return _showTab; }
            set
            {
                if(_showTab != value)
                {
                    _showTab = value;
                    NotifyOfPropertyChange(() => ShowTab);
                }
            }
        }
        /// <summary>
        /// Replaced as a whole list rather than edited in place, so this notification is what lets
        /// a bound view pick up new tags.
        /// </summary>
        public List<TagClass> Tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
                NotifyOfPropertyChange(() => Tags);
            }
        }
        /// <summary>
        /// Also re-notifies CanStartLEDBar because starting needs a selected tag; setting null
        /// disables the start action.
        /// </summary>
        public TagClass Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
                NotifyOfPropertyChange(() => Tag);
                NotifyOfPropertyChange(() => CanStartLEDBar);
            }
        }
        public List<TabRSSILEDBarViewModelAntennaClass> Antennas
        {
            get
            {
                return _antennas;
            }
            set
            {
                _antennas = value;
                NotifyOfPropertyChange(() => Antennas);
            }
        }
        public List<TabRSSILEDBarViewModelAntennaClass> AntennasDetail
        {
            get
            {
                return _antennasDetail;
            }
            set
            {
                _antennasDetail = value;
                NotifyOfPropertyChange(() => AntennasDetail);
            }
        }
        /// <summary>
        /// A change re-evaluates all three Caliburn guards: while a session runs, refresh and start
        /// are disabled and stop is enabled unless a cancel is already pending.
        /// </summary>
        public bool LEDBarIsBusy
        {
            get { return _ledBarIsBusy; }
            set
            {
                if(_ledBarIsBusy != value)
                {
                    _ledBarIsBusy = value;
                    NotifyOfPropertyChange(() => LEDBarIsBusy);
                    NotifyOfPropertyChange(() => CanRefreshTags);
                    NotifyOfPropertyChange(() => CanStartLEDBar);
                    NotifyOfPropertyChange(() => CanStopLEDBar);
                }
            }
        }
        /// <summary>
        /// Notifies CanStopLEDBar so the stop action disables as soon as a cancel is requested,
        /// before the loop has actually ended.
        /// </summary>
        public bool LEDBarCancel
        {
            get { return _ledBarCancel; }
            set
            {
                if(_ledBarCancel != value)
                {
                    _ledBarCancel = value;
                    NotifyOfPropertyChange(() => LEDBarCancel);
                    NotifyOfPropertyChange(() => CanStopLEDBar);
                }
            }
        }
        public TabRSSILEDBarViewModelAntennaClass BestRSSI
        {
            get
            {
                return _bestRSSI;
            }
            set
            {
                _bestRSSI = value;
                NotifyOfPropertyChange(() => BestRSSI);
            }
        }
        
        /// <summary>
        /// Caliburn.Micro pairs a Can-prefixed property with the action of the same name, so the
        /// tag list cannot be refreshed while an LED bar session runs.
        /// </summary>
        public bool CanRefreshTags
        {
            get
            {
                return !_ledBarIsBusy;
            }
        }
        /// <summary>
        /// IsBusy stays true across the whole read; reader errors, timeouts and failing result
        /// flags are reported as status messages inside RefreshTagsAsync.
        /// </summary>
        public async void RefreshTags()
        {
            IsBusy = true;
            await RefreshTagsAsync();
            IsBusy = false;
        }

        /// <summary>
        /// Start needs a selected tag and no session already running.
        /// </summary>
        public bool CanStartLEDBar
        {
            get
            {
                return null != _tag && !_ledBarIsBusy;
            }
        }
        /// <summary>
        /// Marks busy first so the guards flip before any reader traffic, clears an earlier cancel
        /// and resets the start glow so only errors from this run show. LEDBarIsBusy drops only
        /// after DoLEDBarAsync has sent Stop and restored the flag, which the wait loops elsewhere
        /// rely on.
        /// </summary>
        public async void StartLEDBar()
        {
            LEDBarIsBusy = true;
            LEDBarCancel = false;
            StartLEDBarGlowState = GlowBehavior.GlowState.None;
            await DoLEDBarAsync();
            LEDBarIsBusy = false;
        }
        /// <summary>
        /// Stop is offered only while a session runs and no cancel is pending yet.
        /// </summary>
        public bool CanStopLEDBar
        {
            get
            {
                return _ledBarIsBusy && !_ledBarCancel;
            }
        }
        /// <summary>
        /// Only requests cancellation; the running loop notices the flag on its next check and then
        /// sends the Stop request itself.
        /// </summary>
        public void StopLEDBar()
        {
            LEDBarCancel = true;
            StopLEDBarGlowState = GlowBehavior.GlowState.None;
        }
        
        public GlowBehavior.GlowState RefreshTagsGlowState
        {
            get
            {
                return _refreshTagsGlowState;
            }
            set
            {
                _refreshTagsGlowState = value;
                NotifyOfPropertyChange(() => RefreshTagsGlowState);
            }
        }
        public GlowBehavior.GlowState StartLEDBarGlowState
        {
            get
            {
                return _startLEDBarGlowState;
            }
            set
            {
                _startLEDBarGlowState = value;
                NotifyOfPropertyChange(() => StartLEDBarGlowState);
            }
        }
        public GlowBehavior.GlowState StopLEDBarGlowState
        {
            get
            {
                return _stopLEDBarGlowState;
            }
            set
            {
                _stopLEDBarGlowState = value;
                NotifyOfPropertyChange(() => StopLEDBarGlowState);
            }
        }

        /// <summary>
        /// MEF calls this constructor with the shared services; subscribing here means messages
        /// arrive on the UI thread even before the tab is first activated.
        /// </summary>
        [System.ComponentModel.Composition.ImportingConstructor]
        public TabRSSILEDBarViewModel(IEventAggregator eventAggregator, IGlobalReader globalReader, ApplicationSettings applicationSettings, OEMSettings oemSettings)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.SubscribeOnUIThread(this);

            GlobalReader = globalReader;
            ApplicationSettings = applicationSettings;
            OEMSettings = oemSettings;

            UpdateShowTab();
        }

        /// <summary>
        /// The tab shows in development builds, or when the reader has the Linux module, the unlock
        /// password was entered and the OEM settings enable this tab; outside development all three
        /// must hold. Re-run when the unlock or Linux-module messages arrive.
        /// </summary>
        private void UpdateShowTab()
        {
            ShowTab = (GlobalDevelopment.DevelopmentTrue || (GlobalReader.HasLinuxModule && ApplicationSettings.UnlockPasswordEntered && OEMSettings.ShowTabRSSILEDBar));
        }

        /// <summary>
        /// Reads the EPCs in the field once and rebuilds Tags. A failure at any layer, whether
        /// reader error code, timeout or result flag, yields a status message and an error glow,
        /// and Tags still ends up as an empty list.
        /// </summary>
        private async Task RefreshTagsAsync()
        {
            var tags = new List<TagClass>();

            var taskResult = await ReaderFunctionsClass.ReaderFunctions.SyncGetEPCsTask();
            if(tReaderErrorCode.NOERROR == taskResult.ReaderErrorCode)
            {
                if(false == taskResult.Timeout)
                {
                    if(tResultFlag.NOERROR == taskResult.ResultData.ResultFlag)
                    {
                        foreach(var epc in taskResult.ResultData.EPCList)
                        {
                            var tag = new TagClass(epc.pEPC);
                            // Drops repeated reports of the same EPC; Contains relies on TagClass
                            // equality.
                            if(!tags.Contains(tag))
                            {
                                tags.Add(tag);
                            }
                        }

                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncGetEPCs: {0}", Resources.Successful), EnumMessageType.Info));
                        RefreshTagsGlowState = GlowBehavior.GlowState.None;
                    }
                    else
                    {
                        // A NOSTANDARD flag is also broadcast as NoCommunicationStandard so other
                        // subscribers can react, on top of the error status line below.
                        if(tResultFlag.NOSTANDARD == taskResult.ResultData.ResultFlag)
                        {
                            await _eventAggregator.PublishOnBackgroundThreadAsync(new ReaderStartV3.Caliburn.CaliburnMessageClass(ReaderStartV3.Caliburn.EnumMessageType.NoCommunicationStandard, null));
                        }

                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncGetEPCs: {0}", Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)), EnumMessageType.Error));
                        // With ShowNoTagAsWarning on, an empty field glows as a warning rather
                        // than an error; every other failing flag glows as an error.
                        RefreshTagsGlowState = (tResultFlag.NOTAG == taskResult.ResultData.ResultFlag && ApplicationSettings.ShowNoTagAsWarning) ? GlowBehavior.GlowState.Warning : GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncGetEPCs: {0}", Resources.Timeout), EnumMessageType.Error));
                    RefreshTagsGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncGetEPCs: {0}", Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)), EnumMessageType.Error));
                RefreshTagsGlowState = GlowBehavior.GlowState.Error;
            }

            // Runs on every path, so after a failed read Tags is empty and Tag is null, which
            // disables StartLEDBar. On success the first EPC becomes the default selection.
            Tags = tags;
            Tag = Tags.FirstOrDefault();
        }
        /// <summary>
        /// Runs one LED bar session against the selected antenna or property. The steps go in this
        /// order: bars and colours are reset, the extended result flag is read and switched to RSSI
        /// so results carry ubRSSI, Start is sent, Do repeats until cancelled, Stop is sent, and
        /// the earlier flag is written back. Errors in the flag steps are reported but do not
        /// abort; a failed Start skips both the loop and Stop.
        /// </summary>
        private async Task DoLEDBarAsync()
        {
            var selectedAntenna = GetSelectedAntenna();
            // No selection, or Antennas not yet built, leaves nothing to measure; the method
            // returns before any reader call, and StartLEDBar then clears the busy flag.
            if(null == selectedAntenna)
            {
                return;
            }

            // Marks which entries take part and resets every bar to zero before the first
            // response, so values from an earlier session do not linger.
            InitializeAntennas(selectedAntenna);
            InitializeColors();

            var taskResultGetExtendedResultFlag = await ReaderFunctionsClass.ReaderFunctions.GetExtendedResultFlagTask();
            if(taskResultGetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if(taskResultGetExtendedResultFlag.Timeout)
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetExtendedResultFlag: {0}", Resources.Timeout), EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetExtendedResultFlag: {0}", Helper.TranslateReaderErrorCode.Translate(taskResultGetExtendedResultFlag.ReaderErrorCode)), EnumMessageType.Error));
            }

            // The RSSI flag is written only when the reader reports a different value; if it is
            // already set, nothing is changed here or restored at the end.
            if(taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag != tExtendedResultFlagMask.EXTENDED_RESULT_FLAG_RSSI)
            {
                var taskResultSetExtendedResultFlag = await ReaderFunctionsClass.ReaderFunctions.SetExtendedResultFlagTask(tExtendedResultFlagMask.EXTENDED_RESULT_FLAG_RSSI);
                if(tReaderErrorCode.NOERROR == taskResultSetExtendedResultFlag.ReaderErrorCode)
                {
                    if(false == taskResultSetExtendedResultFlag.Timeout)
                    {
                        if(tResultFlag.NOERROR != taskResultSetExtendedResultFlag.ResultData.ResultFlag)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", tExtendedResultFlagMask.EXTENDED_RESULT_FLAG_RSSI, Helper.TranslateResultFlag.Translate(taskResultSetExtendedResultFlag.ResultData.ResultFlag)), EnumMessageType.Error));
                            StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", tExtendedResultFlagMask.EXTENDED_RESULT_FLAG_RSSI, Resources.Timeout), EnumMessageType.Error));
                        StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", tExtendedResultFlagMask.EXTENDED_RESULT_FLAG_RSSI, Helper.TranslateReaderErrorCode.Translate(taskResultSetExtendedResultFlag.ReaderErrorCode)), EnumMessageType.Error));
                    StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                }
            }

            // Start request for the chosen tag's EPC; the selected entry's AntennaPort byte is
            // sent as is, the same byte that InitializeAntennas splits into a low-nibble port and
            // a high-nibble property.
            var taskResultSyncRSSILedBarSpecific = await ReaderFunctionsClass.ReaderFunctions.SyncRSSILedBarSpecificTask(_tag.EPC, tRSSILedBarControlFlag.RSSI_LED_BAR_CONTROL_START, selectedAntenna.AntennaPort);
            if(tReaderErrorCode.NOERROR == taskResultSyncRSSILedBarSpecific.ReaderErrorCode)
            {
                if(false == taskResultSyncRSSILedBarSpecific.Timeout)
                {
                    switch(taskResultSyncRSSILedBarSpecific.ResultData.ResultFlag)
                    {
                        // More than one tag in the field counts as success, so the bar still runs;
                        // any other flag ends the session before the loop.
                        case tResultFlag.MORETHANONETAGINFIELD:
                        case tResultFlag.NOERROR:
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Start, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Resources.Successful), EnumMessageType.Info));
                                // BestRSSI takes the strongest ubRSSI in the response; with an
                                // empty list it keeps its reset value 0, and CalculateColor then
                                // clears its bar.
                                if(taskResultSyncRSSILedBarSpecific.ResultData.EPCList.Length > 0)
                                {
                                    BestRSSI.RSSI = taskResultSyncRSSILedBarSpecific.ResultData.EPCList.Max(c => c.ubRSSI);
                                }
                                CalculateColor(BestRSSI);

                                if(taskResultSyncRSSILedBarSpecific.ResultData.EPCList.Length > 0)
                                {
                                    // Each result's ubPort is mapped back to an entry, either a
                                    // top-level antenna or a property; ports with no entry are
                                    // ignored.
                                    foreach(var epc in taskResultSyncRSSILedBarSpecific.ResultData.EPCList)
                                    {
                                        var antenna = GetAntennaByPort(epc.ubPort);
                                        if(null != antenna)
                                        {
                                            antenna.RSSI = epc.ubRSSI;
                                            CalculateColor(antenna);
                                        }
                                    }
                                }

                                // Each pass clears Handled on included entries, sends one Do
                                // request, marks and colours each entry that appears in the
                                // results, then sets every included entry that did not appear back
                                // to RSSI 0 so its bar goes dark. A failed Do sets LEDBarCancel
                                // itself, so the loop ends after that pass.
                                while(!_ledBarCancel)
                                {
                                    // Top-level antennas and properties are reset separately
                                    // because GetAntennaByPort can return either kind.
                                    foreach(var p in Antennas)
                                    {
                                        if(p.Include)
                                        {
                                            p.Handled = false;
                                        }

                                        foreach(var _p in p.AntennaProperties.Where(c => c.Include))
                                        {
                                            _p.Handled = false;
                                        }
                                    }

                                    taskResultSyncRSSILedBarSpecific = await ReaderFunctionsClass.ReaderFunctions.SyncRSSILedBarSpecificTask(_tag.EPC, tRSSILedBarControlFlag.RSSI_LED_BAR_CONTROL_DO, selectedAntenna.AntennaPort);
                                    if(tReaderErrorCode.NOERROR == taskResultSyncRSSILedBarSpecific.ReaderErrorCode)
                                    {
                                        if(false == taskResultSyncRSSILedBarSpecific.Timeout)
                                        {
                                            switch(taskResultSyncRSSILedBarSpecific.ResultData.ResultFlag)
                                            {
                                                case tResultFlag.MORETHANONETAGINFIELD:
                                                case tResultFlag.NOERROR:
                                                    {
                                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Do, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Resources.Successful), EnumMessageType.Info));
                                                        if(taskResultSyncRSSILedBarSpecific.ResultData.EPCList.Length > 0)
                                                        {
                                                            BestRSSI.RSSI = taskResultSyncRSSILedBarSpecific.ResultData.EPCList.Max(c => c.ubRSSI);
                                                        }
                                                        else
                                                        {
                                                            // Unlike the Start response, an empty Do response
                                                            // explicitly zeros BestRSSI so its bar clears
                                                            // between readings.
                                                            BestRSSI.RSSI = 0;
                                                        }
                                                        CalculateColor(BestRSSI);

                                                        if(taskResultSyncRSSILedBarSpecific.ResultData.EPCList.Length > 0)
                                                        {
                                                            foreach(var epc in taskResultSyncRSSILedBarSpecific.ResultData.EPCList)
                                                            {
                                                                var antenna = GetAntennaByPort(epc.ubPort);
                                                                if(null != antenna)
                                                                {
                                                                    antenna.Handled = true;
                                                                    antenna.RSSI = epc.ubRSSI;
                                                                    CalculateColor(antenna);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    break;
                                                default:
                                                    {
                                                        // Setting the cancel flag ends the loop after this
                                                        // pass, but the Stop request below is still sent.
                                                        LEDBarCancel = true;

                                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Do, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Helper.TranslateResultFlag.Translate(taskResultSyncRSSILedBarSpecific.ResultData.ResultFlag)), EnumMessageType.Error));
                                                        StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                                                    }
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            LEDBarCancel = true;

                                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Do, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Resources.Timeout), EnumMessageType.Error));
                                            StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                                        }
                                    }
                                    else
                                    {
                                        LEDBarCancel = true;

                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Do, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Helper.TranslateReaderErrorCode.Translate(taskResultSyncRSSILedBarSpecific.ReaderErrorCode)), EnumMessageType.Error));
                                        StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                                    }

                                    // Included entries that got no result this pass are zeroed;
                                    // CalculateColor with RSSI 0 turns all eight LEDs transparent
                                    // while keeping Min and Max for the next reading.
                                    foreach(var p in Antennas)
                                    {
                                        if(p.Include && !p.Handled)
                                        {
                                            p.RSSI = 0;
                                            CalculateColor(p);
                                        }

                                        foreach(var _p in p.AntennaProperties.Where(c => c.Include && !c.Handled))
                                        {
                                            _p.RSSI = 0;
                                            CalculateColor(_p);
                                        }
                                    }
                                }

                                // Stop is sent whenever Start succeeded, whether the loop ended by
                                // user cancel or by an error; here only NOERROR counts as success,
                                // unlike Start and Do.
                                taskResultSyncRSSILedBarSpecific = await ReaderFunctionsClass.ReaderFunctions.SyncRSSILedBarSpecificTask(_tag.EPC, tRSSILedBarControlFlag.RSSI_LED_BAR_CONTROL_STOP, selectedAntenna.AntennaPort);
                                if(tReaderErrorCode.NOERROR == taskResultSyncRSSILedBarSpecific.ReaderErrorCode)
                                {
                                    if(false == taskResultSyncRSSILedBarSpecific.Timeout)
                                    {
                                        switch(taskResultSyncRSSILedBarSpecific.ResultData.ResultFlag)
                                        {
                                            case tResultFlag.NOERROR:
                                                {
                                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Stop, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Resources.Successful), EnumMessageType.Info));
                                                }
                                                break;
                                            default:
                                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Stop, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Helper.TranslateResultFlag.Translate(taskResultSyncRSSILedBarSpecific.ResultData.ResultFlag)), EnumMessageType.Error));
                                                StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Stop, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Resources.Timeout), EnumMessageType.Error));
                                        StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                                    }
                                }
                                else
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Stop, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Helper.TranslateReaderErrorCode.Translate(taskResultSyncRSSILedBarSpecific.ReaderErrorCode)), EnumMessageType.Error));
                                    StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                                }
                            }
                            break;
                        default:
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Start, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Helper.TranslateResultFlag.Translate(taskResultSyncRSSILedBarSpecific.ResultData.ResultFlag)), EnumMessageType.Error));
                            StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                            break;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Start, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Resources.Timeout), EnumMessageType.Error));
                    StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SyncRSSILedBarSpecific(Start, 0x{0:X2}): {1}", selectedAntenna.AntennaPort, Helper.TranslateReaderErrorCode.Translate(taskResultSyncRSSILedBarSpecific.ReaderErrorCode)), EnumMessageType.Error));
                StartLEDBarGlowState = GlowBehavior.GlowState.Error;
            }

            // Writes back the flag read at the start, only when that read succeeded without
            // timeout and its value was not already RSSI, so a reader that already had RSSI set is
            // left as it was.
            if((tReaderErrorCode.NOERROR == taskResultGetExtendedResultFlag.ReaderErrorCode) && (false == taskResultGetExtendedResultFlag.Timeout))
            {
                if(taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag != tExtendedResultFlagMask.EXTENDED_RESULT_FLAG_RSSI)
                {
                    var taskResultSetExtendedResultFlagOld = await ReaderFunctionsClass.ReaderFunctions.SetExtendedResultFlagTask(taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag);
                    if(tReaderErrorCode.NOERROR == taskResultSetExtendedResultFlagOld.ReaderErrorCode)
                    {
                        if(false == taskResultSetExtendedResultFlagOld.Timeout)
                        {
                            if(tResultFlag.NOERROR != taskResultSetExtendedResultFlagOld.ResultData.ResultFlag)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Helper.TranslateResultFlag.Translate(taskResultSetExtendedResultFlagOld.ResultData.ResultFlag)), EnumMessageType.Error));
                                StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Resources.Timeout), EnumMessageType.Error));
                            StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Helper.TranslateReaderErrorCode.Translate(taskResultSetExtendedResultFlagOld.ReaderErrorCode)), EnumMessageType.Error));
                        StartLEDBarGlowState = GlowBehavior.GlowState.Error;
                    }
                }
            }
        }

        /// <summary>
        /// Sets Include on the property entries that match the selection and gathers them into
        /// AntennasDetail. The selection byte splits into port (low nibble) and property (high
        /// nibble), and zero in either nibble applies no filter on that part. For example 0x12
        /// keeps only port 2's entries with high nibble 1, 0x10 keeps the high-nibble-1 entry of
        /// every port, and 0x00 takes every property of every port. Skip(1) leaves out the All
        /// entry of Antennas and each port's own All property.
        /// </summary>
        private void InitializeAntennas(TabRSSILEDBarViewModelAntennaClass selectedAntenna)
        {
            var antennasDetail = new List<TabRSSILEDBarViewModelAntennaClass>();

            var port = selectedAntenna.AntennaPort & 0xF;
            var property = selectedAntenna.AntennaPort >> 4;
            if(0x00 == port)
            {
                if(0x00 == property)
                {
                    foreach(var antenna in Antennas.Skip(1))
                    {
                        foreach(var antennaProperty in antenna.AntennaProperties.Skip(1))
                        {
                            antennaProperty.Include = true;
                            // The port prefix in DetailDescription lets entries from different
                            // ports be told apart in the flat list.
                            antennaProperty.DetailDescription = string.Format("{0} {1}: {2}", Resources.AntennaPort, antenna.AntennaPort, antennaProperty.Description);

                            antennasDetail.Add(antennaProperty);
                        }
                    }
                }
                else
                {
                    foreach(var antenna in Antennas.Skip(1))
                    {
                        foreach(var antennaProperty in antenna.AntennaProperties.Skip(1).Where(c => (c.AntennaPort >> 4) == property))
                        {
                            antennaProperty.Include = true;
                            antennaProperty.DetailDescription = string.Format("{0} {1}: {2}", Resources.AntennaPort, antenna.AntennaPort, antennaProperty.Description);

                            antennasDetail.Add(antennaProperty);
                        }
                    }
                }
            }
            else
            {
                if(0x00 == property)
                {
                    foreach(var antenna in Antennas.Skip(1).Where(c => port == (c.AntennaPort & 0x0F)))
                    {
                        foreach(var antennaProperty in antenna.AntennaProperties.Skip(1))
                        {
                            antennaProperty.Include = true;
                            antennaProperty.DetailDescription = string.Format("{0} {1}: {2}", Resources.AntennaPort, antenna.AntennaPort, antennaProperty.Description);

                            antennasDetail.Add(antennaProperty);
                        }
                    }
                }
                else
                {
                    foreach(var antenna in Antennas.Skip(1).Where(c => port == (c.AntennaPort & 0x0F)))
                    {
                        foreach(var antennaProperty in antenna.AntennaProperties.Skip(1).Where(c => (c.AntennaPort >> 4) == property))
                        {
                            antennaProperty.Include = true;
                            antennaProperty.DetailDescription = string.Format("{0} {1}: {2}", Resources.AntennaPort, antenna.AntennaPort, antennaProperty.Description);

                            antennasDetail.Add(antennaProperty);
                        }
                    }
                }
            }

            AntennasDetail = antennasDetail;
        }
        /// <summary>
        /// Creates a fresh BestRSSI and zeroes RSSI, MinRSSI and MaxRSSI on every real antenna and
        /// on all its properties, index 0 included, with every LED transparent; clearing Min and
        /// Max restarts the auto-scaling in CalculateColor for each session.
        /// </summary>
        private void InitializeColors()
        {
            BestRSSI = new TabRSSILEDBarViewModelAntennaClass();

            foreach(var antenna in Antennas.Skip(1))
            {
                antenna.RSSI = 0;
                antenna.MinRSSI = 0;
                antenna.MaxRSSI = 0;
                for(var i = 0; i < antenna.LEDs.Count; ++i)
                {
                    antenna.LEDs[i] = Brushes.Transparent;
                }

                foreach(var antennaProperty in antenna.AntennaProperties)
                {
                    antennaProperty.RSSI = 0;
                    antennaProperty.MinRSSI = 0;
                    antennaProperty.MaxRSSI = 0;
                    for(var i = 0; i < antennaProperty.LEDs.Count; ++i)
                    {
                        antennaProperty.LEDs[i] = Brushes.Transparent;
                    }
                }
            }
        }
        /// <summary>
        /// Colours an entry's LEDs from its RSSI, scaled between the lowest and highest non-zero
        /// RSSI seen since the last reset. RSSI 0 means no reading: all LEDs go dark and Min and
        /// Max stay as they are. Because 0 also marks Min or Max as unset, the first non-zero
        /// reading fills both.
        /// </summary>
        private void CalculateColor(TabRSSILEDBarViewModelAntennaClass antenna)
        {
            if(0x00 == antenna.RSSI)
            {
                for(var i = 0; i < antenna.LEDs.Count; ++i)
                {
                    antenna.LEDs[i] = Brushes.Transparent;
                }
            }
            else
            {
                if((0x00 == antenna.MinRSSI) || (antenna.RSSI < antenna.MinRSSI))
                {
                    antenna.MinRSSI = antenna.RSSI;
                }
                if((0x00 == antenna.MaxRSSI) || (antenna.RSSI > antenna.MaxRSSI))
                {
                    antenna.MaxRSSI = antenna.RSSI;
                }

                // With only one distinct value seen there is no range to scale, so the whole bar
                // shows full green.
                if(antenna.MinRSSI == antenna.MaxRSSI)
                {
                    var brush = new SolidColorBrush(Color.FromRgb(0x00, 0xFF, 0x00));
                    for(var i = 0; i < antenna.LEDs.Count; ++i)
                    {
                        antenna.LEDs[i] = brush;
                    }
                }
                else
                {
                    // count runs from 1 at MinRSSI to 8 at MaxRSSI, and value = 2 * (count - 1),
                    // from 0 to 14, drives a red to yellow to green ramp. Example with Min 40, Max
                    // 80, RSSI 60: count = (20 * 7) / 40 + 1 = 4, value = 6, R = 0xFF, G = 6 * 255
                    // / 8 = 191, so four amber LEDs and four transparent. At RSSI 80: count 8,
                    // value 14, R = 255 - (8 * 255) / 8 = 0, G = 0xFF, all eight green.
                    var count = (((antenna.RSSI - antenna.MinRSSI) * 7) / (antenna.MaxRSSI - antenna.MinRSSI)) + 1;
                    var value = 2 * (count - 1);
                    var R = (byte)((8 <= value) ? (0xFF - (((value - 8) + 2) * 0xFF) / 8) : 0xFF);
                    var G = (byte)((8 <= value) ? 0xFF : ((value * 0xFF) / 8));
                    var B = (byte)0x00;
                    var brush = new SolidColorBrush(Color.FromRgb(R, G, B));
                    // count stays within 1 to 8 because RSSI lies between Min and Max after the
                    // updates above, which keeps the index inside the eight LEDs the constructor
                    // creates.
                    for(var i = 0; i < count; ++i)
                    {
                        antenna.LEDs[i] = brush;
                    }
                    for(var i = count; i < antenna.LEDs.Count; ++i)
                    {
                        antenna.LEDs[i] = Brushes.Transparent;
                    }
                }
            }
        }

        /// <summary>
        /// Only while a reader is connected, tags are read first and then the antenna tree is
        /// rebuilt; the rebuild creates new entries, so any earlier selection falls back to the
        /// default All entry.
        /// </summary>
        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            if(GlobalReader.IsConnected)
            {
                IsBusy = true;
                await RefreshTagsAsync();
                await RefreshAntennasAsync();
                IsBusy = false;
            }
        }
        /// <summary>
        /// A running session is cancelled and this polls every 100 ms until DoLEDBarAsync has sent
        /// Stop and restored the flag, so that traffic is finished before deactivation completes.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, System.Threading.CancellationToken cancellationToken)
        {
            if(GlobalReader.IsConnected && _ledBarIsBusy)
            {
                LEDBarCancel = true;
                while(_ledBarIsBusy) await Task.Delay(100);
            }

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Builds one entry per antenna port, numbered from 1, each with an All property at index 0
        /// that carries the bare port number. When EVSANEX port info is read successfully,
        /// polarisation, cascade and direction properties are appended with their kind in the high
        /// nibble. Finally a synthetic All antenna goes to index 0, and its properties group
        /// same-nibble entries across ports.
        /// </summary>
        private async Task RefreshAntennasAsync()
        {
            var antennas = new List<TabRSSILEDBarViewModelAntennaClass>();

            for(var n = 0; n < GlobalReader.NumberOfAntennaPorts; ++n)
            {
                var antenna = new TabRSSILEDBarViewModelAntennaClass()
                {
                    AntennaPort = (byte)(n + 1),
                    Description = string.Format("{0} {1}", Resources.AntennaPort, n + 1),

                    AntennaProperties = new List<TabRSSILEDBarViewModelAntennaClass>()
                };
                // Shifting by 0 leaves the bare port number, so this All property has the same
                // AntennaPort as its parent; GetAntennaByPort searches top-level entries first and
                // resolves that value to the parent.
                antenna.AntennaProperties.Add(new TabRSSILEDBarViewModelAntennaClass() { AntennaPort = (byte)((antenna.AntennaPort) << 0), Description = Resources.All });

                var evsanexResult = await ReaderFunctionsClass.ReaderFunctions.EVSANEXGetPortInfoTask((byte)(n + 1));
                if((tReaderErrorCode.NOERROR == evsanexResult.ReaderErrorCode) && (false == evsanexResult.Timeout) && (tResultFlag.NOERROR == evsanexResult.ResultData.ResultFlag))
                {
                    var evsanexAntenna = new EVSANEXAntennaClass(evsanexResult.ResultData.AntennaId, evsanexResult.ResultData.AntennaCount);

                    antenna.Description += ": " + evsanexAntenna.Description;

                    if(evsanexAntenna.Polarizationable)
                    {
                        // The property index goes in the high nibble: Math.Log(1, 2) + 1 is 1 and
                        // Math.Log(2, 2) + 1 is 2, so on port 2 RHCP becomes 0x12 and LHCP 0x22.
                        antenna.AntennaProperties.Add(new TabRSSILEDBarViewModelAntennaClass() { AntennaPort = (byte)((antenna.AntennaPort) | ((byte)(Math.Log(1, 2) + 1) << 4)), Description = Resources.RHCP });
                        antenna.AntennaProperties.Add(new TabRSSILEDBarViewModelAntennaClass() { AntennaPort = (byte)((antenna.AntennaPort) | ((byte)(Math.Log(2, 2) + 1) << 4)), Description = Resources.LHCP });
                        antenna.AntennaProperties.Add(new TabRSSILEDBarViewModelAntennaClass() { AntennaPort = (byte)((antenna.AntennaPort) | ((byte)(Math.Log(4, 2) + 1) << 4)), Description = Resources.HP });
                        antenna.AntennaProperties.Add(new TabRSSILEDBarViewModelAntennaClass() { AntennaPort = (byte)((antenna.AntennaPort) | ((byte)(Math.Log(8, 2) + 1) << 4)), Description = Resources.VP });
                    }
                    if(evsanexAntenna.Cascadable)
                    {
                        // Cascaded antennas are numbered from 1 in the high nibble after masking i
                        // + 1 to four bits; the third cascaded antenna on port 1, for example,
                        // becomes 0x31.
                        for(var i = 0; i < evsanexResult.ResultData.AntennaCount; ++i)
                        {
                            antenna.AntennaProperties.Add(new TabRSSILEDBarViewModelAntennaClass() { AntennaPort = (byte)((antenna.AntennaPort) | (((i + 1) & 0x0F) << 4)), Description = string.Format("{0}", i + 1) });
                        }
                    }
                    if(evsanexAntenna.Directionable)
                    {
                        // These high-nibble values come from the same Math.Log expressions as the
                        // first polarisation entries.
                        antenna.AntennaProperties.Add(new TabRSSILEDBarViewModelAntennaClass() { AntennaPort = (byte)((antenna.AntennaPort) | ((byte)(Math.Log(1, 2) + 1) << 4)), Description = Resources.Left });
                        antenna.AntennaProperties.Add(new TabRSSILEDBarViewModelAntennaClass() { AntennaPort = (byte)((antenna.AntennaPort) | ((byte)(Math.Log(2, 2) + 1) << 4)), Description = Resources.Center });
                        antenna.AntennaProperties.Add(new TabRSSILEDBarViewModelAntennaClass() { AntennaPort = (byte)((antenna.AntennaPort) | ((byte)(Math.Log(4, 2) + 1) << 4)), Description = Resources.Right });
                    }
                }

                antennas.Add(antenna);
            }

            // The synthetic All antenna has AntennaPort 0 and starts with an All property, also 0
            // and marked Selected, so a fresh tree selects every entry by default.
            var allAntennas = new TabRSSILEDBarViewModelAntennaClass() { Description = Resources.All, AntennaProperties = new List<TabRSSILEDBarViewModelAntennaClass>() { new TabRSSILEDBarViewModelAntennaClass() { Description = Resources.All, Selected = true } } };
            foreach(var antenna in antennas)
            {
                if((null != antenna.AntennaProperties) && (antenna.AntennaProperties.Count > 1))
                {
                    foreach(var antennaProperty in antenna.AntennaProperties.Skip(1))
                    {
                        // Properties are grouped across ports by high nibble: the first with a
                        // given nibble creates an entry that holds only that nibble, and later
                        // ones append their port and description on a new line. Selecting such an
                        // entry, say 0x10, makes InitializeAntennas take nibble 1 on every port.
                        var _antenna = allAntennas.AntennaProperties.FirstOrDefault(c => (c.AntennaPort & 0xF0) == (antennaProperty.AntennaPort & 0xF0));
                        if(null == _antenna)
                        {
                            allAntennas.AntennaProperties.Add(new TabRSSILEDBarViewModelAntennaClass() { AntennaPort = (byte)(antennaProperty.AntennaPort & 0xF0), Description = string.Format("- {0} {1}: {2}", Resources.AntennaPort, antenna.AntennaPort, antennaProperty.Description) });
                        }
                        else
                        {
                            _antenna.Description += string.Format("{0}- {1} {2}: {3}", System.Environment.NewLine, Resources.AntennaPort, antenna.AntennaPort, antennaProperty.Description);
                        }
                    }
                }
            }

            // Puts the All antenna at index 0, the position that every Skip(1) elsewhere assumes.
            global::Caliburn.Micro.Execute.OnUIThread(() =>
            {
                antennas.Insert(0, allAntennas);
            });
            Antennas = antennas;
        }
        /// <summary>
        /// Returns the first Selected top-level antenna, otherwise the first Selected property
        /// found in port order; null when Antennas is null or nothing is selected.
        /// </summary>
        private TabRSSILEDBarViewModelAntennaClass GetSelectedAntenna()
        {
            TabRSSILEDBarViewModelAntennaClass selectedAntenna = null;

            if(null != Antennas)
            {
                selectedAntenna = Antennas.FirstOrDefault(c => c.Selected);
                if(null == selectedAntenna)
                {
                    foreach(var antenna in Antennas)
                    {
                        selectedAntenna = antenna.AntennaProperties?.FirstOrDefault(c => c.Selected);
                        if(null != selectedAntenna)
                        {
                            break;
                        }
                    }
                }
            }

            return selectedAntenna;
        }
        /// <summary>
        /// Maps a port byte from a result back to an entry: top-level antennas are searched first,
        /// then each antenna's properties in order, and the first match wins; null when nothing
        /// matches or Antennas is null.
        /// </summary>
        private TabRSSILEDBarViewModelAntennaClass GetAntennaByPort(byte port)
        {
            TabRSSILEDBarViewModelAntennaClass _antenna = null;

            if(null != Antennas)
            {
                _antenna = Antennas.FirstOrDefault(c => c.AntennaPort == port);
                if(null == _antenna)
                {
                    foreach(var antenna in Antennas)
                    {
                        _antenna = antenna.AntennaProperties.FirstOrDefault(c => c.AntennaPort == port);
                        if(null != _antenna)
                        {
                            break;
                        }
                    }
                }
            }

            return _antenna;
        }

        /// <summary>
        /// License-key and factory-default changes rebuild the antenna tree only while the tab is
        /// active, after stopping any running session; unlock and Linux-module changes only
        /// re-evaluate tab visibility; a disconnect stops the session and clears the antenna lists
        /// and BestRSSI, so GetSelectedAntenna returns null until the next activation.
        /// </summary>
        public async Task HandleAsync(CaliburnMessageClass caliburnMessage, System.Threading.CancellationToken cancellationToken)
        {
            switch(caliburnMessage.MessageType)
            {
                case ReaderStartV3.Caliburn.EnumMessageType.LicenseKeyChanged:
                case ReaderStartV3.Caliburn.EnumMessageType.LoadFactoryDefaults:
                    {
                        if(IsActive)
                        {
                            // Waiting for the loop to end first ensures the old entries are no
                            // longer being updated when Antennas is replaced.
                            if(_ledBarIsBusy)
                            {
                                LEDBarCancel = true;
                                while(_ledBarIsBusy) await Task.Delay(100);
                            }

                            IsBusy = true;
                            await RefreshAntennasAsync();
                            IsBusy = false;
                        }
                    }
                    break;
                case ReaderStartV3.Caliburn.EnumMessageType.UnlockPasswordEntered:
                case ReaderStartV3.Caliburn.EnumMessageType.LinuxModuleHasChanged:
                    UpdateShowTab();
                    break;
                case ReaderStartV3.Caliburn.EnumMessageType.ReaderDisconnected:
                    {
                        // The session is stopped before the lists are cleared because the running
                        // loop reads Antennas and BestRSSI on every pass.
                        if(_ledBarIsBusy)
                        {
                            LEDBarCancel = true;
                            while(_ledBarIsBusy) await Task.Delay(100);
                        }

                        Antennas = null;
                        AntennasDetail = null;

                        BestRSSI = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// One bar entry: a physical port, a property of a port, a cross-port group or the BestRSSI
        /// pseudo-entry. AntennaPort packs the port in the low nibble and the property in the high
        /// nibble. Only RSSI, MinRSSI and MaxRSSI raise change notifications; LEDs notifies through
        /// its own collection.
        /// </summary>
        internal class TabRSSILEDBarViewModelAntennaClass : PropertyChangedBase
        {
            public byte AntennaPort { get; set; }
            public string Description { get; set; }
            public string DetailDescription { get; set; }
            /// <summary>
            /// Plain flags without notifications: Selected is read by GetSelectedAntenna, Include
            /// marks entries taking part in the current session, and Handled marks entries updated
            /// in the current Do pass.
            /// </summary>
            public bool Selected { get; set; }
            public bool Include { get; set; }
            public bool Handled { get; set; }

            /// <summary>
            /// A value of 0 is treated by CalculateColor as no reading, and 0 in MinRSSI or MaxRSSI
            /// as an unset bound.
            /// </summary>
            private byte _rssi = 0x00;
            public byte RSSI
            {
                get
                {
                    return _rssi;
                }
                set
                {
                    if(_rssi != value)
                    {
                        _rssi = value;
                        NotifyOfPropertyChange("RSSI");
                    }
                }
            }

            private byte _minRSSI = 0x00;
            public byte MinRSSI
            {
                get
                {
                    return _minRSSI;
                }
                set
                {
                    if(_minRSSI != value)
                    {
                        _minRSSI = value;
                        NotifyOfPropertyChange("MinRSSI");
                    }
                }
            }

            private byte _maxRSSI = 0x00;
            public byte MaxRSSI
            {
                get
                {
                    return _maxRSSI;
                }
                set
                {
                    if(_maxRSSI != value)
                    {
                        _maxRSSI = value;
                        NotifyOfPropertyChange("MaxRSSI");
                    }
                }
            }

            /// <summary>
            /// Always holds eight brushes, created in the constructor; CalculateColor only writes
            /// by index and never adds or removes, so the count stays 8.
            /// </summary>
            public global::Caliburn.Micro.BindableCollection<Brush> LEDs { get; }

            public List<TabRSSILEDBarViewModelAntennaClass> AntennaProperties { get; set; }

            /// <summary>
            /// Fills the eight LED slots with transparent brushes, then assigns the getter-only
            /// property, which only a constructor can set.
            /// </summary>
            public TabRSSILEDBarViewModelAntennaClass()
            {
                var LEDs = new BindableCollection<Brush>();
                LEDs.Add(Brushes.Transparent);
                LEDs.Add(Brushes.Transparent);
                LEDs.Add(Brushes.Transparent);
                LEDs.Add(Brushes.Transparent);
                LEDs.Add(Brushes.Transparent);
                LEDs.Add(Brushes.Transparent);
                LEDs.Add(Brushes.Transparent);
                LEDs.Add(Brushes.Transparent);
                this.LEDs = LEDs;
            }
        }
    }
}
