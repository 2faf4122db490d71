/*
 * Runs continuous RFID tag reading for one tab and shows the results in a live list. StartReading
 * picks one of four loops: synchronous or asynchronous, and each either sends reader commands or
 * only listens. Every loop swaps in local result callbacks that queue tag batches and signal a
 * semaphore, then drains the queue into _tags, optionally appends CSV lines, and finally restores
 * the reader's default handlers and extended result flags. Background changes to _tags happen
 * under _readTagsLock, and four CollectionViewSources over that collection feed the main list and
 * three filtered split views. Loops stop cooperatively when TaskCancelled becomes true.
 */
using Caliburn.Micro;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Converter;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Exported under the TabViewModelClass contract, so MEF composition supplies it wherever that
    /// contract is imported, and receives CaliburnMessageClass messages in HandleAsync through
    /// IHandle.
    /// </summary>
    [Export(typeof(TabViewModelClass))]
    internal class TabBasicReadingViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        /// <summary>
        /// Used both to publish StatusDataClass status lines and CaliburnMessageClass notifications
        /// and, through the constructor subscription, to receive messages.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogManager _dialogManager;
        private readonly IDialogCoordinator _dialogCoordinator;

        #region fields
        private bool _isBusy;
        /// <summary>
        /// Extended result flag mask the reader had before a reading loop started.
        /// SetNewExtendedResultFlagMask fills it and SetOldExtendedResultFlagMask writes it back,
        /// so it must be captured before it is restored.
        /// </summary>
        private tExtendedResultFlagMask _oldExtendedResultFlagMask;
        /// <summary>
        /// Extended result flags that each reading loop needs. It is rebuilt on every
        /// SetNewExtendedResultFlagMask call and tested again on restore.
        /// </summary>
        private tExtendedResultFlagMask _newExtendedResultFlagMask;

        /// <summary>
        /// Source for the main list; it also carries the optional EPC grouping set by TagGrouping.
        /// </summary>
        private readonly CollectionViewSource _readTagsCollectionViewSource;
        /// <summary>
        /// The left, center and right sources share _tags with the main one but hold their own
        /// filters, which ApplyReadTagsViewFilter sets for the split view.
        /// </summary>
        private readonly CollectionViewSource _readTagsCollectionViewSourceLeft;
        private readonly CollectionViewSource _readTagsCollectionViewSourceCenter;
        private readonly CollectionViewSource _readTagsCollectionViewSourceRight;
        /// <summary>
        /// Single store of read tags behind all four views, holding one row per combination of
        /// port/property byte, EPC bytes and PC_T bit. Background tasks change it only while
        /// holding _readTagsLock.
        /// </summary>
        private readonly BindableCollection<TagWithDataClass2> _tags = new BindableCollection<TagWithDataClass2>();
        /// <summary>
        /// Async mutex with initial count 1 guarding _tags. A SemaphoreSlim is used because holders
        /// await while owning it, which a lock statement does not allow.
        /// </summary>
        private readonly SemaphoreSlim _readTagsLock = new SemaphoreSlim(1);
        private TagWithDataClass2 _selectedTag;
        private bool _tagGrouping;
        private bool _showGroupDetails = true;
        private bool _isSplitViewChecked;
        /// <summary>
        /// Chosen split mode. The constructor preselects the first entry of SplitViewItemsSource.
        /// </summary>
        private KeyValuePair<string, EnumSplitView> _splitViewSelectedItem;
        private bool _isShowDataAsChecked;
        private KeyValuePair<string, EnumCoding> _showDataAsSelectedItem;
        private bool _readAsynchronous;
        private bool _listenForEvent;
        private bool _readDataChecked;
        private bool _memoryBankCheckedReadExactly;
        /// <summary>
        /// Hex text entered by the user, kept in step with _memoryAddressRead by the
        /// MemoryAddressReadAsString setter.
        /// </summary>
        private string _memoryAddressReadAsString = "0";
        /// <summary>
        /// Parsed start word address. It is passed to every read-data command and stored with each
        /// TagDataClass word.
        /// </summary>
        private uint _memoryAddressRead;
        /// <summary>
        /// Number of words to read per data command. It defaults to 255 and becomes 0 when the
        /// bound box is emptied.
        /// </summary>
        private byte _wordCount = 255;
        private bool _breakAfterReadingChecked;
        /// <summary>
        /// Pause in milliseconds, passed to Task.Delay, before the synchronous loop sends its next
        /// command.
        /// </summary>
        private int _breakAfterReadingFor;
        private bool _bulkReadingChecked;
        /// <summary>
        /// Argument for SyncBulkGetEPCs when bulk reading is selected.
        /// </summary>
        private ushort _bulkReadingFor;
        /// <summary>
        /// Replaced with a new instance whenever data or coding display options change, so bound
        /// grids pick their cell templates again.
        /// </summary>
        private DataTemplateSelector _cellTemplateSelector = new TabBasicReadingCellTemplateSelector();
        /// <summary>
        /// Bank read by the data commands. Value is cast to tTagMemoryBank for the reader, and Key
        /// is stored on the tag rows and content entries.
        /// </summary>
        private MemoryBankClass _memoryBank = MemoryBankClass.MemoryBankTID;
        private bool _uiEnabled = true;
        /// <summary>
        /// True from StartReading until the chosen loop returns; it drives CanStartReading and
        /// CanStopReading.
        /// </summary>
        private bool _taskRunning;
        /// <summary>
        /// Cooperative stop flag polled by all four reading loops. It is set by StopReadingTask, by
        /// error paths and by a STOP state from the reader.
        /// </summary>
        private bool _taskCancelled;
        /// <summary>
        /// Polls the reader's tag rate during asynchronous reading. The constructor sets it up as a
        /// 2 s one-shot, and it is restarted after each successful query.
        /// </summary>
        private readonly System.Timers.Timer _tagRateTimer = new System.Timers.Timer();
        /// <summary>
        /// Reads per second. The synchronous loop computes it locally; the asynchronous modes fetch
        /// it from the reader.
        /// </summary>
        private double _tagRate;
        private int _uniqueTags;
        private bool _saveToFile;
        /// <summary>
        /// Enables pruning of tags not seen in a cycle. _isRemoveRedTagsAfterSecondsChecked chooses
        /// between an age in seconds and a count of missed cycles, both compared with
        /// _removeRedTagsAfterValue.
        /// </summary>
        private bool _isRemoveRedTagsChecked;
        private bool _isRemoveRedTagsAfterSecondsChecked;
        private ushort _removeRedTagsAfterValue;

        private bool _expertSettingsIsExpanded;
        /// <summary>
        /// Mirrors of reader configuration values. RefreshExpertSettingsTask reads them from the
        /// reader, and SetParameterByConfigId writes them back.
        /// </summary>
        private bool _transmitSelectIfNoFilterIsOn;
        private bool _transmitGetEPCsPreSelect;
        private bool _selfJammerCancelation;
        private bool _automaticIsolationControl;

        /// <summary>
        /// Antenna descriptions for ports 1 to 4, stored at index port-1. A null slot means the
        /// port is beyond the reader's port count or its info query failed. The table turns the
        /// high nibble of a tag's port byte into a property name and drives the property-based
        /// split filters.
        /// </summary>
        private readonly EVSANEXAntennaClass[] _evsanexAntennas = new EVSANEXAntennaClass[4];

        /// <summary>
        /// Visual feedback states for the Start, Stop and Clear buttons, set to Hint or Error after
        /// the matching action.
        /// </summary>
        private Effects.GlowBehavior.GlowState _startReadingGlowState;
        private Effects.GlowBehavior.GlowState _stopReadingGlowState;
        private Effects.GlowBehavior.GlowState _clearGlowState;
        #endregion

        #region properties

        #region view properties

        public override string DisplayName { get; set; } = Properties.Resources.BasicReading;
        public override string Abbreviation { get; set; } = Properties.Resources.AbbreviationBasicReading;

        /// <summary>
        /// Display text paired with each split mode for the selector. The first entry becomes the
        /// initial selection.
        /// </summary>
        public List<KeyValuePair<string, EnumSplitView>> SplitViewItemsSource { get; } =
            new List<KeyValuePair<string, EnumSplitView>>
            {
                new KeyValuePair<string, EnumSplitView>(Resources.AntennaPropertyLCR, EnumSplitView.AntennaPropertyLCR),
                new KeyValuePair<string, EnumSplitView>(Resources.AntennaPort123, EnumSplitView.AntennaPort123)
            };

        /// <summary>
        /// Coding choices for showing tag data. Selecting one rebuilds the cell template selector.
        /// </summary>
        public List<KeyValuePair<string, EnumCoding>> ShowDataAsItemsSource { get; } =
            new List<KeyValuePair<string, EnumCoding>>
            {
                new KeyValuePair<string, EnumCoding>("UTF-8", EnumCoding.UTF8),
                new KeyValuePair<string, EnumCoding>("ISO 17367", EnumCoding.ISO17367)
            };

        public ReaderStartV3.Globals.IGlobalReader GlobalReader { get; }
        public ReaderStartV3.Globals.ApplicationSettings ApplicationSettings { get; }
        public override bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }
        #endregion

        #region model properties
        /// <summary>
        /// Main view over _tags. TagGrouping adds and removes grouping on it.
        /// </summary>
        public ICollectionView ReadTagsView => _readTagsCollectionViewSource.View;
        /// <summary>
        /// Split views over the same _tags. Each shows only the items passed by the filter that
        /// ApplyReadTagsViewFilter installs.
        /// </summary>
        public ICollectionView ReadTagsViewLeft => _readTagsCollectionViewSourceLeft.View;
        public ICollectionView ReadTagsViewCenter => _readTagsCollectionViewSourceCenter.View;
        public ICollectionView ReadTagsViewRight => _readTagsCollectionViewSourceRight.View;

        public TagWithDataClass2 SelectedTag
        {
            get => _selectedTag;
            set
            {
                // Every assignment first raises a change with the field cleared. When the new
                // value is not null, a second change follows with the new tag, so a grid sees a
                // transition even when the same row is chosen again.
                _selectedTag = null;
                NotifyOfPropertyChange();

                if (_selectedTag != value)
                {
                    _selectedTag = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanRemoveEntry);
                }
            }
        }

        public bool ReadAsynchronous
        {
            get => _readAsynchronous;
            set => Set(ref _readAsynchronous, value);
        }

        public bool ListenForEvent
        {
            get => _listenForEvent;
            set => Set(ref _listenForEvent, value);
        }

        public bool ReadDataChecked
        {
            get => _readDataChecked;
            set
            {
                if (_readDataChecked != value)
                {
                    _readDataChecked = value;
                    // Toggling data reading assigns a new template selector instance so bound
                    // cells choose their templates again. The loops read this flag for every entry
                    // to decide whether to store data words.
                    CellTemplateSelector = new TabBasicReadingCellTemplateSelector();
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool MemoryBankCheckedReadExactly
        {
            get => _memoryBankCheckedReadExactly;
            set => Set(ref _memoryBankCheckedReadExactly, value);
        }

        public string MemoryAddressReadAsString
        {
            get => _memoryAddressReadAsString;
            set
            {
                if (_memoryAddressReadAsString != value)
                {
                    _memoryAddressReadAsString = value;
                    // The text is parsed as plain hex digits with the invariant culture. A "0x"
                    // prefix or any other invalid text fails, leaves _memoryAddressRead at 0 and
                    // rewrites the text to "0". For example, "1A" gives 26 and keeps the text,
                    // while "G1" becomes "0".
                    if (!uint.TryParse(_memoryAddressReadAsString, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _memoryAddressRead))
                        _memoryAddressReadAsString = _memoryAddressRead.ToString("X");

                    NotifyOfPropertyChange();
                }
            }
        }

        public byte? WordCount
        {
            get => _wordCount;
            set
            {
                // An emptied nullable box yields 0 through GetValueOrDefault, and the byte type
                // caps the count at 255.
                var newValue = value.GetValueOrDefault();
                if (_wordCount != newValue)
                {
                    _wordCount = newValue;
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool IsSplitViewChecked
        {
            get => _isSplitViewChecked;
            set
            {
                if (_isSplitViewChecked != value)
                {
                    _isSplitViewChecked = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => SplitViewVisibility);
                    NotifyOfPropertyChange(() => SplitViewRowHeight);
                    // Filters are reapplied on every toggle. Switching off clears them, so the
                    // side views would show every tag again.
                    ApplyReadTagsViewFilter();
                }
            }
        }

        /// <summary>
        /// This setter always notifies and refilters, even when the same mode is chosen again.
        /// </summary>
        public KeyValuePair<string, EnumSplitView> SplitViewSelectedItem
        {
            get => _splitViewSelectedItem;
            set
            {
                _splitViewSelectedItem = value;
                NotifyOfPropertyChange();
                ApplyReadTagsViewFilter();
            }
        }

        /// <summary>
        /// The split area collapses only at runtime while split view is off; in the designer it is
        /// always visible.
        /// </summary>
        public Visibility SplitViewVisibility => (!Helper.IsInDesignModeCheck.IsInDesignModeStatic && !_isSplitViewChecked) ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Reports zero height while split view is off. Every user resize is still written to
        /// ApplicationSettings.BRSplitViewHeight, so the stored height returns when split view is
        /// turned on again.
        /// </summary>
        public GridLength SplitViewRowHeight
        {
            get => _isSplitViewChecked ? ApplicationSettings.BRSplitViewHeight : new GridLength(0);
            set => ApplicationSettings.BRSplitViewHeight = value;
        }

        public bool IsShowDataAsChecked
        {
            get => _isShowDataAsChecked;
            set
            {
                if (_isShowDataAsChecked != value)
                {
                    _isShowDataAsChecked = value;
                    CellTemplateSelector = new TabBasicReadingCellTemplateSelector();
                    NotifyOfPropertyChange();
                }
            }
        }

        public KeyValuePair<string, EnumCoding> ShowDataAsSelectedItem
        {
            get => _showDataAsSelectedItem;
            set
            {
                _showDataAsSelectedItem = value;
                // Any coding choice, even a repeated one, rebuilds the selector and notifies.
                CellTemplateSelector = new TabBasicReadingCellTemplateSelector();
                NotifyOfPropertyChange();
            }
        }

        public DataTemplateSelector CellTemplateSelector
        {
            get => _cellTemplateSelector;
            private set => Set(ref _cellTemplateSelector, value);
        }

        public MemoryBankClass MemoryBank
        {
            get => _memoryBank;
            set => Set(ref _memoryBank, value);
        }

        public bool BreakAfterReadingChecked
        {
            get => _breakAfterReadingChecked;
            set => Set(ref _breakAfterReadingChecked, value);
        }

        /// <summary>
        /// A cleared numeric box arrives as null and is stored as 0, which means Task.Delay(0)
        /// between commands.
        /// </summary>
        public int? BreakAfterReadingFor
        {
            get => _breakAfterReadingFor;
            set => Set(ref _breakAfterReadingFor, value ?? 0);
        }

        public bool BulkReadingChecked
        {
            get => _bulkReadingChecked;
            set => Set(ref _bulkReadingChecked, value);
        }

        /// <summary>
        /// Null from a cleared box is stored as 0 and then passed unchanged to SyncBulkGetEPCs.
        /// </summary>
        public ushort? BulkReadingFor
        {
            get => _bulkReadingFor;
            set => Set(ref _bulkReadingFor, value ?? 0);
        }

        public bool UIEnabled
        {
            get => _uiEnabled;
            set => Set(ref _uiEnabled, value);
        }

        public bool TaskRunning
        {
            get => _taskRunning;
            set
            {
                if (_taskRunning != value)
                {
                    _taskRunning = value;
                    NotifyOfPropertyChange();
                    // Raising the Can properties here lets Caliburn's guard convention enable and
                    // disable the StartReading and StopReading actions.
                    NotifyOfPropertyChange(() => CanStartReading);
                    NotifyOfPropertyChange(() => CanStopReading);
                }
            }
        }

        public bool TaskCancelled
        {
            get => _taskCancelled;
            set
            {
                if (_taskCancelled != value)
                {
                    _taskCancelled = value;
                    NotifyOfPropertyChange();
                    // Only CanStopReading depends on this flag, so a stop can be requested once
                    // per run.
                    NotifyOfPropertyChange(() => CanStopReading);
                }
            }
        }

        public double TagRate
        {
            get => _tagRate;
            set
            {
                // Changes below 0.1 are dropped to limit notifications. A move from 12.30 to 12.35
                // is ignored, and so is setting 0 while the value is 0.05.
                if (Math.Abs(_tagRate - value) < 0.1)
                    return;

                _tagRate = value;
                NotifyOfPropertyChange();
            }
        }

        public bool SaveToFile
        {
            get => _saveToFile;
            set => Set(ref _saveToFile, value);
        }

        public bool TagGrouping
        {
            get => _tagGrouping;
            set
            {
                if (_tagGrouping != value)
                {
                    _tagGrouping = value;

                    // DeferRefresh batches the group change into one refresh of the main view.
                    // Grouping is by the formatted EPC string, so one tag seen on several ports or
                    // properties forms a single group.
                    using (ReadTagsView.DeferRefresh())
                    {
                        if (_tagGrouping)
                        {
                            ReadTagsView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(TagClass.EPCAsFormattedString)));
                        }
                        else
                        {
                            ReadTagsView.GroupDescriptions.Clear();
                        }
                    }

                    NotifyOfPropertyChange();
                }
            }
        }

        public bool ShowGroupDetails
        {
            get => _showGroupDetails;
            set
            {
                if (_showGroupDetails != value)
                {
                    _showGroupDetails = value;

                    // Hiding group details also clears the selection, which turns CanRemoveEntry
                    // off.
                    if (!_showGroupDetails)
                        SelectedTag = null;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Count of distinct EPCs across _tags. It can be lower than the row count when an EPC was
        /// seen on more than one port, property or PC_T value.
        /// </summary>
        public int UniqueTags
        {
            get => _uniqueTags;
            set => Set(ref _uniqueTags, value);
        }

        public bool ExpertSettingsIsExpanded
        {
            get => _expertSettingsIsExpanded;
            set
            {
                if (_expertSettingsIsExpanded != value)
                {
                    _expertSettingsIsExpanded = value;
                    // Expanding the panel reads the current reader values on a background task;
                    // collapsing it sends nothing.
                    if (_expertSettingsIsExpanded)
                        Task.Run(RefreshExpertSettingsTask);

                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// The expert setters only store the value; SetParameterByConfigId is what sends it to the
        /// reader.
        /// </summary>
        public bool TransmitSelectIfNoFilterIsOn
        {
            get => _transmitSelectIfNoFilterIsOn;
            set => Set(ref _transmitSelectIfNoFilterIsOn, value);
        }

        public bool TransmitGetEPCsPreSelect
        {
            get => _transmitGetEPCsPreSelect;
            set => Set(ref _transmitGetEPCsPreSelect, value);
        }

        public bool SelfJammerCancelation
        {
            get => _selfJammerCancelation;
            set => Set(ref _selfJammerCancelation, value);
        }

        public bool AutomaticIsolationControl
        {
            get => _automaticIsolationControl;
            set => Set(ref _automaticIsolationControl, value);
        }
        #endregion

        #region glow effects
        /// <summary>
        /// Assigning always notifies, even when the state is unchanged.
        /// </summary>
        public Effects.GlowBehavior.GlowState StartReadingGlowState
        {
            get => _startReadingGlowState;
            set
            {
                _startReadingGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState StopReadingGlowState
        {
            get => _stopReadingGlowState;
            set
            {
                _stopReadingGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState ClearGlowState
        {
            get => _clearGlowState;
            set
            {
                _clearGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        #region ui states
        /// <summary>
        /// Start is allowed whenever no loop is running.
        /// </summary>
        public bool CanStartReading => !_taskRunning;
        /// <summary>
        /// Stop is offered only while a loop runs and no stop has been requested yet.
        /// </summary>
        public bool CanStopReading => _taskRunning && !_taskCancelled;
        public bool CanRemoveEntry => _selectedTag != null;
        #endregion

        #region red tags
        public bool IsRemoveRedTagsChecked
        {
            get => _isRemoveRedTagsChecked;
            set => Set(ref _isRemoveRedTagsChecked, value);
        }

        public bool IsRemoveRedTagsAfterSecondsChecked
        {
            get => _isRemoveRedTagsAfterSecondsChecked;
            set => Set(ref _isRemoveRedTagsAfterSecondsChecked, value);
        }

        /// <summary>
        /// Threshold for red-tag removal: seconds since LastRead or a NonReads count, depending on
        /// _isRemoveRedTagsAfterSecondsChecked. Null becomes 0, and with 0 the seconds rule removes
        /// any tag not read in the current batch.
        /// </summary>
        public ushort? RemoveRedTagsAfterValue
        {
            get => _removeRedTagsAfterValue;
            set => Set(ref _removeRedTagsAfterValue, value ?? 0);
        }
        #endregion
        #endregion

        #region constructor
        /// <summary>
        /// MEF calls this constructor with the shared services and reader. It subscribes for
        /// aggregator messages and creates the four view sources before any view binds to them.
        /// </summary>
        [ImportingConstructor]
        public TabBasicReadingViewModel(
            IEventAggregator eventAggregator, 
            IDialogManager dialogManager, 
            IDialogCoordinator dialogCoordinator, 
            ReaderStartV3.Globals.IGlobalReader globalReader,
            ReaderStartV3.Globals.ApplicationSettings applicationSettings)
        {
            _eventAggregator = eventAggregator;
            // Messages are delivered to HandleAsync on the UI thread.
            _eventAggregator.SubscribeOnUIThread(this);
            _dialogManager = dialogManager;
            _dialogCoordinator = dialogCoordinator;

            GlobalReader = globalReader;
            ApplicationSettings = applicationSettings;

            // With AutoReset false the timer fires once. TagRateTimerOnElapsed starts it again
            // only after a successful query, so polls never overlap, and a failed query ends
            // polling until a loop starts the timer again.
            _tagRateTimer.Interval = 2000;
            _tagRateTimer.AutoReset = false;

            // All four sources wrap the same collection, so each added tag appears in every view
            // whose filter admits it.
            _readTagsCollectionViewSource = new CollectionViewSource
            {
                Source = _tags
            };

            _readTagsCollectionViewSourceLeft = new CollectionViewSource
            {
                Source = _tags
            };

            _readTagsCollectionViewSourceCenter = new CollectionViewSource
            {
                Source = _tags
            };

            _readTagsCollectionViewSourceRight = new CollectionViewSource
            {
                Source = _tags
            };

            // The first split mode and coding are assigned to the fields directly, bypassing the
            // setters, so no filter is applied and no template is rebuilt at construction.
            _splitViewSelectedItem = SplitViewItemsSource.FirstOrDefault();
            _showDataAsSelectedItem = ShowDataAsItemsSource.FirstOrDefault();
        }
        #endregion

        #region events
        private async void TagRateTimerOnElapsed(object o, ElapsedEventArgs __)
        {
            var result = await ReaderFunctionsClass.ReaderFunctions.ASyncGetTagRateTask();
            // The timer is re-armed only when the driver code, the timeout flag and the reader's
            // result flag all report success; the rate is stored through the TagRate setter and
            // its 0.1 threshold.
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR && result.Timeout == false && result.ResultData.ResultFlag == tResultFlag.NOERROR)
            {
                TagRate = result.ResultData.TagRate;
                _tagRateTimer.Start();
            }
        }
        #endregion

        #region actions
        /// <summary>
        /// Locks the UI, runs the loop chosen by the two mode flags on a thread-pool task, and
        /// unlocks once that loop returns.
        /// </summary>
        public async void StartReading()
        {
            UIEnabled = false;
            TaskRunning = true;
            TaskCancelled = false;
            StartReadingGlowState = Effects.GlowBehavior.GlowState.Hint;

            // Mode matrix: asynchronous plus listen waits for ASyncGetEPCs events; asynchronous
            // alone starts ASync commands; synchronous plus listen waits for SyncGetEPCs results;
            // synchronous alone sends Sync commands in a chain.
            if (_readAsynchronous)
            {
                if (_listenForEvent)
                    await Task.Run(ASyncGetEPCsWaitForEventTask).ConfigureAwait(false);
                else
                    await Task.Run(ASyncGetEPCsTask).ConfigureAwait(false);
            }
            else
            {
                if (_listenForEvent)
                    await Task.Run(SyncGetEPCsWaitForEventTask).ConfigureAwait(false);
                else
                    await Task.Run(SyncGetEPCsTask).ConfigureAwait(false);
            }

            TaskRunning = false;
            UIEnabled = true;
        }

        /// <summary>
        /// Fire-and-forget: the stop request runs on the thread pool, and the running loop ends by
        /// itself once it sees TaskCancelled.
        /// </summary>
        public void StopReading()
        {
            Task.Run(StopReadingTask);
        }

        /// <summary>
        /// In asynchronous command mode the reader is told to stop, and the loop ends when the
        /// reader's STOP state sets TaskCancelled through the status callback. In every other mode
        /// the flag is set directly and the loop sees it at its next check.
        /// </summary>
        private async Task StopReadingTask()
        {
            if (_readAsynchronous)
            {
                if (_listenForEvent)
                {
                    TaskCancelled = true;
                    StopReadingGlowState = Effects.GlowBehavior.GlowState.Hint;
                }
                else
                {
                    // The result is checked in three layers: driver error code, then timeout, then
                    // the reader's result flag. Each failure is reported with its own translated
                    // text and an Error glow, and TaskCancelled stays false here.
                    var result = await ReaderFunctionsClass.ReaderFunctions.ASyncStopCommandTask();
                    if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (result.Timeout == false)
                        {
                            if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"ASyncStopCommand: {Resources.Successful}", EnumMessageType.Info));
                                StopReadingGlowState = Effects.GlowBehavior.GlowState.Hint;
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"ASyncStopCommand: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Error));
                                StopReadingGlowState = Effects.GlowBehavior.GlowState.Error;
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"ASyncStopCommand: {Resources.Timeout}", EnumMessageType.Error));
                            StopReadingGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"ASyncStopCommand: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}", EnumMessageType.Error));
                        StopReadingGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
            }
            else
            {
                TaskCancelled = true;
                StopReadingGlowState = Effects.GlowBehavior.GlowState.Hint;
            }
        }

        /// <summary>
        /// Runs on the thread pool because ClearTask must wait for _readTagsLock, which a reading
        /// loop may be holding.
        /// </summary>
        public void Clear()
        {
            Task.Run(ClearTask);
        }

        private async Task ClearTask()
        {
            try
            {
                await _readTagsLock.WaitAsync();
                _tags.Clear();
            }
            finally
            {
                _ = _readTagsLock.Release();
            }

            // Counters are reset after the lock is released. A loop that is still running recounts
            // UniqueTags on its next batch.
            TagRate = 0;
            UniqueTags = 0;
            ClearGlowState = Effects.GlowBehavior.GlowState.Hint;
        }

        public async void OpenFile()
        {
            // The log name is LogTagRead, plus an underscore and the serial number when one is
            // known, with .csv appended. ReplaceInvalidChars is called with '_' as the replacement
            // character.
            var filename = System.IO.Extensions.ReplaceInvalidChars($"LogTagRead{(string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? string.Empty : "_" + GlobalReader.ReaderSerialNumber)}.csv", '_', false);
            // Falls back to GlobalStrings.Paths.Root when no log path is configured.
            var path = Path.Combine(ApplicationSettings.PathToLogFile ?? GlobalStrings.Paths.Root, filename);
            // A null result means success; otherwise the result's Message is published and the
            // result is shown in a dialog.
            var result = FileHandling.ExecuteFile(path, true, false);
            if (result != null)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(result.Message, EnumMessageType.Error));
                var vm = new WindowMessageBoxViewModel(result);
                await _dialogManager.ShowDialogAsync(vm, null, true);
            }
        }

        /// <summary>
        /// Deletes the same log file, with the same naming, fallback folder and error reporting as
        /// OpenFile.
        /// </summary>
        public async void DeleteFile()
        {
            var filename = System.IO.Extensions.ReplaceInvalidChars($"LogTagRead{(string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? string.Empty : "_" + GlobalReader.ReaderSerialNumber)}.csv", '_', false);
            var path = Path.Combine(ApplicationSettings.PathToLogFile ?? GlobalStrings.Paths.Root, filename);
            var result = FileHandling.DeleteFile(path);
            if (result != null)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(result.Message, EnumMessageType.Error));
                var vm = new WindowMessageBoxViewModel(result);
                await _dialogManager.ShowDialogAsync(vm, null, true);
            }
        }

        /// <summary>
        /// Runs on the thread pool for the same reason as Clear.
        /// </summary>
        public void RemoveEntry()
        {
            Task.Run(RemoveEntryTask);
        }

        private async Task RemoveEntryTask()
        {
            try
            {
                await _readTagsLock.WaitAsync();

                // Checked again under the lock because the selection may have been cleared between
                // the click and acquiring the lock.
                if (_selectedTag != null)
                {
                    _tags.Remove(_selectedTag);
                    SelectedTag = null;
                }
            }
            finally
            {
                _ = _readTagsLock.Release();
            }
        }
        #endregion

        #region private actions
        /// <summary>
        /// Synchronous inventory loop. Each reader result arrives in ResultHandlerSyncEventHandler,
        /// which times the command, updates TagRate, queues the batch and sends the next command.
        /// This method's loop dequeues batches and merges them into _tags, treating each batch as
        /// one cycle for colours, cycle counts and red-tag removal.
        /// </summary>
        private async Task SyncGetEPCsTask()
        {
            var reader = GlobalReader.Reader;
            tReaderErrorCode readerErrorCode;
            string info;
            var stopwatch = new Stopwatch();
            // Hands tag batches from the reader callback to the processing loop; semaphoreSlim
            // counts the signals so the loop can wait with a timeout.
            var tagList = new ConcurrentQueue<tEPCListEntry[]>();
            var semaphoreSlim = new SemaphoreSlim(0);

            // Sends the command that matches the current options: a data read of exactly WordCount
            // words or up to the end of the bank when data reading is on, otherwise a bulk or
            // plain EPC inventory. It writes the captured readerErrorCode and info and also
            // returns them, so the callback can reuse it to chain the next command.
            async Task<(tReaderErrorCode, string)> callReaderCommand()
            {
                if (_readDataChecked)
                {
                    if (_memoryBankCheckedReadExactly)
                    {
                        var e = await Task.Run(() => reader.SyncReadDataAny(0, (tTagMemoryBank)_memoryBank.Value, _memoryAddressRead, _wordCount));
                        readerErrorCode = e;
                        info = $"SyncReadDataAny: {TranslateReaderErrorCode.Translate(readerErrorCode)}";
                    }
                    else
                    {
                        var e = await Task.Run(() => reader.SyncReadDataUntilEndOfBankAny(0, (tTagMemoryBank)_memoryBank.Value, _memoryAddressRead, _wordCount));
                        readerErrorCode = e;
                        info = $"SyncReadDataUntilEndOfBankAny: {TranslateReaderErrorCode.Translate(readerErrorCode)}";

                    }
                }
                else
                {
                    if (_bulkReadingChecked)
                    {
                        var e = await Task.Run(() => reader.SyncBulkGetEPCs(_bulkReadingFor));
                        readerErrorCode = e;
                        info = $"SyncBulkGetEPCs: {TranslateReaderErrorCode.Translate(readerErrorCode)}";
                    }
                    else
                    {
                        var e = await Task.Run(() => reader.SyncGetEPCs());
                        readerErrorCode = e;
                        info = $"SyncGetEPCs: {TranslateReaderErrorCode.Translate(readerErrorCode)}";
                    }
                }

                return (readerErrorCode, info);
            }

            // Callbackfunction for Tagdetection...
            async void ResultHandlerSyncEventHandler(string function, tResultFlag resultFlag, tEPCListEntry[] epcList)
            {
                // The stopwatch covers the time from the previous Restart to this result. For the
                // first result it was never started, so ElapsedMilliseconds is 0 and no rate is
                // computed.
                stopwatch.Stop();
                if (resultFlag == tResultFlag.NOERROR || resultFlag == tResultFlag.MORETHANONETAGINFIELD)
                {
                    if (stopwatch.ElapsedMilliseconds > 0)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{function}: {Resources.TagsFound}: {epcList.Length} ({Resources.ExecutionTime}: {stopwatch.ElapsedMilliseconds} ms)", EnumMessageType.Info));
                        // A rate under 1 is replaced outright; otherwise the new sample is
                        // averaged in with weight 1/50. Example: 10 tags/s before, then 5 tags in
                        // 250 ms (20 tags/s), gives (10*49 + 20)/50 = 10.2.
                        if (_tagRate < 1)
                            TagRate = epcList.Length * 1000d / stopwatch.ElapsedMilliseconds;
                        else
                            TagRate = (_tagRate * 49d + epcList.Length * 1000d / stopwatch.ElapsedMilliseconds) / 50d;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{function}: {Resources.TagsFound}: {epcList.Length}", EnumMessageType.Info));
                    }

                    // The batch is queued before the signal, so the loop never wakes for this
                    // batch to an empty queue.
                    tagList.Enqueue(epcList);
                    _ = semaphoreSlim.Release();

                    // The next command is sent from inside the callback, so reading keeps going
                    // until cancellation; this check is what ends the chain.
                    if (!_taskCancelled)
                    {
                        // Optional pause between a result and the next command.
                        if (_breakAfterReadingChecked)
                            await Task.Delay(_breakAfterReadingFor);

                        stopwatch.Restart();
                        // Enter new Command...
                        (readerErrorCode, info) = await callReaderCommand();
                        if (readerErrorCode != tReaderErrorCode.NOERROR)
                        {
                            // Command rejected
                            stopwatch.Stop();
                            stopwatch.Reset();
                            TaskCancelled = true;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(info, EnumMessageType.Error));
                        }
                    }
                }
                else
                {
                    // OUTOFRANGE also broadcasts NoCommunicationStandard on a background thread.
                    // Any result flag other than NOERROR or MORETHANONETAGINFIELD stops the loop.
                    if (resultFlag == tResultFlag.OUTOFRANGE)
                    {
                        await _eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(Caliburn.EnumMessageType.NoCommunicationStandard, null));
                    }
                    TaskCancelled = true;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{function}: {TranslateResultFlag.Translate(resultFlag)}", EnumMessageType.Error));
                }
            }

            // Replaces all four synchronous result handlers for the duration of the loop; each
            // passes the command name used in status lines. The driver's default handlers are put
            // back after the loop.
            reader.SetResultHandlerSyncReadDataUntilEndOfBankAny((_, resultFlag, _, epcList) => ResultHandlerSyncEventHandler("SyncReadDataUntilEndOfBankAny", resultFlag, epcList));
            reader.SetResultHandlerSyncReadDataAny((_, resultFlag, _, epcList) => ResultHandlerSyncEventHandler("SyncReadDataAny", resultFlag, epcList));
            reader.SetResultHandlerSyncBulkGetEPCs((_, resultFlag, _, epcList) => ResultHandlerSyncEventHandler("SyncBulkGetEPCs", resultFlag, epcList));
            reader.SetResultHandlerSyncGetEPCs((_, resultFlag, _, epcList) => ResultHandlerSyncEventHandler("SyncGetEPCs", resultFlag, epcList));

            // Enables the extended result flags before the first command and records the previous
            // mask for the restore at the end.
            await SetNewExtendedResultFlagMask();

            (readerErrorCode, info) = await callReaderCommand();
            // If the first command is rejected, no callback will come, so the flag is set and the
            // loop below does not run.
            if (readerErrorCode != tReaderErrorCode.NOERROR)
            {
                TaskCancelled = true;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(info, EnumMessageType.Error));
            }
            // Wait for Event or break...
            while (!_taskCancelled)
            {
                // A pending batch skips the wait; otherwise the loop waits up to 50 ms and then
                // checks cancellation again.
                var newDataInQueue = !tagList.IsEmpty || await semaphoreSlim.WaitAsync(50);
                if (newDataInQueue)
                {
                    // Each dequeued batch is one cycle. All tags and their data entries are first
                    // marked unread and have their cycle counters incremented.
                    if (tagList.TryDequeue(out var epcList))
                    {
                        // lock access to _tags collection
                        try
                        {
                            await _readTagsLock.WaitAsync();
                            _tags.Apply(c =>
                            {
                                c.ReadThisCycle = false;
                                c.IncrementCycles();
                                c.Data2.Apply(d =>
                                {
                                    d.Metadata.ReadThisCycle = false;
                                    d.Metadata.IncrementCycles();
                                });
                            });
                        }
                        finally
                        {
                            _ = _readTagsLock.Release();
                        }

                        foreach (var epcListEntry in epcList)
                        {
                            // Extract Port and EVSANEX-Property...
                            var port = epcListEntry.ubPort & 0xF;
                            // The low nibble of ubPort is the port and the high nibble the antenna
                            // property; ubPort 0x23 gives port 3 and property 2.
                            var portProperty = epcListEntry.ubPort >> 4;
                            string antennaPropertyAsString = null;
                            // A property name is looked up only for ports 1 to 4 with a non-zero
                            // property and a filled antenna slot; otherwise it stays null.
                            if (port > 0 && portProperty > 0 && port <= _evsanexAntennas.Length)
                            {
                                antennaPropertyAsString = _evsanexAntennas[port - 1]?.GetAntennaProperty(portProperty);
                            }

                            // lock access to _tags collection
                            try
                            {
                                // The lock is taken per entry, so UI actions such as Clear or
                                // RemoveEntry can interleave between entries of one batch.
                                await _readTagsLock.WaitAsync();
                                // Search read tag in collection
                                var pc_t = (epcListEntry.rguwPC[0] & 0x100) > 0;
                                // Bit 0x100 of the first PC word is kept as PC_T. A row matches
                                // only when the port byte, the EPC bytes and that bit all agree,
                                // so the same EPC on another port or property gets its own row.
                                var tagInList = _tags.FirstOrDefault(c => c.PortAndProperty == epcListEntry.ubPort && c.EPC.Compare(epcListEntry.pEPC) && c.PC_T == pc_t);

                                // If not found, create new added tag...
                                if (tagInList == null)
                                {
                                    tagInList = new TagWithDataClass2(epcListEntry.pEPC, epcListEntry.ubPort, antennaPropertyAsString, pc_t);
                                    // A new tag missed the cycle increment above, so it gets its
                                    // own increment here.
                                    tagInList.IncrementCycles();
                                    _tags.Add(tagInList);
                                }

                                // Is Tag newly detected this Cycle?
                                if (!tagInList.ReadThisCycle)
                                {
                                    // The first sighting in a cycle sets colour 6, LastRead,
                                    // signal values and PC words, and counts one read. Later
                                    // sightings in the same batch only set MultipleTag.
                                    tagInList.ReadThisCycle = true;
                                    tagInList.MultipleTag = false;
                                    tagInList.ColorValue = 6;
                                    tagInList.LastRead = DateTime.Now;
                                    tagInList.RSSI = epcListEntry.ubRSSI;
                                    tagInList.RSSIDBM = epcListEntry.swRSSIdBmValue;
                                    // Frequency is divided by 1000 and phase by 10; a raw
                                    // frequency of 866300 becomes 866.3, and a raw phase of 1234
                                    // becomes 123.4.
                                    tagInList.Frequency = epcListEntry.udwFrequency / 1000d;
                                    tagInList.TagPhase = epcListEntry.uwTagPhase / 10d;
                                    ExtractPC(epcListEntry.rguwPC, tagInList);
                                    tagInList.IncrementReads();
                                    tagInList.ClearNonReads();
                                }
                                else
                                {
                                    tagInList.MultipleTag = true;
                                }

                                // With data reading on, Data holds only the words of the latest
                                // read, while Data2 keeps one entry for each distinct content read
                                // from this tag.
                                if (_readDataChecked)
                                {
                                    tagInList.DataMemoryBank = _memoryBank.Key;
                                    tagInList.Data.Clear();
                                    if (epcListEntry.enTagErrorCode == tTagErrorCode.NOERROR)
                                    {
                                        if (epcListEntry.rguwData != null)
                                        {
                                            tagInList.Data.AddRange(epcListEntry.rguwData.Select(c => new TagDataClass(_memoryAddressRead, c)));

                                            // The content key is the concatenated four-digit hex
                                            // words; words 0x1234 and 0x00AB give "123400AB".
                                            var dataAsString = string.Join(null, epcListEntry.rguwData.Select(c => c.ToString("X4")));
                                            var tagDataInList = tagInList.Data2.FirstOrDefault(c => c.DataAsString == dataAsString);
                                            if (tagDataInList == null)
                                            {
                                                // A new content entry starts at Cycles 1 and is then
                                                // filled below like an existing one.
                                                tagDataInList = new TagDataClass2(new TagClass(tagInList.EPC) { Cycles = 1 }, epcListEntry.rguwData, _memoryBank.Key);
                                                tagInList.Data2.Add(tagDataInList);
                                            }

                                            // Content entries follow the same once-per-cycle rule
                                            // as tags, copying the parent row's values instead of
                                            // reading the entry again.
                                            if (!tagDataInList.Metadata.ReadThisCycle)
                                            {
                                                tagDataInList.Metadata.ReadThisCycle = true;
                                                tagDataInList.Metadata.ColorValue = tagInList.ColorValue;
                                                tagDataInList.Metadata.LastRead = tagInList.LastRead;
                                                tagDataInList.Metadata.RSSI = tagInList.RSSI;
                                                tagDataInList.Metadata.RSSIDBM = tagInList.RSSIDBM;
                                                tagDataInList.Metadata.Frequency = tagInList.Frequency;
                                                tagDataInList.Metadata.TagPhase = tagInList.TagPhase;
                                                tagDataInList.Metadata.PC = tagInList.PC;
                                                tagDataInList.Metadata.XPCW1 = tagInList.XPCW1;
                                                tagDataInList.Metadata.XPCW2 = tagInList.XPCW2;
                                                tagDataInList.Metadata.IncrementReads();
                                                tagDataInList.Metadata.ClearNonReads();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A per-tag read error is reported with the tag's EPC and
                                        // skips the data update, but the tag itself still counts
                                        // as read this cycle.
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{tagInList.EPCAsFormattedString}: {TranslateTagErrorCode.Translate(epcListEntry.enTagErrorCode)}", EnumMessageType.Error));
                                    }
                                }

                                // Save event to file...
                                if (_saveToFile)
                                {
                                    // The log file name and fallback folder are the same as in
                                    // OpenFile and DeleteFile.
                                    var filename = System.IO.Extensions.ReplaceInvalidChars($"LogTagRead{(string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? string.Empty : "_" + GlobalReader.ReaderSerialNumber)}.csv", '_', false);
                                    var path = Path.Combine(ApplicationSettings.PathToLogFile ?? GlobalStrings.Paths.Root, filename);

                                    string csvData;
                                    // Semicolon-separated row: EPC bit count, EPC, PC, XPC_W1,
                                    // XPC_W2 (four hex digits each), port, property, RSSI, dBm
                                    // with one decimal, first and last read in round-trip "O"
                                    // format, phase and frequency, plus memory bank and data when
                                    // data reading is on.
                                    if (_readDataChecked)
                                    {
                                        // Write data with header
                                        csvData = $"{tagInList.EPCBitCount};{tagInList.EPCAsString};{tagInList.PC:X4};{tagInList.XPCW1:X4};{tagInList.XPCW2:X4};{tagInList.Port};{tagInList.PropertyAsString};{tagInList.RSSI};{tagInList.RSSIDBMDouble:0.0};{tagInList.FirstRead:O};{tagInList.LastRead:O};{tagInList.TagPhase};{tagInList.Frequency};{tagInList.DataMemoryBank};{tagInList.DataAsString}{Environment.NewLine}";
                                    }
                                    else
                                    {
                                        // Write data without data
                                        csvData = $"{tagInList.EPCBitCount};{tagInList.EPCAsString};{tagInList.PC:X4};{tagInList.XPCW1:X4};{tagInList.XPCW2:X4};{tagInList.Port};{tagInList.PropertyAsString};{tagInList.RSSI};{tagInList.RSSIDBMDouble:0.0};{tagInList.FirstRead:O};{tagInList.LastRead:O};{tagInList.TagPhase};{tagInList.Frequency}{Environment.NewLine}";
                                    }

                                    // A write failure turns SaveToFile off, so later entries stop
                                    // writing, and is shown both as a status line and in a dialog.
                                    // The dialog call is not awaited, so the loop keeps running.
                                    var exception = FileHandling.AppendText(path, csvData);
                                    if (exception != null)
                                    {
                                        SaveToFile = false;
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(exception.Message, EnumMessageType.Error));
                                        _ = _dialogCoordinator.ShowMessageAsync(this, Resources.Error, exception.Message);
                                    }
                                }
                            }
                            finally
                            {
                                _ = _readTagsLock.Release();
                            }

                            antennaPropertyAsString = null;
                        }

                        // Correct visibility for Tags in collection
                        try
                        {
                            await _readTagsLock.WaitAsync();
                            // Tags not read in this batch fade one colour step and count one more
                            // non-read; the same then happens to unread data entries.
                            _tags.Where(c => !c.ReadThisCycle).Apply(c =>
                            {
                                c.DecrementColorValue();
                                c.IncrementNonReads();
                            });

                            // Delete non read tags older than defined duration in seconds or count cycles
                            _tags.Apply(c => 
                            {
                                c.Data2.Where(d => !d.Metadata.ReadThisCycle).Apply(d =>
                                {
                                    d.Metadata.DecrementColorValue();
                                    d.Metadata.IncrementNonReads();
                                });
                            });
                            // Red-tag removal considers only unread tags. In seconds mode it
                            // compares the age of LastRead; otherwise it uses the NonReads count.
                            // Example with value 5: in seconds mode a tag unseen for 5.2 s is
                            // removed, and in count mode a tag with NonReads 6.
                            if (_isRemoveRedTagsChecked)
                            {
                                if (_isRemoveRedTagsAfterSecondsChecked)
                                {
                                    var now = DateTime.Now;
                                    var tagsForRemove = _tags.Where(c => !c.ReadThisCycle && (now - c.LastRead) > TimeSpan.FromSeconds(_removeRedTagsAfterValue)).ToList();
                                    if (tagsForRemove.Any())
                                    {
                                        _tags.RemoveRange(tagsForRemove);
                                    }
                                }
                                else
                                {
                                    var tagsForRemove = _tags.Where(c => !c.ReadThisCycle && c.NonReads > _removeRedTagsAfterValue).ToList();
                                    if (tagsForRemove.Any())
                                    {
                                        _tags.RemoveRange(tagsForRemove);
                                    }
                                }
                            }

                            // Refresh UniqueTag counter
                            UniqueTags = _tags.Distinct(TagClass.EPCComparer).Count();
                        }
                        finally
                        {
                            _ = _readTagsLock.Release();
                        }
                    }
                }
            }

            // Wind down...
            while (!tagList.IsEmpty)
                _ = tagList.TryDequeue(out var _);
            // Wind-down order: leftover batches are dropped, the reader's earlier result flag mask
            // is restored, then the driver's synchronous handlers are reinstalled.
            await SetOldExtendedResultFlagMask();
            reader.SetResultHandlerSyncReadDataUntilEndOfBankAny(RRU4DotNetEventHandler.ResultHandlerSyncReadDataUntilEndOfBankAny);
            reader.SetResultHandlerSyncReadDataAny(RRU4DotNetEventHandler.ResultHandlerSyncReadDataAny);
            reader.SetResultHandlerSyncBulkGetEPCs(RRU4DotNetEventHandler.ResultHandlerSyncGetEPCs);
            reader.SetResultHandlerSyncGetEPCs(RRU4DotNetEventHandler.ResultHandlerSyncGetEPCs);
        }

        /// <summary>
        /// Asynchronous inventory. A single ASync command starts reading on the reader, which
        /// reports start, stop and heartbeat states through one handler and coming, going and
        /// data-changed tag events through another. After the START state arrives, the loop applies
        /// each event to _tags, logs it and recounts unique EPCs until TaskCancelled is set by a
        /// stop, an error flag or the STOP state.
        /// </summary>
        private async Task ASyncGetEPCsTask()
        {
            var reader = GlobalReader.Reader;
            // semaphoreSlimSync signals the START state; semaphoreSlimAsync signals queued tag
            // events.
            var semaphoreSlimSync = new SemaphoreSlim(0);
            var semaphoreSlimAsync = new SemaphoreSlim(0);

            await SetNewExtendedResultFlagMask();

            try
            {
                await _readTagsLock.WaitAsync();

                // Cycles and Reads are cleared and every row is greyed (ColorValue 0) before
                // reading starts; in this mode Reads is filled only from the reader's read count
                // on a going event.
                _tags.Apply(c =>
                {
                    c.Cycles = null;
                    c.Reads = null;
                    c.ColorValue = 0;
                });
            }
            finally
            {
                _ = _readTagsLock.Release();
            }

            // Tag events with their coming/going flag, kept in arrival order.
            var totalTagList = new ConcurrentQueue<(tComingGoingFlag, tEPCListEntry[])>();

            // Status callback: publishes each state change without awaiting, cancels on any result
            // flag other than NOERROR or MORETHANONETAGINFIELD and on STOP, and releases the start
            // wait on START.
            void process(string method, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
            {
                if (resultFlag == tResultFlag.NOERROR || resultFlag == tResultFlag.MORETHANONETAGINFIELD)
                {
                    _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{method}: {TranslateResultFlag.Translate(resultFlag)}: {TranslateStarStopHeartbeatFlag.Translate(startStopHeartbeatFlag)}", EnumMessageType.Info));
                }
                else
                {
                    if (resultFlag == tResultFlag.OUTOFRANGE)
                    {
                        _ = _eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(Caliburn.EnumMessageType.NoCommunicationStandard, null));
                    }
                    _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{method}: {TranslateResultFlag.Translate(resultFlag)}: {TranslateStarStopHeartbeatFlag.Translate(startStopHeartbeatFlag)}", EnumMessageType.Error));
                    TaskCancelled = true;
                }

                if (startStopHeartbeatFlag == tStartStopHeartbeatFlag.STOP)
                {
                    TaskCancelled = true;
                }
                else
                {
                    if (startStopHeartbeatFlag == tStartStopHeartbeatFlag.START)
                    {
                        _ = semaphoreSlimSync.Release();
                    }
                }
            }

            // Tag callback: it only queues the event and signals, leaving all collection work to
            // the loop.
            void processAsync(tComingGoingFlag comingGoingFlag, tEPCListEntry[] epcList)
            {
                totalTagList.Enqueue((comingGoingFlag, epcList));
                _ = semaphoreSlimAsync.Release();
            }

            // All three asynchronous commands route to the same two local callbacks until the
            // defaults are restored at the end.
            reader.SetResultHandlerASyncReadDataUntilEndOfBankAny((_, resultFlag, startStopHeartbeatFlag) => process("ASyncReadDataUntilEndOfBankAny", resultFlag, startStopHeartbeatFlag), (_, comingGoingFlag, _, epcList) => processAsync(comingGoingFlag, epcList));
            reader.SetResultHandlerASyncReadDataAny((_, resultFlag, startStopHeartbeatFlag) => process("ASyncReadDataAny", resultFlag, startStopHeartbeatFlag), (_, comingGoingFlag, _, epcList) => processAsync(comingGoingFlag, epcList));
            reader.SetResultHandlerASyncGetEPCs((_, resultFlag, startStopHeartbeatFlag) => process("ASyncGetEPCs", resultFlag, startStopHeartbeatFlag), (_, comingGoingFlag, _, epcList) => processAsync(comingGoingFlag, epcList));

            string info;
            tReaderErrorCode readerErrorCode;
            // Same command choice as the synchronous mode, without the bulk option; the returned
            // code only tells whether the driver accepted the command.
            if (_readDataChecked)
            {
                if (_memoryBankCheckedReadExactly)
                {
                    readerErrorCode = await Task.Run(() => reader.ASyncReadDataAny(0, (tTagMemoryBank)_memoryBank.Value, _memoryAddressRead, _wordCount));
                    info = $"ASyncReadDataAny: {TranslateReaderErrorCode.Translate(readerErrorCode)}";
                }
                else
                {
                    readerErrorCode = await Task.Run(() => reader.ASyncReadDataUntilEndOfBankAny(0, (tTagMemoryBank)_memoryBank.Value, _memoryAddressRead, _wordCount));
                    info = $"ASyncReadDataUntilEndOfBankAny: {TranslateReaderErrorCode.Translate(readerErrorCode)}";
                }
            }
            else
            {
                readerErrorCode = await Task.Run(() => reader.ASyncGetEPCs());
                info = $"ASyncGetEPCs: {TranslateReaderErrorCode.Translate(readerErrorCode)}";
            }

            if (readerErrorCode == tReaderErrorCode.NOERROR)
            {
                // Reading counts as started only when the START state arrives within
                // ApplicationSettings.CommandTimeout milliseconds; otherwise the run ends with a
                // timeout message and the loop never runs.
                if (await semaphoreSlimSync.WaitAsync(TimeSpan.FromMilliseconds(ApplicationSettings.CommandTimeout)))
                {
                    // Removing the handler before adding it keeps exactly one subscription, even
                    // if an earlier run left it attached.
                    _tagRateTimer.Elapsed -= TagRateTimerOnElapsed;
                    _tagRateTimer.Elapsed += TagRateTimerOnElapsed;
                    _tagRateTimer.Start();

                    // Wait for break...
                    while (!_taskCancelled)
                    {
                        // Waits up to 50 ms for a signal and then also checks the queue, so events
                        // whose signals were already consumed are still handled.
                        var newDataInQueue = await semaphoreSlimAsync.WaitAsync(50) || !totalTagList.IsEmpty;
                        if (newDataInQueue)
                        {
                            if (totalTagList.TryDequeue(out var tagList))
                            {
                                // Port, property and row matching work as in the synchronous loop,
                                // but here a new row gets no cycle increment.
                                foreach (var epcListEntry in tagList.Item2)
                                {
                                    // Extract Port and EVSANEX-Property...
                                    var port = epcListEntry.ubPort & 0xF;
                                    var portProperty = epcListEntry.ubPort >> 4;
                                    string antennaPropertyAsString = null;
                                    if (port > 0 && portProperty > 0 && port <= _evsanexAntennas.Length)
                                    {
                                        antennaPropertyAsString = _evsanexAntennas[port - 1]?.GetAntennaProperty(portProperty);
                                    }

                                    // lock access to _tags collection
                                    try
                                    {
                                        await _readTagsLock.WaitAsync();
                                        // Search read tag in collection
                                        var pc_t = (epcListEntry.rguwPC[0] & 0x100) > 0;
                                        var tagInList = _tags.FirstOrDefault(c => c.PortAndProperty == epcListEntry.ubPort && c.EPC.Compare(epcListEntry.pEPC) && c.PC_T == pc_t);

                                        if (tagInList == null)
                                        {
                                            tagInList = new TagWithDataClass2(epcListEntry.pEPC, epcListEntry.ubPort, antennaPropertyAsString, pc_t);
                                            _tags.Add(tagInList);
                                        }

                                        switch (tagList.Item1)
                                        {
                                            // A going tag is greyed and takes the reader's read
                                            // count for its whole presence, and its data entries
                                            // are greyed too.
                                            case tComingGoingFlag.EPC_GOING:
                                                tagInList.ColorValue = 0;
                                                tagInList.Reads = epcListEntry.uwReadCount;

                                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag} {tagInList.EPCAsFormattedString}: {Resources.Going}", EnumMessageType.Info));

                                                tagInList.Data2.Apply(c =>
                                                {
                                                    c.Metadata.ColorValue = 0;
                                                });
                                                break;
                                            // A coming tag lights up, takes fresh signal values
                                            // and PC words, and has Reads cleared until its going
                                            // event reports the count.
                                            case tComingGoingFlag.EPC_COMING:
                                                tagInList.ColorValue = 6;
                                                tagInList.LastRead = DateTime.Now;
                                                tagInList.Reads = null;
                                                tagInList.RSSI = epcListEntry.ubRSSI;
                                                tagInList.RSSIDBM = epcListEntry.swRSSIdBmValue;
                                                tagInList.Frequency = epcListEntry.udwFrequency / 1000d;
                                                tagInList.TagPhase = epcListEntry.uwTagPhase / 10d;
                                                ExtractPC(epcListEntry.rguwPC, tagInList);

                                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag} {tagInList.EPCAsFormattedString}: {Resources.Coming}", EnumMessageType.Info));

                                                // Data is recorded only on coming events, and the
                                                // matching content entry copies the tag's signal
                                                // values.
                                                if (_readDataChecked)
                                                {
                                                    tagInList.DataMemoryBank = _memoryBank.Key;
                                                    tagInList.Data.Clear();
                                                    if (epcListEntry.enTagErrorCode == tTagErrorCode.NOERROR)
                                                    {
                                                        if (epcListEntry.rguwData != null)
                                                        {
                                                            var dataAsString = string.Join(null, epcListEntry.rguwData.Select(c => c.ToString("X4")));
                                                            var tagDataInList = tagInList.Data2.FirstOrDefault(c => c.DataAsString == dataAsString);
                                                            if (tagDataInList == null)
                                                            {
                                                                tagDataInList = new TagDataClass2(new TagClass(tagInList.EPC) { Cycles = 1 }, epcListEntry.rguwData, _memoryBank.Key);
                                                                tagInList.Data2.Add(tagDataInList);
                                                            }

                                                            tagDataInList.Metadata.ColorValue = tagInList.ColorValue;
                                                            tagDataInList.Metadata.LastRead = tagInList.LastRead;
                                                            tagDataInList.Metadata.RSSI = tagInList.RSSI;
                                                            tagDataInList.Metadata.RSSIDBM = tagInList.RSSIDBM;
                                                            tagDataInList.Metadata.Frequency = tagInList.Frequency;
                                                            tagDataInList.Metadata.TagPhase = tagInList.TagPhase;

                                                            tagInList.Data.AddRange(epcListEntry.rguwData.Select(c => new TagDataClass(_memoryAddressRead, c)));

                                                        }
                                                    }
                                                    else
                                                    {
                                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{tagInList.EPCAsFormattedString}: {TranslateTagErrorCode.Translate(epcListEntry.enTagErrorCode)}", EnumMessageType.Error));
                                                    }
                                                }

                                                break;
                                            // A data-changed event refreshes signal values and PC
                                            // words without touching Reads or the stored data.
                                            case tComingGoingFlag.EPC_DATA_CHANGED:
                                                tagInList.ColorValue = 6;
                                                tagInList.LastRead = DateTime.Now;
                                                tagInList.RSSI = epcListEntry.ubRSSI;
                                                tagInList.RSSIDBM = epcListEntry.swRSSIdBmValue;
                                                tagInList.Frequency = epcListEntry.udwFrequency / 1000d;
                                                tagInList.TagPhase = epcListEntry.uwTagPhase / 10d;
                                                ExtractPC(epcListEntry.rguwPC, tagInList);

                                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag} {tagInList.EPCAsFormattedString}: {Resources.DataChanging}", EnumMessageType.Info));
                                                break;
                                        }

                                        // Save event to file...
                                        if (_saveToFile)
                                        {
                                            var filename = System.IO.Extensions.ReplaceInvalidChars($"LogTagRead{(string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? string.Empty : "_" + GlobalReader.ReaderSerialNumber)}.csv", '_', false);
                                            var path = Path.Combine(ApplicationSettings.PathToLogFile ?? GlobalStrings.Paths.Root, filename);

                                            string csvData;
                                            if (_readDataChecked)
                                            {
                                                // Same columns as the synchronous log, followed by
                                                // the event flag's enum name and the reader's read
                                                // count; the count column is empty while Reads is
                                                // null.
                                                csvData = $"{tagInList.EPCBitCount};{tagInList.EPCAsString};{tagInList.PC:X4};{tagInList.XPCW1:X4};{tagInList.XPCW2:X4};{tagInList.Port};{tagInList.PropertyAsString};{tagInList.RSSI};{tagInList.RSSIDBMDouble:0.0};{tagInList.FirstRead:O};{tagInList.LastRead:O};{tagInList.TagPhase};{tagInList.Frequency};{tagInList.DataMemoryBank};{tagInList.DataAsString};{tagList.Item1};{tagInList.Reads}{Environment.NewLine}";
                                            }
                                            else
                                            {
                                                csvData = $"{tagInList.EPCBitCount};{tagInList.EPCAsString};{tagInList.PC:X4};{tagInList.XPCW1:X4};{tagInList.XPCW2:X4};{tagInList.Port};{tagInList.PropertyAsString};{tagInList.RSSI};{tagInList.RSSIDBMDouble:0.0};{tagInList.FirstRead:O};{tagInList.LastRead:O};{tagInList.TagPhase};{tagInList.Frequency};{tagList.Item1};{tagInList.Reads}{Environment.NewLine}";
                                            }

                                            var exception = FileHandling.AppendText(path, csvData);
                                            if (exception != null)
                                            {
                                                SaveToFile = false;
                                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(exception.Message, EnumMessageType.Error));
                                                _ = _dialogCoordinator.ShowMessageAsync(this, Resources.Error, exception.Message);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        _ = _readTagsLock.Release();
                                    }

                                    antennaPropertyAsString = null;
                                }

                                // Refresh UniqueTag counter
                                try
                                {
                                    await _readTagsLock.WaitAsync();
                                    // Recounted once per dequeued event batch.
                                    UniqueTags = _tags.Distinct(TagClass.EPCComparer).Count();
                                }
                                finally
                                {
                                    _ = _readTagsLock.Release();
                                }
                            }
                        }
                    }

                    // Polling stops and the handler is detached before the flags and handlers are
                    // restored.
                    _tagRateTimer.Stop();
                    _tagRateTimer.Elapsed -= TagRateTimerOnElapsed;
                }
                else
                {
                    // START did not arrive within the timeout.
                    TaskCancelled = true;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{info}: {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                // The driver rejected the start command.
                TaskCancelled = true;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{info}: {TranslateReaderErrorCode.Translate(readerErrorCode)}", EnumMessageType.Error));
            }

            // Runs on every path, including timeout and rejection, and restores the previous flag
            // mask and the driver's asynchronous handler pairs.
            await SetOldExtendedResultFlagMask();
            reader.SetResultHandlerASyncReadDataUntilEndOfBankAny(RRU4DotNetEventHandler.ResultHandlerASyncReadDataUntilEndOfBankAnySync, RRU4DotNetEventHandler.ResultHandlerASyncReadDataUntilEndOfBankAnyASync);
            reader.SetResultHandlerASyncReadDataAny(RRU4DotNetEventHandler.ResultHandlerASyncReadDataAnySync, RRU4DotNetEventHandler.ResultHandlerASyncReadDataAnyASync);
            reader.SetResultHandlerASyncGetEPCs(RRU4DotNetEventHandler.ResultHandlerASyncGetEPCsSync, RRU4DotNetEventHandler.ResultHandlerASyncGetEPCsASync);
        }

        /// <summary>
        /// Listens for synchronous GetEPCs and BulkGetEPCs results without sending any command, and
        /// merges each received batch into _tags with the same cycle, colour, red-tag and logging
        /// rules as SyncGetEPCsTask, but without data words. It runs until TaskCancelled is set or
        /// the reader disconnects.
        /// </summary>
        private async Task SyncGetEPCsWaitForEventTask()
        {
            var semaphoreSlim = new SemaphoreSlim(0);
            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.WaitingForSyncGetEPCsEvent, EnumMessageType.Info));
            var tagList = new ConcurrentQueue<tEPCListEntry[]>();

            var reader = GlobalReader.Reader;
            // Successful batches are queued and signalled; failed results are only reported and do
            // not end the wait.
            reader.SetResultHandlerSyncGetEPCs((_, resultFlag, _, epcList) =>
            {
                if (resultFlag == tResultFlag.NOERROR || resultFlag == tResultFlag.MORETHANONETAGINFIELD)
                {
                    tagList.Enqueue(epcList);
                    _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetEPCs: {TranslateResultFlag.Translate(resultFlag)}", EnumMessageType.Info));
                    _ = semaphoreSlim.Release();
                }
                else
                {
                    _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetEPCs: {TranslateResultFlag.Translate(resultFlag)}", EnumMessageType.Error));
                }
            }
            );
            reader.SetResultHandlerSyncBulkGetEPCs((_, resultFlag, _, epcList) =>
            {
                if (resultFlag == tResultFlag.NOERROR || resultFlag == tResultFlag.MORETHANONETAGINFIELD)
                {
                    tagList.Enqueue(epcList);
                    _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncBulkGetEPCs: {TranslateResultFlag.Translate(resultFlag)}", EnumMessageType.Info));
                    _ = semaphoreSlim.Release();
                }
                else
                {
                    _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncBulkGetEPCs: {TranslateResultFlag.Translate(resultFlag)}", EnumMessageType.Error));
                }
            }
            );

            await SetNewExtendedResultFlagMask();

            // Also ends when GlobalReader.IsConnected turns false.
            while (!_taskCancelled && GlobalReader.IsConnected)
            {
                var newDataInQueue = !tagList.IsEmpty || await semaphoreSlim.WaitAsync(50);
                if (newDataInQueue)
                {
                    // lock access to _tags collection
                    try
                    {
                        await _readTagsLock.WaitAsync();

                        // Unlike the command loop, the cycle reset here touches only tags, not
                        // their data entries.
                        _tags.Apply(c =>
                        {
                            c.ReadThisCycle = false;
                            c.IncrementCycles();
                        });
                    }
                    finally
                    {
                        _ = _readTagsLock.Release();
                    }
                    if (tagList.TryDequeue(out var epcList))
                    {
                        foreach (var epcListEntry in epcList)
                        {
                            // Extract Port and EVSANEX-Property...
                            var port = epcListEntry.ubPort & 0xF;
                            var portProperty = epcListEntry.ubPort >> 4;
                            string antennaPropertyAsString = null;
                            if (port > 0 && portProperty > 0 && port <= _evsanexAntennas.Length)
                            {
                                antennaPropertyAsString = _evsanexAntennas[port - 1]?.GetAntennaProperty(portProperty);
                            }

                            // lock access to _tags collection
                            try
                            {
                                await _readTagsLock.WaitAsync();
                                // Search read tag in collection
                                var pc_t = (epcListEntry.rguwPC[0] & 0x100) > 0;
                                var tagInList = _tags.FirstOrDefault(c => c.PortAndProperty == epcListEntry.ubPort && c.EPC.Compare(epcListEntry.pEPC) && c.PC_T == pc_t);

                                // If not found, create new added tag...
                                if (tagInList == null)
                                {
                                    tagInList = new TagWithDataClass2(epcListEntry.pEPC, epcListEntry.ubPort, antennaPropertyAsString, pc_t);
                                    tagInList.IncrementCycles();
                                    _tags.Add(tagInList);
                                }

                                // Is Tag newly detected this Cycle?
                                if (!tagInList.ReadThisCycle)
                                {
                                    tagInList.ReadThisCycle = true;
                                    tagInList.MultipleTag = false;
                                    tagInList.ColorValue = 6;
                                    tagInList.LastRead = DateTime.Now;
                                    tagInList.RSSI = epcListEntry.ubRSSI;
                                    tagInList.RSSIDBM = epcListEntry.swRSSIdBmValue;
                                    tagInList.Frequency = epcListEntry.udwFrequency / 1000d;
                                    tagInList.TagPhase = epcListEntry.uwTagPhase / 10d;
                                    ExtractPC(epcListEntry.rguwPC, tagInList);
                                    tagInList.IncrementReads();
                                    tagInList.ClearNonReads();
                                }
                                else
                                {
                                    tagInList.MultipleTag = true;
                                }

                                // Save event to file...
                                if (_saveToFile)
                                {
                                    var filename = System.IO.Extensions.ReplaceInvalidChars($"LogTagRead{(string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? string.Empty : "_" + GlobalReader.ReaderSerialNumber)}.csv", '_', false);
                                    var path = Path.Combine(ApplicationSettings.PathToLogFile ?? GlobalStrings.Paths.Root, filename);

                                    // Write data without data
                                    var csvData = $"{tagInList.EPCBitCount};{tagInList.EPCAsString};{tagInList.PC:X4};{tagInList.XPCW1:X4};{tagInList.XPCW2:X4};{tagInList.Port};{tagInList.PropertyAsString};{tagInList.RSSI};{tagInList.RSSIDBMDouble:0.0};{tagInList.FirstRead:O};{tagInList.LastRead:O};{tagInList.TagPhase};{tagInList.Frequency}{Environment.NewLine}";
                                    var exception = FileHandling.AppendText(path, csvData);
                                    if (exception != null)
                                    {
                                        SaveToFile = false;
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(exception.Message, EnumMessageType.Error));
                                        _ = _dialogCoordinator.ShowMessageAsync(this, Resources.Error, exception.Message);
                                    }
                                }
                            }
                            finally
                            {
                                _ = _readTagsLock.Release();
                            }

                            antennaPropertyAsString = null;
                        }

                        // Correct visibility for Tags in collection
                        try
                        {
                            await _readTagsLock.WaitAsync();
                            // Ageing and red-tag removal follow the synchronous loop but apply to
                            // tags only.
                            _tags.Where(c => !c.ReadThisCycle).Apply(c =>
                           {
                               c.DecrementColorValue();
                               c.IncrementNonReads();
                           });

                            // Delete non read tags older than defined duration in seconds or count cycles
                            if (_isRemoveRedTagsChecked)
                            {
                                if (_isRemoveRedTagsAfterSecondsChecked)
                                {
                                    var now = DateTime.Now;
                                    var tagsForRemove = _tags.Where(c => !c.ReadThisCycle && (now - c.LastRead) > TimeSpan.FromSeconds(_removeRedTagsAfterValue)).ToList();
                                    if (tagsForRemove.Any())
                                    {
                                        _tags.RemoveRange(tagsForRemove);
                                    }
                                }
                                else
                                {
                                    var tagsForRemove = _tags.Where(c => !c.ReadThisCycle && c.NonReads > _removeRedTagsAfterValue).ToList();
                                    if (tagsForRemove.Any())
                                    {
                                        _tags.RemoveRange(tagsForRemove);
                                    }
                                }
                            }

                            // Refresh UniqueTag counter
                            UniqueTags = _tags.Distinct(TagClass.EPCComparer).Count();
                        }
                        finally
                        {
                            _ = _readTagsLock.Release();
                        }
                    }
                }
            }

            // Only the two handlers replaced above are restored.
            await SetOldExtendedResultFlagMask();
            reader.SetResultHandlerSyncGetEPCs(RRU4DotNetEventHandler.ResultHandlerSyncGetEPCs);
            reader.SetResultHandlerSyncBulkGetEPCs(RRU4DotNetEventHandler.ResultHandlerSyncGetEPCs);
        }

        /// <summary>
        /// Listens for asynchronous GetEPCs tag events without sending a start command or waiting
        /// for START. State changes are only published, so the loop ends on TaskCancelled or a
        /// disconnect, never on an error flag or STOP.
        /// </summary>
        private async Task ASyncGetEPCsWaitForEventTask()
        {
            var semaphoreSlim = new SemaphoreSlim(0);

            await SetNewExtendedResultFlagMask();

            try
            {
                await _readTagsLock.WaitAsync();
                // Same reset as in ASyncGetEPCsTask, done before any event arrives.
                _tags.Apply(c =>
                {
                    c.Cycles = null;
                    c.Reads = null;
                    c.ColorValue = 0;
                });
            }
            finally
            {
                _ = _readTagsLock.Release();
            }

            // Tag-rate polling starts at once, since this mode has no START state to wait for.
            _tagRateTimer.Elapsed -= TagRateTimerOnElapsed;
            _tagRateTimer.Elapsed += TagRateTimerOnElapsed;
            _tagRateTimer.Start();

            var tagList = new ConcurrentQueue<(tComingGoingFlag, tEPCListEntry[])>();
            var reader = GlobalReader.Reader;
            // Only the GetEPCs handler pair is replaced; the asynchronous data-read commands keep
            // their default handlers.
            reader.SetResultHandlerASyncGetEPCs((sender, resultFlag, startStopHeartbeatFlag) =>
            {
                _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"ASyncGetEPCs: {TranslateResultFlag.Translate(resultFlag)}: {TranslateStarStopHeartbeatFlag.Translate(startStopHeartbeatFlag)}", EnumMessageType.Info));
            }
            ,
            (_, tagFoundFlag, _, epcList) =>
            {
                tagList.Enqueue((tagFoundFlag, epcList));
                _ = semaphoreSlim.Release();
            });

            while (!_taskCancelled && GlobalReader.IsConnected)
            {
                var newDataInQueue = !tagList.IsEmpty || await semaphoreSlim.WaitAsync(50);
                if (newDataInQueue)
                {
                    if (tagList.TryDequeue(out var epcList))
                    {
                        foreach (var epcListEntry in epcList.Item2)
                        {
                            // Extract Port and EVSANEX-Property...
                            var port = epcListEntry.ubPort & 0xF;
                            var portProperty = epcListEntry.ubPort >> 4;
                            string antennaPropertyAsString = null;
                            if (port > 0 && portProperty > 0 && port <= _evsanexAntennas.Length)
                            {
                                antennaPropertyAsString = _evsanexAntennas[port - 1]?.GetAntennaProperty(portProperty);
                            }

                            // lock access to _tags collection
                            try
                            {
                                await _readTagsLock.WaitAsync();
                                // Search read tag in collection
                                var pc_t = (epcListEntry.rguwPC[0] & 0x100) > 0;
                                var tagInList = _tags.FirstOrDefault(c => c.PortAndProperty == epcListEntry.ubPort && c.EPC.Compare(epcListEntry.pEPC) && c.PC_T == pc_t);

                                // If not found, create new added tag...
                                if (tagInList == null)
                                {
                                    tagInList = new TagWithDataClass2(epcListEntry.pEPC, epcListEntry.ubPort, antennaPropertyAsString, pc_t);
                                    _tags.Add(tagInList);
                                }

                                // Event handling matches ASyncGetEPCsTask, except that no tag data
                                // is stored and going events leave data entries unchanged.
                                switch (epcList.Item1)
                                {
                                    case tComingGoingFlag.EPC_GOING:
                                        tagInList.ColorValue = 0;
                                        tagInList.Reads = epcListEntry.uwReadCount;

                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag} {tagInList.EPCAsFormattedString}: {Resources.Going}", EnumMessageType.Info));
                                        break;
                                    case tComingGoingFlag.EPC_COMING:
                                        tagInList.ColorValue = 6;
                                        tagInList.LastRead = DateTime.Now;
                                        tagInList.Reads = null;
                                        tagInList.RSSI = epcListEntry.ubRSSI;
                                        tagInList.RSSIDBM = epcListEntry.swRSSIdBmValue;
                                        tagInList.Frequency = epcListEntry.udwFrequency / 1000d;
                                        tagInList.TagPhase = epcListEntry.uwTagPhase / 10d;
                                        ExtractPC(epcListEntry.rguwPC, tagInList);

                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag} {tagInList.EPCAsFormattedString}: {Resources.Coming}", EnumMessageType.Info));
                                        break;
                                    case tComingGoingFlag.EPC_DATA_CHANGED:
                                        tagInList.ColorValue = 6;
                                        tagInList.LastRead = DateTime.Now;
                                        tagInList.RSSI = epcListEntry.ubRSSI;
                                        tagInList.RSSIDBM = epcListEntry.swRSSIdBmValue;
                                        tagInList.Frequency = epcListEntry.udwFrequency / 1000d;
                                        tagInList.TagPhase = epcListEntry.uwTagPhase / 10d;
                                        ExtractPC(epcListEntry.rguwPC, tagInList);

                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag} {tagInList.EPCAsFormattedString}: {Resources.DataChanging}", EnumMessageType.Info));
                                        break;
                                }

                                // Save event to file...
                                if (_saveToFile)
                                {
                                    var filename = System.IO.Extensions.ReplaceInvalidChars($"LogTagRead{(string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? string.Empty : "_" + GlobalReader.ReaderSerialNumber)}.csv", '_', false);
                                    var path = Path.Combine(ApplicationSettings.PathToLogFile ?? GlobalStrings.Paths.Root, filename);

                                    string comingGoing;
                                    // The log uses fixed lowercase words instead of the enum name;
                                    // any flag other than going or coming is written as
                                    // datachanging.
                                    switch (epcList.Item1)
                                    {
                                        case tComingGoingFlag.EPC_GOING:
                                            comingGoing = "going";
                                            break;
                                        case tComingGoingFlag.EPC_COMING:
                                            comingGoing = "coming";
                                            break;
                                        default:
                                            comingGoing = "datachanging";
                                            break;
                                    }

                                    // Same columns as the asynchronous command log without data,
                                    // ending with the event word and the read count.
                                    var csvData = $"{tagInList.EPCBitCount};{tagInList.EPCAsString};{tagInList.PC:X4};{tagInList.XPCW1:X4};{tagInList.XPCW2:X4};{tagInList.Port};{tagInList.PropertyAsString};{tagInList.RSSI};{tagInList.RSSIDBMDouble:0.0};{tagInList.FirstRead:O};{tagInList.LastRead:O};{tagInList.TagPhase};{tagInList.Frequency};{comingGoing};{tagInList.Reads}{Environment.NewLine}";

                                    var exception = FileHandling.AppendText(path, csvData);
                                    if (exception != null)
                                    {
                                        SaveToFile = false;
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(exception.Message, EnumMessageType.Error));
                                        _ = _dialogCoordinator.ShowMessageAsync(this, Resources.Error, exception.Message);
                                    }
                                }
                            }
                            finally
                            {
                                _ = _readTagsLock.Release();
                            }

                            antennaPropertyAsString = null;
                        }

                        // Refresh UniqueTag counter
                        try
                        {
                            await _readTagsLock.WaitAsync();
                            UniqueTags = _tags.Distinct(TagClass.EPCComparer).Count();
                        }
                        finally
                        {
                            _ = _readTagsLock.Release();
                        }
                    }
                }
            }

            // Detaches and stops the rate timer before restoring the flag mask and the default
            // handler pair.
            _tagRateTimer.Elapsed -= TagRateTimerOnElapsed;
            _tagRateTimer.Stop();
            await SetOldExtendedResultFlagMask();
            reader.SetResultHandlerASyncGetEPCs(RRU4DotNetEventHandler.ResultHandlerASyncGetEPCsSync, RRU4DotNetEventHandler.ResultHandlerASyncGetEPCsASync);
        }

        /// <summary>
        /// Sends one expert checkbox value to the reader as 1 or 0 for the given config ID. On
        /// success the active parameter set is saved with SaveActiveParameterSetTask; on failure
        /// the reader's current value is read back and the checkbox reset to it. The three cases
        /// differ only in the ID and the field used.
        /// </summary>
        public async void SetParameterByConfigId(uint configIDAsUInt)
        {
            // The raw number is cast without a range check; IDs other than the three handled ones
            // go to the default branch, which reports them in hex, e.g. 18 as 0x0012.
            var configID = (tConfigId)configIDAsUInt;
            switch (configID)
            {
                case tConfigId.CID_TAGCOMM_TRANSMIT_GETEPCS_PRESELECT:
                    {
                        var (ok, message) = await SetParameterByConfigIDTask(configID, _transmitGetEPCsPreSelect ? 1u : 0u).ConfigureAwait(false);
                        if (ok)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info)).ConfigureAwait(false);

                            (ok, message) = await SaveActiveParameterSetTask().ConfigureAwait(false);
                            if (ok)
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info)).ConfigureAwait(false);
                            else
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error)).ConfigureAwait(false);
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error)).ConfigureAwait(false);

                            (ok, var transmitGetEPCsPreSelect, message) = await GetParameterByConfigIDTask(configID).ConfigureAwait(false);
                            if (ok)
                            {
                                TransmitGetEPCsPreSelect = transmitGetEPCsPreSelect != 0;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info)).ConfigureAwait(false);
                            }
                            else
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error)).ConfigureAwait(false);

                        }
                    }
                    break;
                case tConfigId.CID_SELF_JAMMER_CANCELATION:
                    {
                        var (ok, message) = await SetParameterByConfigIDTask(configID, _selfJammerCancelation ? 1 : 0u).ConfigureAwait(false);
                        if (ok)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info)).ConfigureAwait(false);

                            (ok, message) = await SaveActiveParameterSetTask().ConfigureAwait(false);
                            if (ok)
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info)).ConfigureAwait(false);
                            else
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error)).ConfigureAwait(false);
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error)).ConfigureAwait(false);

                            (ok, var selfJammerCancelation, message) = await GetParameterByConfigIDTask(configID).ConfigureAwait(false);
                            if (ok)
                            {
                                SelfJammerCancelation = selfJammerCancelation != 0;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info)).ConfigureAwait(false);
                            }
                            else
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error)).ConfigureAwait(false);
                        }
                    }
                    break;
                case tConfigId.CID_TAGCOMM_TRANSMIT_SELECT_IF_NO_FILTER_IS_ON:
                    {
                        var (ok, message) = await SetParameterByConfigIDTask(configID, _transmitSelectIfNoFilterIsOn ? 1 : 0u).ConfigureAwait(false);
                        if (ok)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info)).ConfigureAwait(false);

                            (ok, message) = await SaveActiveParameterSetTask().ConfigureAwait(false);
                            if (ok)
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info)).ConfigureAwait(false);
                            else
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error)).ConfigureAwait(false);
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error)).ConfigureAwait(false);

                            (ok, var transmitSelectIfNoFilterIsOn, message) = await GetParameterByConfigIDTask(configID).ConfigureAwait(false);
                            if (ok)
                            {
                                TransmitSelectIfNoFilterIsOn = transmitSelectIfNoFilterIsOn != 0;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info)).ConfigureAwait(false);
                            }
                            else
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error)).ConfigureAwait(false);
                        }
                    }
                    break;

                default:
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Unknown}: 0x{configIDAsUInt:X4}", EnumMessageType.Error)).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// Wraps ReaderFunctions.GetParameterByConfigIDTask and flattens its three failure layers
        /// (driver code, timeout, result flag) into (ok, value, message); value stays 0 unless
        /// every check passes.
        /// </summary>
        private static async Task<(bool, uint, string)> GetParameterByConfigIDTask(tConfigId configID)
        {
            bool ok = false;
            uint value = 0u;

            var result = await ReaderFunctions.GetParameterByConfigIDTask(configID).ConfigureAwait(false);
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        ok = true;
                        value = result.ResultData.Value;
                        return (ok, value, $"GetParameterByConfigId({configID}): {Resources.Successful}");
                    }
                    else
                    {
                        return (ok, value, $"GetParameterByConfigId({configID}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}");
                    }
                }
                else
                {
                    return (ok, value, $"GetParameterByConfigId({configID}): {Resources.Timeout}");
                }
            }
            else
            {
                return (ok, value, $"GetParameterByConfigId({configID}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}");
            }
        }

        /// <summary>
        /// Same three-layer check for a write; the message includes the ID and the value sent.
        /// </summary>
        private static async Task<(bool ok, string message)> SetParameterByConfigIDTask(tConfigId configID, uint value)
        {
            bool ok = false;

            var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, value).ConfigureAwait(false);
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        ok = true;
                        return (ok, $"SetParameterByConfigId({configID}, {value}): {Resources.Successful}");
                    }
                    else
                    {
                        return (ok, $"SetParameterByConfigId({configID}, {value}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}");
                    }
                }
                else
                {
                    return (ok, $"SetParameterByConfigId({configID}, {value}): {Resources.Timeout}");
                }
            }
            else
            {
                return (ok, $"SetParameterByConfigId({configID}, {value}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}");
            }
        }

        /// <summary>
        /// Same three-layer pattern for saving the active parameter set.
        /// </summary>
        private static async Task<(bool, string)> SaveActiveParameterSetTask()
        {
            bool ok = false;

            var result = await ReaderFunctions.SaveActiveParameterSetTask().ConfigureAwait(false);
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        ok = true;
                        return (ok, $"SaveActiveParameterSet: {Resources.Successful}");
                    }
                    else
                    {
                        return (ok, $"SaveActiveParameterSet: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}");
                    }
                }
                else
                {
                    return (ok, $"SaveActiveParameterSet: {Resources.Timeout}");
                }
            }
            else
            {
                return (ok, $"SaveActiveParameterSet: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}");
            }
        }

        /// <summary>
        /// Fills PC, XPCW1 and XPCW2 from the PC words. Bit 0x200 of PC allows an XPCW1 word, and
        /// bit 0x8000 of XPCW1 allows an XPCW2 word, each only when the array is long enough.
        /// Example: words [0x3200, 0x8001, 0x0005] yield all three, while [0x3000, 0x8001] yield
        /// only PC.
        /// </summary>
        private static void ExtractPC(ushort[] rguwPC, TagClass tagInList)
        {
            ushort? pc = null;
            ushort? xpcw1 = null;
            ushort? xpcw2 = null;

            // An empty array leaves all three null, which overwrites values from an earlier read.
            if (rguwPC.Length > 0)
            {
                pc = rguwPC[0];
                if ((pc & 0x200) > 0 && rguwPC.Length > 1)
                {
                    xpcw1 = rguwPC[1];
                    if ((xpcw1 & 0x8000) > 0 && rguwPC.Length > 2)
                    {
                        xpcw2 = rguwPC[2];
                    }
                }

            }
            tagInList.PC = pc;
            tagInList.XPCW1 = xpcw1;
            tagInList.XPCW2 = xpcw2;
        }

        /// <summary>
        /// Reads the three expert settings from the reader into their checkboxes and publishes one
        /// status line per read. Self-jammer cancellation is queried only when the reader reports
        /// it present; otherwise the box is set off without a query.
        /// </summary>
        private async Task RefreshExpertSettingsTask()
        {
            // TransmitSelectIfNoFilterIsOn
            {
                var (ok, transmitSelectIfNoFilterIsOn, message) = await GetParameterByConfigIDTask(tConfigId.CID_TAGCOMM_TRANSMIT_SELECT_IF_NO_FILTER_IS_ON);
                if (ok)
                {
                    TransmitSelectIfNoFilterIsOn = transmitSelectIfNoFilterIsOn != 0;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info));
                }
                else
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error));
            }
            // TransmitGetEPCsPreSelect
            {
                var (ok, transmitGetEPCsPreSelect, message) = await GetParameterByConfigIDTask(tConfigId.CID_TAGCOMM_TRANSMIT_GETEPCS_PRESELECT);
                if (ok)
                {
                    TransmitGetEPCsPreSelect = transmitGetEPCsPreSelect != 0;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info));
                }
                else
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error));
            }
            // SelfJammerCancelation
            if (GlobalReader.SJCPresent)
            {
                var (ok, selfJammerCancelation, message) = await GetParameterByConfigIDTask(tConfigId.CID_SELF_JAMMER_CANCELATION);
                if (ok)
                {
                    SelfJammerCancelation = selfJammerCancelation != 0;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Info));
                }
                else
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, EnumMessageType.Error));
            }
            else
            {
                SelfJammerCancelation = false;
            }
        }

        /// <summary>
        /// Queries port info for slots 1 to 4 one after another and rebuilds _evsanexAntennas. A
        /// slot keeps an antenna only if its index is below GlobalReader.NumberOfAntennaPorts and
        /// the query fully succeeded; with two ports, slots 3 and 4 end up null even though they
        /// are still queried.
        /// </summary>
        private async Task RefreshAntennasTask()
        {
            for (var port = 0; port < _evsanexAntennas.Length; port++)
            {
                // Port numbers sent to the reader are 1-based.
                var response = await ReaderFunctions.EVSANEXGetPortInfoTask((byte)(port + 1));
                if (port < GlobalReader.NumberOfAntennaPorts && response.ReaderErrorCode == tReaderErrorCode.NOERROR && response.Timeout == false && response.ResultData.ResultFlag == tResultFlag.NOERROR)
                {
                    _evsanexAntennas[port] = new EVSANEXAntennaClass(response.ResultData.AntennaId, response.ResultData.AntennaCount);
                }
                else
                {
                    _evsanexAntennas[port] = null;
                }
            }
        }

        /// <summary>
        /// Builds the five extended flags the loops require, reads the reader's current mask into
        /// _oldExtendedResultFlagMask, and writes the union only if a required flag is missing.
        /// HasFlag is true only when every bit of the required mask is set, so one missing flag
        /// triggers the write.
        /// </summary>
        private async Task SetNewExtendedResultFlagMask()
        {
            _newExtendedResultFlagMask = tExtendedResultFlagMask.NEW_SELF_JAMMER_TX_POWER_DOWN;
            _newExtendedResultFlagMask |= tExtendedResultFlagMask.NEW_SELF_JAMMER_TX_POWER_UP;
            _newExtendedResultFlagMask |= tExtendedResultFlagMask.NEW_ISOLATION_CONTROL_PORT_DISABLE;
            _newExtendedResultFlagMask |= tExtendedResultFlagMask.NEW_ISOLATION_CONTROL_RX_POWER_DOWN;
            _newExtendedResultFlagMask |= tExtendedResultFlagMask.NEW_ISOLATION_CONTROL_RX_POWER_UP;

            (var ok, _oldExtendedResultFlagMask, var message) = await GlobalReader.GetExtendedResultFlag();
            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, ok ? EnumMessageType.Info : EnumMessageType.Error));
            if (!_oldExtendedResultFlagMask.HasFlag(_newExtendedResultFlagMask))
            {
                (ok, message) = await GlobalReader.SetExtendedResultFlag(_oldExtendedResultFlagMask | _newExtendedResultFlagMask);
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, ok ? EnumMessageType.Info : EnumMessageType.Error));
            }
        }

        /// <summary>
        /// Writes the saved mask back under the same condition that caused the earlier write, so a
        /// reader that already had every flag is left untouched. It relies on
        /// SetNewExtendedResultFlagMask having run first in the same loop.
        /// </summary>
        private async Task SetOldExtendedResultFlagMask()
        {
            if (!_oldExtendedResultFlagMask.HasFlag(_newExtendedResultFlagMask))
            {
                var (ok, message) = await GlobalReader.SetExtendedResultFlag(_oldExtendedResultFlagMask);
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(message, ok ? EnumMessageType.Info : EnumMessageType.Error));
            }
        }
        #endregion

        /// <summary>
        /// Exports the current rows to a CSV file the user chooses: EPC bit count, EPC,
        /// port/property byte, Reads and Cycles, then a bank and data pair for each content entry.
        /// The default file name matches the log file's.
        /// </summary>
        public async void SaveResultToFile()
        {
            var filename = System.IO.Extensions.ReplaceInvalidChars($"LogTagRead{(string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? string.Empty : "_" + GlobalReader.ReaderSerialNumber)}.csv", '_', false);
            var saveFileDialog = new SaveFileDialog
            {
                FileName = filename,
                Filter = "CSV|*.csv"
            };
            // The dialog is owned by the main window; cancelling it does nothing.
            if (saveFileDialog.ShowDialog(Application.Current.MainWindow) == true)
            {
                try
                {
                    // _tags stays locked for the whole write and is released only after the
                    // awaited confirmation or error dialog call returns, so reading loops wait at
                    // their next lock request until then.
                    await _readTagsLock.WaitAsync();

                    try
                    {
                        using (var file = File.CreateText(saveFileDialog.FileName))
                        {
                            foreach (var tag in _tags)
                            {
                                // Rows have a variable column count, two more for each content
                                // entry in Data2.
                                await file.WriteLineAsync($"{tag.EPCBitCount};{tag.EPCAsString};{tag.PortAndProperty};{tag.Reads};{tag.Cycles}{string.Concat(tag.Data2.Select(c => $";{c.DataMemoryBank};{c.DataAsString}"))}");
                            }
                        }

                        _ = await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.SavingDone, null, MahApps.Metro.IconPacks.PackIconMaterialKind.Check, MessageBoxButton.OK), null, true);
                    }
                    catch (Exception exe)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(exe.Message, EnumMessageType.Error));
                        var vm = new WindowMessageBoxViewModel(exe);
                        await _dialogManager.ShowDialogAsync(vm, null, true);
                    }
                }
                finally
                {
                    _ = _readTagsLock.Release();
                }
            }
        }

        #region utilities
        private void ReadTagsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Installs filters on the three side views for the chosen split mode, inside nested
        /// DeferRefresh scopes so each view refreshes once after its filter changes. With split
        /// view off, or with an unknown mode, all three filters are removed.
        /// </summary>
        private void ApplyReadTagsViewFilter()
        {
            using (ReadTagsViewLeft.DeferRefresh())
            using (ReadTagsViewCenter.DeferRefresh())
            using (ReadTagsViewRight.DeferRefresh())
            {
                if (_isSplitViewChecked)
                {
                    switch (_splitViewSelectedItem.Value)
                    {
                        case EnumSplitView.AntennaPropertyLCR:
                            // Property-based split: only tags on a directionable antenna are
                            // shown. Properties 1, 2 and 3 map to the left, center and right views
                            // because 1 << (Property - 1) equals 1, 2 and 4; any other property
                            // value appears in none of them.
                            ReadTagsViewLeft.Filter = c =>
                            {
                                if (c is TagClass t && t.Port <= _evsanexAntennas.Length)
                                {
                                    if (_evsanexAntennas[t.Port - 1]?.Directionable ?? false)
                                    {
                                        return 1 << (t.Property - 1) == 1;
                                    }
                                }
                                return false;
                            };

                            ReadTagsViewCenter.Filter = c =>
                            {
                                if (c is TagClass t && t.Port <= _evsanexAntennas.Length)
                                {
                                    if (_evsanexAntennas[t.Port - 1]?.Directionable ?? false)
                                    {
                                        return 1 << (t.Property - 1) == 2;
                                    }
                                }
                                return false;
                            };

                            ReadTagsViewRight.Filter = c =>
                            {
                                if (c is TagClass t && t.Port <= _evsanexAntennas.Length)
                                {
                                    if (_evsanexAntennas[t.Port - 1]?.Directionable ?? false)
                                    {
                                        return 1 << (t.Property - 1) == 4;
                                    }
                                }
                                return false;
                            };
                            break;
                        case EnumSplitView.AntennaPort123:
                            // Port-based split: ports 1, 2 and 3 go left, center and right; tags
                            // on port 4 appear only in the main list.
                            ReadTagsViewLeft.Filter = c => (c is TagClass t && t.Port == 1);
                            ReadTagsViewCenter.Filter = c => (c is TagClass t && t.Port == 2);
                            ReadTagsViewRight.Filter = c => (c is TagClass t && t.Port == 3);
                            break;
                        default:
                            ReadTagsViewLeft.Filter = null;
                            ReadTagsViewCenter.Filter = null;
                            ReadTagsViewRight.Filter = null;
                            break;
                    }
                }
                else
                {
                    ReadTagsViewLeft.Filter = null;
                    ReadTagsViewCenter.Filter = null;
                    ReadTagsViewRight.Filter = null;
                }
            }
        }
        #endregion
        #region caliburn messages
        /// <summary>
        /// Reacts to aggregator messages, which arrive on the UI thread.
        /// </summary>
        public async Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                // On disconnect the tag list is emptied under the lock and split view is switched
                // off, which also clears the side filters.
                case Caliburn.EnumMessageType.ReaderDisconnected:
                    try
                    {
                        await _readTagsLock.WaitAsync();
                        _tags.Clear();
                    }
                    finally
                    {
                        _ = _readTagsLock.Release();
                    }
                    IsSplitViewChecked = false;
                    break;
                case Caliburn.EnumMessageType.LicenseKeyChanged:
                case Caliburn.EnumMessageType.LoadFactoryDefaults:
                    // Antenna and expert data are refreshed here only while this tab is active;
                    // otherwise OnActivateAsync rebuilds the antenna table when the tab is next
                    // activated with a connected reader.
                    if (IsActive)
                    {
                        await RefreshAntennasTask();
                        if (_expertSettingsIsExpanded)
                            await RefreshExpertSettingsTask();
                    }
                    break;
            }
        }
        #endregion

        #region overrides
        /// <summary>
        /// On every activation with a connected reader the antenna table is rebuilt, and the expert
        /// settings too if their panel is expanded.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken).ConfigureAwait(false);
            if (GlobalReader.IsConnected)
            {
                await RefreshAntennasTask().ConfigureAwait(false);
                if (_expertSettingsIsExpanded)
                    await RefreshExpertSettingsTask().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Leaving the tab stops a running loop and polls every 100 ms until TaskRunning turns
        /// false, so the loop has restored the reader's handlers and flags before deactivation
        /// continues.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (_taskRunning)
            {
                if (!_taskCancelled)
                {
                    // Setting the flag first ends every loop mode; StopReadingTask additionally
                    // sends the stop command in asynchronous command mode.
                    TaskCancelled = true;
                    await StopReadingTask();
                }
                do
                {
                    await Task.Delay(100);
                } while (_taskRunning);
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        #endregion

        #region enums
        /// <summary>
        /// Split layouts: by antenna property into left, center and right, or by antenna ports 1 to
        /// 3.
        /// </summary>
        public enum EnumSplitView
        {
            AntennaPropertyLCR,
            AntennaPort123,
        }

        /// <summary>
        /// Codings offered for showing tag data.
        /// </summary>
        public enum EnumCoding
        {
            UTF8,
            ISO17367
        }
        #endregion
    }
}
