/*
 * View model for a tab that lists the tags the reader currently sees, lets the user pick one, and
 * then reads that tag in a loop, plotting RSSI and a phase-derived value into two rolling chart
 * collections. Before the loop, the scan makes sure the reader's extended result flag includes the
 * RSSI and phase bits. If it had to add them, it writes the original flag back afterwards. Start,
 * Stop, Cancel and the loop coordinate only through the shared _tagScanIsBusy and _tagScanCancel
 * flags. Every reader outcome is reported as a StatusDataClass message through the event
 * aggregator, and tab visibility is recomputed when reader or unlock messages arrive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Effects;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using WPFCustomControlLibrary;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Registers the class with MEF under the TabViewModelClass contract, so importers of that base
    /// type receive this tab.
    /// </summary>
    [Export(typeof(TabViewModelClass))]
    class TabTagScanViewModel :  TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ApplicationSettings _applicationSettings;
        public IGlobalReader GlobalReader { get; }

        #region Abbreviation
        public override string Abbreviation { get; set; } = Properties.Resources.AbbreviationTagScan;        
        #endregion

        #region DisplayName
        /// <summary>
        /// The name is fixed, and the setter discards any assignment.
        /// </summary>
        public override string DisplayName {
            get => "TagScan";
            set { }
        }
        #endregion

        #region IsBusy
        private bool _isBusy;
        /// <summary>
        /// Set only around tag-list refreshes (the RefreshTags action and activation). It is
        /// separate from TagScanIsBusy, which covers the scan loop.
        /// </summary>
        public override bool IsBusy {
            get { return _isBusy; }
            set {
                if (_isBusy != value) {
                    _isBusy = value;
                    NotifyOfPropertyChange("IsBusy");
                }
            }
        }
        #endregion

        #region ShowTab
        private bool _showTab;
        /// <summary>
        /// Computed by UpdateShowTab, not set directly by the view.
        /// </summary>
        public override bool ShowTab {
            get => _showTab;
            set {
                if (_showTab != value) {
                    _showTab = value;
                    NotifyOfPropertyChange("ShowTab");
                }
            }
        }
        #endregion

        #region TagScan
        #region Tags       
        private List<TagClass> _tags;
        /// <summary>
        /// Replaced as a whole by RefreshTagsTask. Because it is a plain List, the view learns of
        /// new tags only through this setter, which notifies even when the same reference is
        /// assigned.
        /// </summary>
        public List<TagClass> Tags {
            get => _tags;
            set {
                _tags = value;
                NotifyOfPropertyChange("Tags");
            }
        }
        #endregion

        #region Tag
        private TagClass _tag;
        /// <summary>
        /// Changing the selection re-evaluates CanStart, because Start needs a non-null tag.
        /// </summary>
        public TagClass Tag {
            get => _tag;
            set {
                if (_tag != value) {
                    _tag = value;
                    NotifyOfPropertyChange("Tag");
                    NotifyOfPropertyChange(() => CanStart);
                }
            }
        }
        #endregion

        #region Sleep
        private ushort _sleep;
        /// <summary>
        /// Pause in milliseconds between reads, passed to Task.Delay. The ushort type caps it at
        /// 65535 ms.
        /// </summary>
        public ushort Sleep {
            get { return _sleep; }
            set {
                if (_sleep != value) {
                    _sleep = value;
                    NotifyOfPropertyChange("Sleep");
                }
            }
        }
        #endregion

        #region NumberOfDatapoints
        private ushort _numberOfDatapoints = 100;
        /// <summary>
        /// Size of the rolling chart window, trimmed after every read. If it is lowered mid-scan,
        /// the next iteration removes several points at once. At 0, every point is removed right
        /// after it is added.
        /// </summary>
        public ushort NumberOfDatapoints {
            get => _numberOfDatapoints;
            set {
                if (_numberOfDatapoints != value) {
                    _numberOfDatapoints = value;
                    NotifyOfPropertyChange("NumberOfDatapoints");
                }
            }
        }
        #endregion

        #region Radar
        #region TagPhaseAngle
        private double _tagPhaseAngle;
        public double TagPhaseAngle {
            get => _tagPhaseAngle;
            set {
                // Accepts a new angle only if it differs from the stored one by at least 1.
                // Smaller changes are dropped, not stored. Example: with 10.0 stored, 10.6 is
                // ignored, while 11.2 is accepted.
                if (Math.Abs(_tagPhaseAngle - value) >= 1.0) {                    
                    _tagPhaseAngle = value;
                    NotifyOfPropertyChange("TagPhaseAngle");
                }
            }
        }
        #endregion
        #endregion

        #region Chart
        /// <summary>
        /// The RSSI and phase collections are kept in lockstep: each iteration adds one point to
        /// each and trims both together, so they always have equal counts and matching X values.
        /// </summary>
        public BindableCollection<ChartDataPoint> TagScanValuesRSSI { get; } = new BindableCollection<ChartDataPoint>();
        public BindableCollection<ChartDataPoint> TagScanValuesPhase { get; } = new BindableCollection<ChartDataPoint>();
        /// <summary>
        /// Fallback used when a collection is empty, so the first plotted X becomes 0 + 1 = 1.
        /// </summary>
        private readonly ChartDataPoint _defaultChartDataPoint = new ChartDataPoint(0, 0);
        #endregion

        /// <summary>
        /// Indicates whether or not the TagScan is busy
        /// </summary>
        #region TagScanIsBusy
        private bool _tagScanIsBusy;
        /// <summary>
        /// True while Start awaits TagScanTask. It drives the three Can* guards, and Cancel polls
        /// it to know when the scan has fully finished.
        /// </summary>
        public bool TagScanIsBusy {
            get { return _tagScanIsBusy; }
            set {
                if (_tagScanIsBusy != value) {
                    _tagScanIsBusy = value;
                    NotifyOfPropertyChange("TagScanIsBusy");
                    NotifyOfPropertyChange(() => CanRefreshTags);
                    NotifyOfPropertyChange(() => CanStart);
                    NotifyOfPropertyChange(() => CanStop);
                }
            }
        }
        #endregion

        /// <summary>
        /// Indicates whether or not the TagScan should be canceled
        /// </summary>
        #region TagScanCancel
        private bool _tagScanCancel;
        /// <summary>
        /// Checked by the scan loop before each read and before each delay. Start resets it to
        /// false.
        /// </summary>
        public bool TagScanCancel {
            get { return _tagScanCancel; }
            set {
                if (_tagScanCancel != value) {
                    _tagScanCancel = value;
                    NotifyOfPropertyChange("TagScanCancel");
                    NotifyOfPropertyChange(() => CanStop);
                }
            }
        }
        #endregion

        #region RefreshTags
        /// <summary>
        /// Caliburn.Micro guard convention: the RefreshTags action is disabled while a scan is
        /// running.
        /// </summary>
        public bool CanRefreshTags => !_tagScanIsBusy;
        /// <summary>
        /// async void action called by the view, so exceptions from RefreshTagsTask are not
        /// observed by any caller.
        /// </summary>
        public async void RefreshTags()
        {
            IsBusy = true;
            await RefreshTagsTask();
            IsBusy = false;
        }
        #endregion

        #region Start
        public bool CanStart => !_tagScanIsBusy && _tag != null;
        /// <summary>
        /// TagScanIsBusy is set first so that all Can* guards update before the first await. The
        /// cancel flag is cleared so that a previous Stop does not end the new loop immediately.
        /// </summary>
        public async void Start()
        {
            if (_tag != null) {
                TagScanIsBusy = true;
                TagScanCancel = false;
                StartGlowState = GlowBehavior.GlowState.OK;
                await TagScanTask(_tag);
                TagScanIsBusy = false;
            }
        }
        #endregion

        #region Stop
        /// <summary>
        /// Enabled only while a scan runs and no stop has been requested yet, so one click disables
        /// the button.
        /// </summary>
        public bool CanStop => _tagScanIsBusy && !_tagScanCancel;
        public void Stop()
        {
            // Does not interrupt an in-flight read. The loop notices the flag at its next check,
            // and the extended result flag is then restored before TagScanIsBusy clears.
            TagScanCancel = true;
            StopGlowState = GlowBehavior.GlowState.OK;
        }
        #endregion
        #endregion

        #region Glow
        #region RefreshTagsGlowState
        private GlowBehavior.GlowState _refreshTagsGlowState;
        /// <summary>
        /// Unlike most properties here, the glow setters notify on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public GlowBehavior.GlowState RefreshTagsGlowState
        {
            get => _refreshTagsGlowState;
            set
            {
                _refreshTagsGlowState = value;
                NotifyOfPropertyChange("RefreshTagsGlowState");
            }
        }
        #endregion

        #region StartGlowState
        private GlowBehavior.GlowState _startGlowState;
        public GlowBehavior.GlowState StartGlowState
        {
            get => _startGlowState;
            set
            {
                _startGlowState = value;
                NotifyOfPropertyChange("StartGlowState");
            }
        }
        #endregion

        #region StopGlowState
        private GlowBehavior.GlowState _stopGlowState;
        public GlowBehavior.GlowState StopGlowState
        {
            get => _stopGlowState;
            set
            {
                _stopGlowState = value;
                NotifyOfPropertyChange("StopGlowState");
            }
        }
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// The viewmodel for the TagScanView
        /// </summary>
        [ImportingConstructor]
        public TabTagScanViewModel(IEventAggregator eventAggregator, ApplicationSettings applicationSettings, IGlobalReader globalReader)
        {
            _eventAggregator = eventAggregator;
            // Subscribing on the UI thread means HandleAsync runs there, which matters for the
            // property changes it triggers.
            _eventAggregator.SubscribeOnUIThread(this);

            _applicationSettings = applicationSettings;

            GlobalReader = globalReader;

            // Visibility is computed once here. After that it changes only through HandleAsync
            // messages.
            UpdateShowTab();
        }
        private void UpdateShowTab()
        {
            // Shown in development mode, or when the reader has the Linux module and the unlock
            // password has been entered.
            ShowTab = (GlobalDevelopment.DevelopmentTrue || (GlobalReader.HasLinuxModule && _applicationSettings.UnlockPasswordEntered));
        }
        #endregion

        #region RefreshTagsTask()
        /// <summary>
        /// Reads the tag list from the reader and checks three levels in order: reader error code,
        /// timeout, then result flag. Tags are collected only when all three succeed. Every path
        /// sets a glow state and publishes a status message.
        /// </summary>
        private async Task RefreshTagsTask()
        {
            List<TagClass> tags = new List<TagClass>();

            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSyncGetEPCs> taskResult = await ReaderFunctions.SyncGetEPCsTask();

            if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR) {
                if (!taskResult.Timeout) {
                    if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR) {                        
                        // Each EPC entry becomes a TagClass holding its EPC and the port it was
                        // seen on.
                        tags.AddRange(taskResult.ResultData.EPCList.Select(c => new TagClass(c.pEPC, c.ubPort)));
                        RefreshTagsGlowState = GlowBehavior.GlowState.OK;                        
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncGetEPCs: " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                    }
                    else {
                        if(taskResult.ResultData.ResultFlag == tResultFlag.NOSTANDARD)
                        {
                            // A missing communication standard is also broadcast as a Caliburn
                            // message, on a background thread, for other listeners.
                            await _eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(Caliburn.EnumMessageType.NoCommunicationStandard));
                        }
                        // Only NOTAG with ShowNoTagAsWarning enabled shows a warning glow; every
                        // other failure shows an error. The status message that follows is still
                        // sent with the Error type.
                        RefreshTagsGlowState = taskResult.ResultData.ResultFlag == tResultFlag.NOTAG && _applicationSettings.ShowNoTagAsWarning ? GlowBehavior.GlowState.Warning : GlowBehavior.GlowState.Error;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncGetEPCs: " + TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                    }
                }
                else {
                    RefreshTagsGlowState = GlowBehavior.GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncGetEPCs: " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else {
                RefreshTagsGlowState = GlowBehavior.GlowState.Error;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncGetEPCs: " + TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode), Classes.EnumMessageType.Error));
            }

            // Runs on failure too, so a failed refresh leaves an empty list and a null Tag, which
            // disables Start.
            Tags = tags;
            Tag = tags.FirstOrDefault();
        }
        #endregion      

        #region TagScanTask()
        /// <summary>
        /// Task used for TagScan
        /// </summary>
        /// <returns></returns>
        private async Task TagScanTask(TagClass tag)
        {
            // Both bits are required: HasFlag below is true only if RSSI and phase are both
            // already set.
            tExtendedResultFlagMask targetExtendedResultFlag = tExtendedResultFlagMask.EXTENDED_RESULT_FLAG_RSSI | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE;

            // Stays true only if the flag was read and either both bits were already present or
            // setting them succeeded. The read loop runs only when it is true.
            bool ok = true;

            TagScanValuesRSSI.Clear();
            TagScanValuesPhase.Clear();

            //Get Extended Result Flag
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructGetExtendedResultFlag> taskResultGetExtendedResultFlag = await ReaderFunctions.GetExtendedResultFlagTask();
            if (taskResultGetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR) {
                if (!taskResultGetExtendedResultFlag.Timeout) {
                    // Writes only when a bit is missing. It ORs in the target bits so that the
                    // reader's other flag bits are kept.
                    if (!taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag.HasFlag(targetExtendedResultFlag)) {
                        //Set Extended Result Flag
                        ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSetExtendedResultFlag> taskResultSetExtendedResultFlag = await ReaderFunctions.SetExtendedResultFlagTask(taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag | targetExtendedResultFlag);

                        if (taskResultSetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR) {
                            if (!taskResultSetExtendedResultFlag.Timeout) {
                                if (taskResultSetExtendedResultFlag.ResultData.ResultFlag == tResultFlag.NOERROR) {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag | targetExtendedResultFlag, Properties.Resources.Successful), Classes.EnumMessageType.Info));
                                }
                                else {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag | targetExtendedResultFlag, TranslateResultFlag.Translate(taskResultSetExtendedResultFlag.ResultData.ResultFlag)), Classes.EnumMessageType.Error));
                                }
                            }
                            else {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag | targetExtendedResultFlag, Properties.Resources.Timeout), Classes.EnumMessageType.Error));
                            }
                        }
                        else {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag | targetExtendedResultFlag, TranslateReaderErrorCode.Translate(taskResultSetExtendedResultFlag.ReaderErrorCode)), Classes.EnumMessageType.Error));
                        }
                    }
                }
                else {
                    ok = false;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetExtendedResultFlag: " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else {
                ok = false;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetExtendedResultFlag: " + TranslateReaderErrorCode.Translate(taskResultGetExtendedResultFlag.ReaderErrorCode), Classes.EnumMessageType.Error));
            }

            if (ok) {
                while (!_tagScanCancel) {
                    // Continues X from the last stored point. After trimming, X keeps rising: with
                    // a window of 100, the 101st read leaves points X 2 to 101.
                    ChartDataPoint lastRSSIValue = TagScanValuesRSSI.DefaultIfEmpty(_defaultChartDataPoint).Last();
                    ChartDataPoint lastPhaseValue = TagScanValuesPhase.DefaultIfEmpty(_defaultChartDataPoint).Last();

                    // Reads from the EPC memory bank of the selected tag, addressed by its EPC.
                    ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSyncReadDataSpecific> taskResultSyncReadData = await ReaderFunctions.SyncReadDataSpecificTask(tag.EPC, 0, tTagMemoryBank.EPC, 2, 1, false);

                    // A read counts as valid only if there is no reader error, no timeout, a
                    // NOERROR result, exactly one entry, and no tag error on that entry.
                    if (taskResultSyncReadData.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultSyncReadData.Timeout && taskResultSyncReadData.ResultData.ResultFlag == tResultFlag.NOERROR && taskResultSyncReadData.ResultData.EPCList.Length == 1 && taskResultSyncReadData.ResultData.EPCList[0].enTagErrorCode == tTagErrorCode.NOERROR) {
                        TagScanValuesRSSI.Add(new ChartDataPoint(lastRSSIValue.X + 1, taskResultSyncReadData.ResultData.EPCList[0].ubRSSI));
                        // Plots cos(π/2 + p·π/900)·90, which equals −sin(p/5 degrees)·90 and stays
                        // within −90 to 90. Example: p = 0 gives 0, p = 450 gives cos(π)·90 = −90,
                        // and p = 225 gives about −63.6.
                        TagScanValuesPhase.Add(new ChartDataPoint(lastPhaseValue.X + 1, (Math.Cos(Math.PI/2 + taskResultSyncReadData.ResultData.EPCList[0].uwTagPhase*Math.PI/900)*90)));
                        // Uses the same 1/5 scaling as the chart, with the sign flipped. Example:
                        // p = 450 gives −90.
                        TagPhaseAngle = taskResultSyncReadData.ResultData.EPCList[0].uwTagPhase / -5d;
                    }
                    else {
                        // A failed read still adds a point at RSSI 30 and phase −90, so X keeps
                        // advancing and the gap shows in both charts.
                        TagScanValuesRSSI.Add(new ChartDataPoint(lastRSSIValue.X + 1, 30));
                        TagScanValuesPhase.Add(new ChartDataPoint(lastPhaseValue.X + 1, -90));
                    }

                    // Trims both collections based on the RSSI count, which relies on the lockstep
                    // invariant.
                    while (TagScanValuesRSSI.Count > NumberOfDatapoints) {
                        TagScanValuesRSSI.RemoveAt(0);
                        TagScanValuesPhase.RemoveAt(0);
                    }

                    // Skips the delay once a stop has been requested during the read, so the loop
                    // ends without waiting a further Sleep interval.
                    if (!_tagScanCancel) {
                        await Task.Delay(_sleep);
                    }
                }
            }

            //Reset Extended Result Flag (if success)
            if (taskResultGetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetExtendedResultFlag.Timeout) {
                // Writes back the flag value read before the scan, not the value with the target
                // bits added.
                if (!taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag.HasFlag(targetExtendedResultFlag)) {
                    ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSetExtendedResultFlag> taskResultSetExtendedResultFlag = await ReaderFunctions.SetExtendedResultFlagTask(taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag);

                    if (taskResultSetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR) {
                        if (!taskResultSetExtendedResultFlag.Timeout) {
                            if (taskResultSetExtendedResultFlag.ResultData.ResultFlag == tResultFlag.NOERROR) {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Properties.Resources.Successful), Classes.EnumMessageType.Info));
                            }
                            else {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, TranslateResultFlag.Translate(taskResultSetExtendedResultFlag.ResultData.ResultFlag)), Classes.EnumMessageType.Error));
                            }
                        }
                        else {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Properties.Resources.Timeout), Classes.EnumMessageType.Error));
                        }
                    }
                    else {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, TranslateReaderErrorCode.Translate(taskResultSetExtendedResultFlag.ReaderErrorCode)), Classes.EnumMessageType.Error));
                    }
                }
            }
        }
        #endregion

        #region TabExtern
        /// <summary>
        /// Refreshes the tag list on every activation, but only when a reader is connected.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            if (GlobalReader.IsConnected) {
                IsBusy = true;
                await RefreshTagsTask();
                IsBusy = false;
            }
        }
        /// <summary>
        /// Waits for any running scan to stop and restore the reader flag before the base
        /// deactivation runs.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await Cancel();
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        /// <summary>
        /// Requests a stop, then polls every 100 ms until Start clears TagScanIsBusy, which happens
        /// only after the flag restore finishes. If no scan is running, it returns at once.
        /// </summary>
        private async Task Cancel()
        {
            if (_tagScanIsBusy) {
                TagScanCancel = true;
                while (_tagScanIsBusy) {
                    await Task.Delay(100);
                }
            }
        }

        /// <summary>
        /// A reader disconnect stops the scan. Unlock and Linux-module changes recompute tab
        /// visibility. All other message types are ignored.
        /// </summary>
        public async Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                case Caliburn.EnumMessageType.ReaderDisconnected:
                    await Cancel();
                    break;

                case Caliburn.EnumMessageType.UnlockPasswordEntered:
                case Caliburn.EnumMessageType.LinuxModuleHasChanged:
                    UpdateShowTab();
                    break;
            }
        }
        #endregion
    }
}
