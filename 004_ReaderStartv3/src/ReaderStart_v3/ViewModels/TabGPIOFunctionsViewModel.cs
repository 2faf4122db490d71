/*
 * Reads and writes a reader's GPIO setup: input debounce and inversion, output function,
 * antenna-port range and switch-off time, the contents of numbered action lists, input-edge
 * assignments, manual output switching and input polling. Each button action calls a private Task
 * method that invokes ReaderFunctions and checks three things in order: the reader error code, the
 * timeout flag, then the result flag. That method publishes a StatusDataClass line for the outcome
 * and sets the glow state of the matching button. Inputs and outputs come from GlobalReader, so
 * values read from the reader are written into those shared objects rather than kept here.
 * Candidate actions are parsed from an XML file, copied into ActionsDetail by the user and sent
 * with SetActionList. Activation, deactivation and event-aggregator messages trigger refreshes and
 * stop the cyclic input poll.
 */
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using ReaderStartV3.Caliburn;
using static ReaderStartV3.Classes.AntennaPortClass;
using static ReaderStartV3.Classes.GPIOActionListClass;
using static ReaderStartV3.Classes.GPIOInputClass;
using static ReaderStartV3.Classes.OutputFunctionClass;
using ReaderFunctionsClass;
using RRU4DotNet;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Exported to MEF under the base type TabViewModelClass, so any import of that type receives
    /// this instance. IHandle lets the Caliburn event aggregator deliver CaliburnMessageClass
    /// messages to HandleAsync once the constructor has subscribed.
    /// </summary>
    [Export(typeof(TabViewModelClass))]
    internal class TabGPIOFunctionsViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        #region Private fields

        /// <summary>
        /// Used in two directions: the constructor subscribes this instance to receive messages,
        /// and every reader call publishes its outcome through it as a StatusDataClass.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Shows the error message boxes and the yes/no question that offers to recreate a
        /// corrupted actions file.
        /// </summary>
        private readonly IDialogManager _dialogManager;

        private bool _isBusy;
        private bool _showTab;
        /// <summary>
        /// Action list whose entries are shown in ActionsDetail. It starts at GPIOActionList0,
        /// which OnActivateAsync reads from the reader when one is connected, so CanGetActionList
        /// and the related guards start out true.
        /// </summary>
        private GPIOActionListClass _actionList = GPIOActionListClass.GPIOActionList0;
        /// <summary>
        /// Target list for the edge-assignment buttons. It starts as GPIOActionListNoAction, which
        /// is not null, so the assign buttons depend only on an input being chosen.
        /// </summary>
        private GPIOActionListClass _actionListAssign = GPIOActionListClass.GPIOActionListNoAction;
        /// <summary>
        /// Actions parsed from the XML file. They are only offered for selection and never sent to
        /// the reader directly.
        /// </summary>
        private List<ActionListActionClass> _actionsFromXML;
        /// <summary>
        /// Editable copy of the chosen action list. Add, remove and clear act on it locally, and
        /// GPIOGetActionListTask replaces the whole collection after each read.
        /// </summary>
        private BindableCollection<ActionListActionClass> _actionsDetail = new BindableCollection<ActionListActionClass>();
        private ActionListActionClass _actionFromXML;
        private ActionListActionClass _actionDetail;
        /// <summary>
        /// Kept non-nullable so it can be passed straight to GPIOSetOutputTask. The nullable
        /// OutputDuration property turns a null from the view into 0.
        /// </summary>
        private ushort _outputDuration;
        /// <summary>
        /// True while the ReadInputsCyclicStart loop runs. Cancel polls it to learn when the loop
        /// has finished.
        /// </summary>
        private bool _gpioGetIODataCyclicIsBusy;
        /// <summary>
        /// Set to request the cyclic loop to stop. The loop only sees it between reads, so one
        /// in-flight read still completes.
        /// </summary>
        private bool _gpioGetIODataCyclicCancel;
        private GPIOInputClass _input;
        private GPIOOutputClass _output;
        /// <summary>
        /// Feedback states for the buttons. Each is set to OK or Error after the matching reader
        /// call, and the SetActionList state is set to Warning while local edits have not been
        /// sent.
        /// </summary>
        private Effects.GlowBehavior.GlowState _getIOConfigurationGlowState;
        private Effects.GlowBehavior.GlowState _setIOConfigurationGlowState;
        private Effects.GlowBehavior.GlowState _addActionToActionListGlowState;
        private Effects.GlowBehavior.GlowState _clearActionListGlowState;
        private Effects.GlowBehavior.GlowState _getActionListGlowState;
        private Effects.GlowBehavior.GlowState _setActionListGlowState;
        private Effects.GlowBehavior.GlowState _assignToRisingEdgeGlowState;
        private Effects.GlowBehavior.GlowState _assignToFallingEdgeGlowState;
        private Effects.GlowBehavior.GlowState _setOutputOnGlowState;
        private Effects.GlowBehavior.GlowState _setOutputOffGlowState;
        private Effects.GlowBehavior.GlowState _readInputsOnceGlowState;
        private Effects.GlowBehavior.GlowState _readInputsCyclicGlowState;

        #endregion

        #region Private constants

        /// <summary>
        /// Fixed location of the actions XML under the application root path. Open, load and
        /// recreate all use this one path.
        /// </summary>
        private static readonly string _actionListActions = Path.Combine(GlobalStrings.Paths.Root, "ActionListActions.xml");

        #endregion

        #region Public properties

        public override string DisplayName { get; set; } = Properties.Resources.GPIOFunctions;

        public override string Abbreviation { get; set; } = Properties.Resources.AbbreviationGPIOFunctions;

        public IGlobalReader GlobalReader { get; set; }

        public ApplicationSettings ApplicationSettings { get; set; }

        /// <summary>
        /// Overrides the base busy flag and notifies only on a real change. The async actions set
        /// it around each reader call.
        /// </summary>
        public override bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange(nameof(IsBusy));
                }
            }
        }

        /// <summary>
        /// Controls whether the tab is visible. UpdateShowTab sets it from the unlock-password
        /// setting.
        /// </summary>
        public override bool ShowTab
        {
            get => _showTab;
            set
            {
                if (_showTab != value)
                {
                    _showTab = value;
                    NotifyOfPropertyChange(nameof(ShowTab));
                }
            }
        }

        /// <summary>
        /// Choosing another list immediately fetches that list's actions from the reader.
        /// Notifications for the three list guards follow because each depends on this value being
        /// non-null.
        /// </summary>
        public GPIOActionListClass ActionList
        {
            get => _actionList;
            set
            {
                if (_actionList != value)
                {
                    _actionList = value;
                    if (_actionList != null)
                    {
                        // Runs the fetch in the background so the setter returns immediately. The
                        // view's binding is not blocked while the reader answers, and
                        // ActionsDetail is replaced when the fetch ends.
                        Task.Run(async () =>
                        {
                            IsBusy = true;
                            await GPIOGetActionListTask(_actionList);
                            IsBusy = false;
                        });
                    }
                    NotifyOfPropertyChange(nameof(ActionList));
                    NotifyOfPropertyChange(() => CanClearActionList);
                    NotifyOfPropertyChange(() => CanGetActionList);
                    NotifyOfPropertyChange(() => CanSetActionList);
                }
            }
        }

        /// <summary>
        /// Replaced as a whole by ReadFileActionListActionsXML. There is no change check, so every
        /// load raises a notification even when the list is the same.
        /// </summary>
        public List<ActionListActionClass> ActionsFromXML
        {
            get => _actionsFromXML;
            set
            {
                _actionsFromXML = value;
                NotifyOfPropertyChange(nameof(ActionsFromXML));
            }
        }

        /// <summary>
        /// The setter must notify because GPIOGetActionListTask swaps in a new collection instead
        /// of clearing the existing one; without the notification the view would keep showing the
        /// old instance.
        /// </summary>
        public BindableCollection<ActionListActionClass> ActionsDetail
        {
            get => _actionsDetail;
            set
            {
                _actionsDetail = value;
                NotifyOfPropertyChange(nameof(ActionsDetail));
            }
        }

        /// <summary>
        /// Entry selected in ActionsDetail. It enables removal through CanRemoveActionListEntry.
        /// </summary>
        public ActionListActionClass ActionDetail
        {
            get => _actionDetail;
            set
            {
                if (_actionDetail != value)
                {
                    _actionDetail = value;
                    NotifyOfPropertyChange(nameof(ActionDetail));
                    NotifyOfPropertyChange(() => CanRemoveActionListEntry);
                }
            }
        }

        /// <summary>
        /// Entry selected from the XML list. CanAddActionToActionList is re-evaluated because
        /// adding needs command data on the selection.
        /// </summary>
        public ActionListActionClass ActionFromXML
        {
            get => _actionFromXML;
            set
            {
                if (_actionFromXML != value)
                {
                    _actionFromXML = value;
                    NotifyOfPropertyChange(nameof(ActionFromXML));
                    NotifyOfPropertyChange(() => CanAddActionToActionList);
                }
            }
        }

        /// <summary>
        /// Exposed as nullable so an empty input box can bind to it. A null is stored as 0, and
        /// SetOutputOn passes that value to the reader as the duration.
        /// </summary>
        public ushort? OutputDuration
        {
            get => _outputDuration;
            set
            {
                ushort valueOutputDuration = value ?? 0;
                if (_outputDuration != valueOutputDuration)
                {
                    _outputDuration = valueOutputDuration;
                    NotifyOfPropertyChange(nameof(OutputDuration));
                }
            }
        }

        /// <summary>
        /// Changing the target list re-evaluates both assign guards, which need an input as well as
        /// a list.
        /// </summary>
        public GPIOActionListClass ActionListAssign
        {
            get => _actionListAssign;
            set
            {
                if (_actionListAssign != value)
                {
                    _actionListAssign = value;
                    NotifyOfPropertyChange(nameof(ActionListAssign));
                    NotifyOfPropertyChange(() => CanAssignToRisingEdge);
                    NotifyOfPropertyChange(() => CanAssignToFallingEdge);
                }
            }
        }

        /// <summary>
        /// Drives the read-once, start and stop guards. Start and single reads are disabled while
        /// the loop runs, and stop is enabled only then.
        /// </summary>
        public bool GPIOGetIODataCyclicIsBusy
        {
            get => _gpioGetIODataCyclicIsBusy;
            set
            {
                if (_gpioGetIODataCyclicIsBusy != value)
                {
                    _gpioGetIODataCyclicIsBusy = value;
                    NotifyOfPropertyChange(nameof(GPIOGetIODataCyclicIsBusy));
                    NotifyOfPropertyChange(() => CanReadInputsOnce);
                    NotifyOfPropertyChange(() => CanReadInputsCyclicStart);
                    NotifyOfPropertyChange(() => CanReadInputsCyclicStop);
                }
            }
        }

        /// <summary>
        /// Once a stop is requested, CanReadInputsCyclicStop turns false so the stop button cannot
        /// be pressed again while the last read finishes.
        /// </summary>
        public bool GPIOGetIODataCyclicCancel
        {
            get => _gpioGetIODataCyclicCancel;
            set
            {
                if (_gpioGetIODataCyclicCancel != value)
                {
                    _gpioGetIODataCyclicCancel = value;
                    NotifyOfPropertyChange(nameof(GPIOGetIODataCyclicCancel));
                    NotifyOfPropertyChange(() => CanReadInputsCyclicStop);
                }
            }
        }

        /// <summary>
        /// Input chosen for edge assignment. The setter has no change check, so every assignment
        /// re-raises the guards.
        /// </summary>
        public GPIOInputClass Input
        {
            get => _input;
            set
            {
                _input = value;
                NotifyOfPropertyChange(nameof(Input));
                NotifyOfPropertyChange(() => CanAssignToRisingEdge);
                NotifyOfPropertyChange(() => CanAssignToFallingEdge);
            }
        }

        /// <summary>
        /// Output chosen for manual switching. It enables both the on and the off buttons.
        /// </summary>
        public GPIOOutputClass Output
        {
            get => _output;
            set
            {
                _output = value;
                NotifyOfPropertyChange(nameof(Output));
                NotifyOfPropertyChange(() => CanSetOutputOn);
                NotifyOfPropertyChange(() => CanSetOutputOff);
            }
        }

        /// <summary>
        /// The glow-state properties share one pattern: no change check, so setting the same state
        /// again still notifies and the view can restart its glow effect.
        /// </summary>
        public Effects.GlowBehavior.GlowState GetIOConfigurationGlowState
        {
            get => _getIOConfigurationGlowState;
            set
            {
                _getIOConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(GetIOConfigurationGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState SetIOConfigurationGlowState
        {
            get => _setIOConfigurationGlowState;
            set
            {
                _setIOConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(SetIOConfigurationGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState AddActionToActionListGlowState
        {
            get => _addActionToActionListGlowState;
            set
            {
                _addActionToActionListGlowState = value;
                NotifyOfPropertyChange(nameof(AddActionToActionListGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState ClearActionListGlowState
        {
            get => _clearActionListGlowState;
            set
            {
                _clearActionListGlowState = value;
                NotifyOfPropertyChange(nameof(ClearActionListGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState GetActionListGlowState
        {
            get => _getActionListGlowState;
            set
            {
                _getActionListGlowState = value;
                NotifyOfPropertyChange(nameof(GetActionListGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState SetActionListGlowState
        {
            get => _setActionListGlowState;
            set
            {
                _setActionListGlowState = value;
                NotifyOfPropertyChange(nameof(SetActionListGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState AssignToRisingEdgeGlowState
        {
            get => _assignToRisingEdgeGlowState;
            set
            {
                _assignToRisingEdgeGlowState = value;
                NotifyOfPropertyChange(nameof(AssignToRisingEdgeGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState AssignToFallingEdgeGlowState
        {
            get => _assignToFallingEdgeGlowState;
            set
            {
                _assignToFallingEdgeGlowState = value;
                NotifyOfPropertyChange(nameof(AssignToFallingEdgeGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState SetOutputOnGlowState
        {
            get => _setOutputOnGlowState;
            set
            {
                _setOutputOnGlowState = value;
                NotifyOfPropertyChange(nameof(SetOutputOnGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState SetOutputOffGlowState
        {
            get => _setOutputOffGlowState;
            set
            {
                _setOutputOffGlowState = value;
                NotifyOfPropertyChange(nameof(SetOutputOffGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState ReadInputsOnceGlowState
        {
            get => _readInputsOnceGlowState;
            set
            {
                _readInputsOnceGlowState = value;
                NotifyOfPropertyChange(nameof(ReadInputsOnceGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState ReadInputsCyclicGlowState
        {
            get => _readInputsCyclicGlowState;
            set
            {
                _readInputsCyclicGlowState = value;
                NotifyOfPropertyChange(nameof(ReadInputsCyclicGlowState));
            }
        }

        /// <summary>
        /// The Can-prefixed properties are Caliburn.Micro guards for the methods of the same name.
        /// Adding needs a selected XML action that has command data, and a parsed entry always has
        /// at least the two command-id bytes.
        /// </summary>
        public bool CanAddActionToActionList => _actionFromXML?.CommandData != null;

        /// <summary>
        /// The clear, get and set guards only need a selected action list. Clearing does not
        /// contact the reader, but it still requires a list because the edits are meant for that
        /// list.
        /// </summary>
        public bool CanClearActionList => _actionList != null;

        public bool CanGetActionList => _actionList != null;

        public bool CanSetActionList => _actionList != null;

        public bool CanRemoveActionListEntry => _actionDetail != null;

        public bool CanSetOutputOn => _output != null;

        public bool CanSetOutputOff => _output != null;

        /// <summary>
        /// Both edges need an input and a target list. The assign methods check the same two values
        /// again before calling the reader.
        /// </summary>
        public bool CanAssignToRisingEdge => _input != null && _actionListAssign != null;

        public bool CanAssignToFallingEdge => _input != null && _actionListAssign != null;

        /// <summary>
        /// Single reads and starting the loop are blocked while the cyclic loop runs, so only one
        /// read sequence uses the reader at a time from this tab.
        /// </summary>
        public bool CanReadInputsOnce => !_gpioGetIODataCyclicIsBusy;

        public bool CanReadInputsCyclicStart => !_gpioGetIODataCyclicIsBusy;

        /// <summary>
        /// Stop is offered only while the loop runs and no stop has been requested yet.
        /// </summary>
        public bool CanReadInputsCyclicStop => _gpioGetIODataCyclicIsBusy && !_gpioGetIODataCyclicCancel;

        #endregion

        #region Import/Export constructor

        /// <summary>
        /// Built by MEF with the shared event aggregator, dialog manager, settings and reader
        /// objects. The tab's visibility is decided at construction from the current unlock state.
        /// </summary>
        [ImportingConstructor]
        public TabGPIOFunctionsViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager, ApplicationSettings applicationSettings, IGlobalReader globalReader)
        {
            _eventAggregator = eventAggregator;
            // Subscribing on the UI thread makes HandleAsync run there, so the property changes it
            // causes are raised on the dispatcher.
            _eventAggregator.SubscribeOnUIThread(this);
            _dialogManager = dialogManager;
            ApplicationSettings = applicationSettings;
            GlobalReader = globalReader;
            UpdateShowTab();
        }

        #endregion

        #region ApplicationSettings

        /// <summary>
        /// The tab is shown only after the unlock password has been entered. HandleAsync calls this
        /// again when the UnlockPasswordEntered message arrives.
        /// </summary>
        private void UpdateShowTab()
        {
            ShowTab = ApplicationSettings.UnlockPasswordEntered;
        }

        #endregion

        #region GPIOGetIOConfiguration

        /// <summary>
        /// async void so Caliburn.Micro can bind it as a button action. Any exception from the task
        /// is not observed by a caller.
        /// </summary>
        public async void GetIOConfiguration()
        {
            IsBusy = true;
            await GetIOConfigurationTask().ConfigureAwait(false);
            IsBusy = false;
        }

        #endregion

        #region GPIOSetIOConfiguration

        /// <summary>
        /// Writes the configuration and then reads it back, so the view shows what the reader
        /// actually accepted rather than what was typed. Skipping the read-back would leave
        /// rejected values on screen.
        /// </summary>
        public async void SetIOConfiguration()
        {
            IsBusy = true;
            await SetIOConfigurationTask().ConfigureAwait(false);
            await GetIOConfigurationTask().ConfigureAwait(false);
            IsBusy = false;
        }

        #endregion

        #region AddActionToActionList

        /// <summary>
        /// Adds the selected XML action object itself, so the same action can appear more than
        /// once. The Warning glow marks that ActionsDetail no longer matches the reader until
        /// SetActionList runs.
        /// </summary>
        public void AddActionToActionList()
        {
            if (_actionFromXML != null)
            {
                ActionsDetail.Add(_actionFromXML);
                SetActionListGlowState = Effects.GlowBehavior.GlowState.Warning;
            }
        }

        #endregion

        #region ClearActionList

        /// <summary>
        /// Only empties the local list. The reader keeps its list until SetActionList sends the
        /// empty list.
        /// </summary>
        public void ClearActionList()
        {
            ActionsDetail.Clear();
            SetActionListGlowState = Effects.GlowBehavior.GlowState.Warning;
        }

        #endregion

        #region GetActionList

        /// <summary>
        /// Reloads the selected list from the reader, which discards local edits because
        /// ActionsDetail is replaced.
        /// </summary>
        public async void GetActionList()
        {
            IsBusy = true;
            await GPIOGetActionListTask(_actionList).ConfigureAwait(false);
            IsBusy = false;
        }

        #endregion

        #region SetActionList

        /// <summary>
        /// Sends the edited list and then reads it back, so ActionsDetail ends up as the reader
        /// reports it and the Set glow shows the result of the write.
        /// </summary>
        public async void SetActionList()
        {
            IsBusy = true;
            await GPIOSetActionListTask(_actionList, ActionsDetail).ConfigureAwait(false);
            await GPIOGetActionListTask(_actionList).ConfigureAwait(false);
            IsBusy = false;
        }

        #endregion

        #region RemoveActionListEntry

        /// <summary>
        /// Collection removal takes out the first matching entry. If the same XML action was added
        /// twice, the first occurrence goes, not necessarily the one visible as selected.
        /// </summary>
        public void RemoveActionListEntry()
        {
            if (ActionDetail != null)
            {
                ActionsDetail.Remove(ActionDetail);
                SetActionListGlowState = Effects.GlowBehavior.GlowState.Warning;
            }
        }

        #endregion

        #region SetOutputOn

        /// <summary>
        /// The output number is cast to byte and sent on IO card 0 with the stored duration. For
        /// example, output Number 2 with OutputDuration 500 results in GPIOSetOutputTask(true, 0,
        /// 2, 500).
        /// </summary>
        public async void SetOutputOn()
        {
            if (_output != null)
            {
                byte output = (byte)(_output.Number);
                IsBusy = true;
                await GPIOSetOutputTask(true, 0, output, _outputDuration).ConfigureAwait(false);
                IsBusy = false;
            }
        }

        #endregion

        #region SetOutputOff

        /// <summary>
        /// Uses the same reader call as switching on, but with duration 0. The on/off flag only
        /// decides which glow state reports the result.
        /// </summary>
        public async void SetOutputOff()
        {
            if (_output != null)
            {
                byte output = (byte)(_output.Number);
                IsBusy = true;
                await GPIOSetOutputTask(false, 0, output, 0).ConfigureAwait(false);
                IsBusy = false;
            }
        }

        #endregion

        #region AssignToRisingEdge

        /// <summary>
        /// Edge code 255 marks the rising edge. GPIOAssignInputToActionListTask treats any non-zero
        /// edge as rising when choosing the glow state to update.
        /// </summary>
        public async void AssignToRisingEdge()
        {
            if (_input != null)
            {
                byte input = (byte)(_input.Number);
                if (_actionListAssign != null)
                {
                    // The list's enum value is cast to byte for the reader call. The IO card is
                    // fixed at 0, as in the other GPIO calls here.
                    EnumGPIOActionList actionList = _actionListAssign.Value;
                    IsBusy = true;
                    await GPIOAssignInputToActionListTask(0, input, 255, (byte)actionList).ConfigureAwait(false);
                    IsBusy = false;
                }
            }
        }

        #endregion

        #region AssignToFallingEdge

        /// <summary>
        /// Edge code 0 marks the falling edge, which GPIOAssignInputToActionListTask recognises by
        /// comparing the edge with 0.
        /// </summary>
        public async void AssignToFallingEdge()
        {
            if (_input != null)
            {
                byte input = (byte)(_input.Number);
                if (_actionListAssign != null)
                {
                    EnumGPIOActionList actionList = _actionListAssign.Value;
                    IsBusy = true;
                    await GPIOAssignInputToActionListTask(0, input, 0, (byte)actionList).ConfigureAwait(false);
                    IsBusy = false;
                }
            }
        }

        #endregion

        #region ReadInputsOnce

        /// <summary>
        /// A single read of the input levels. The returned flag feeds the read-once glow state, and
        /// GPIOGetIODataTask updates each input's SignalHigh.
        /// </summary>
        public async void ReadInputsOnce()
        {
            IsBusy = true;
            bool result = await GPIOGetIODataTask().ConfigureAwait(false);
            ReadInputsOnceGlowState = result ? Effects.GlowBehavior.GlowState.OK : Effects.GlowBehavior.GlowState.Error;
            IsBusy = false;
        }

        #endregion

        #region ReadInputsCyclicStart

        /// <summary>
        /// Polls the inputs until a stop is requested. The busy flag is set first so the guards
        /// disable a second start, and the cancel flag is reset in case a previous stop left it
        /// true.
        /// </summary>
        public async void ReadInputsCyclicStart()
        {
            GPIOGetIODataCyclicIsBusy = true;
            GPIOGetIODataCyclicCancel = false;
            while (!_gpioGetIODataCyclicCancel)
            {
                // Each pass awaits a full read before checking the cancel flag again, so a stop
                // takes effect only after the current read completes.
                bool result = await GPIOGetIODataTask().ConfigureAwait(false);
                ReadInputsCyclicGlowState = result ? Effects.GlowBehavior.GlowState.OK : Effects.GlowBehavior.GlowState.Error;
                // Skips the wait when a stop arrived during the read, so the loop exits without a
                // further 500 ms delay.
                if (!_gpioGetIODataCyclicCancel)
                {
                    await Task.Delay(500).ConfigureAwait(false);
                }
            }
            // Cleared only after the loop has ended, which is what Cancel(true) waits for.
            GPIOGetIODataCyclicIsBusy = false;
        }

        #endregion

        #region ReadInputsCyclicStop

        /// <summary>
        /// Only requests the stop. The running loop notices it after its current read or delay.
        /// </summary>
        public void ReadInputsCyclicStop()
        {
            GPIOGetIODataCyclicCancel = true;
        }

        #endregion

        #region OpenFileActionListActionsXML

        /// <summary>
        /// Opens the actions XML through FileHandling. On failure the message goes to the status
        /// line and the exception to a message box.
        /// </summary>
        public async void OpenFileActionListActionsXML()
        {
            Exception exception = FileHandling.ExecuteFile(_actionListActions, true, true);
            if (exception != null)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(exception.Message, EnumMessageType.Error));
                WindowMessageBoxViewModel viewModel = new WindowMessageBoxViewModel(exception);
                await _dialogManager.ShowDialogAsync(viewModel).ConfigureAwait(false);
            }
        }

        #endregion

        #region LoadFileActionListActionsXML

        /// <summary>
        /// Public entry for reloading the XML list after it has been edited externally.
        /// </summary>
        public void LoadFileActionListActionsXML()
        {
            ReadFileActionListActionsXML();
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Reads the input and output settings for every config id that is present and writes each
        /// value into the shared input and output objects. A failure on one parameter is published
        /// and clears ok, but the remaining parameters are still read, so one bad id does not stop
        /// the refresh.
        /// </summary>
        private async Task GetIOConfigurationTask()
        {
            bool ok = true;

            // Inputs and outputs may be null, for example before a reader is known, in which case
            // that half is skipped and ok stays unaffected.
            List<GPIOInputClass> inputs = GlobalReader.Inputs;
            if (inputs != null)
            {
                foreach (GPIOInputClass input in inputs)
                {
                    // Config ids are nullable; a null id means the input has no such parameter,
                    // and no request is sent for it.
                    if (input.ConfigIdDebounceTime != null)
                    {
                        tConfigId configIdDebounceTime = input.ConfigIdDebounceTime.GetValueOrDefault();
                        var taskResultDebounceTime = await ReaderFunctions.GetParameterByConfigIDTask(configIdDebounceTime);
                        if (taskResultDebounceTime.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultDebounceTime.Timeout)
                            {
                                if (taskResultDebounceTime.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    // The reader's value is narrowed to ushort. A value above
                                    // 65535 would keep only its low 16 bits.
                                    input.DebounceTime = (ushort)taskResultDebounceTime.ResultData.Value;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdDebounceTime, Properties.Resources.Successful), EnumMessageType.Info));
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdDebounceTime, TranslateResultFlag.Translate(taskResultDebounceTime.ResultData.ResultFlag)), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdDebounceTime, Properties.Resources.Timeout), EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdDebounceTime, TranslateReaderErrorCode.Translate(taskResultDebounceTime.ReaderErrorCode)), EnumMessageType.Error));
                        }
                    }
                    if (input.ConfigIdLogicalInputInvert != null)
                    {
                        tConfigId configIdLogicalInputInvert = input.ConfigIdLogicalInputInvert.GetValueOrDefault();
                        var taskResultLogicalInputInvert = await ReaderFunctions.GetParameterByConfigIDTask(configIdLogicalInputInvert);
                        if (taskResultLogicalInputInvert.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultLogicalInputInvert.Timeout)
                            {
                                if (taskResultLogicalInputInvert.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    // Any non-zero value counts as inverted. This matches the
                                    // write side, which sends 255 for true and 0 for false.
                                    input.LogicalInputInvert = taskResultLogicalInputInvert.ResultData.Value != 0;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLogicalInputInvert, Properties.Resources.Successful), EnumMessageType.Info));
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLogicalInputInvert, TranslateResultFlag.Translate(taskResultLogicalInputInvert.ResultData.ResultFlag)), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLogicalInputInvert, Properties.Resources.Timeout), EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLogicalInputInvert, TranslateReaderErrorCode.Translate(taskResultLogicalInputInvert.ReaderErrorCode)), EnumMessageType.Error));
                        }
                    }
                }
            }

            List<GPIOOutputClass> outputs = GlobalReader.Outputs;
            if (outputs != null)
            {
                foreach (GPIOOutputClass output in outputs)
                {
                    // The choice lists are reassigned from GPIOOutputClass.Default before reading.
                    // Values the reader returns that are not in a list are added as extra entries
                    // below.
                    output.Functions = GPIOOutputClass.Default.Functions;
                    output.FirstAntennaPorts = GPIOOutputClass.Default.FirstAntennaPorts;
                    output.LastAntennaPorts = GPIOOutputClass.Default.LastAntennaPorts;
                    if (output.ConfigIdLogicalOutputInvert != null)
                    {
                        tConfigId configIdLogicalOutputInvert = output.ConfigIdLogicalOutputInvert.GetValueOrDefault();
                        var taskResultLogicalOutputInvert = await ReaderFunctions.GetParameterByConfigIDTask(configIdLogicalOutputInvert);
                        if (taskResultLogicalOutputInvert.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultLogicalOutputInvert.Timeout)
                            {
                                if (taskResultLogicalOutputInvert.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    output.LogicalOutputInvert = taskResultLogicalOutputInvert.ResultData.Value != 0;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLogicalOutputInvert, Properties.Resources.Successful), EnumMessageType.Info));
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLogicalOutputInvert, TranslateResultFlag.Translate(taskResultLogicalOutputInvert.ResultData.ResultFlag)), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLogicalOutputInvert, Properties.Resources.Timeout), EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLogicalOutputInvert, TranslateReaderErrorCode.Translate(taskResultLogicalOutputInvert.ReaderErrorCode)), EnumMessageType.Error));
                        }
                    }
                    if (output.ConfigIdFirstAntennaPort != null)
                    {
                        tConfigId configIdFirstAntennaPort = output.ConfigIdFirstAntennaPort.GetValueOrDefault();
                        var taskResultFirstAntennaPort = await ReaderFunctions.GetParameterByConfigIDTask(configIdFirstAntennaPort);
                        if (taskResultFirstAntennaPort.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultFirstAntennaPort.Timeout)
                            {
                                if (taskResultFirstAntennaPort.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    // Matches the reader value against the port numbers in the
                                    // list. When nothing matches, an entry labelled with the
                                    // Unknown text and the raw value, such as "(7)" for 7, is
                                    // added and selected, so an unexpected setting still shows
                                    // instead of leaving no selection.
                                    AntennaPortClass firstAntennaPort = output.FirstAntennaPorts.FirstOrDefault(c => c.Port == taskResultFirstAntennaPort.ResultData.Value);
                                    if (firstAntennaPort == null)
                                    {
                                        firstAntennaPort = new AntennaPortClass($"{Properties.Resources.Unknown} ({taskResultFirstAntennaPort.ResultData.Value})", (EnumAntennaPort)taskResultFirstAntennaPort.ResultData.Value);
                                        output.FirstAntennaPorts.Add(firstAntennaPort);
                                    }
                                    output.FirstAntennaPort = firstAntennaPort;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdFirstAntennaPort, Properties.Resources.Successful), EnumMessageType.Info));
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdFirstAntennaPort, TranslateResultFlag.Translate(taskResultFirstAntennaPort.ResultData.ResultFlag)), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdFirstAntennaPort, Properties.Resources.Timeout), EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdFirstAntennaPort, TranslateReaderErrorCode.Translate(taskResultFirstAntennaPort.ReaderErrorCode)), EnumMessageType.Error));
                        }
                    }
                    if (output.ConfigIdFunction != null)
                    {
                        tConfigId configIdFunction = output.ConfigIdFunction.GetValueOrDefault();
                        var taskResultFunction = await ReaderFunctions.GetParameterByConfigIDTask(configIdFunction);
                        if (taskResultFunction.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultFunction.Timeout)
                            {
                                if (taskResultFunction.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    // Compares both sides as bytes, so only the low byte of the
                                    // reader value matters. An unmatched function code is added as
                                    // an Unknown entry in the same way as an antenna port.
                                    OutputFunctionClass function = output.Functions.FirstOrDefault(c => (byte)c.Value == (byte)taskResultFunction.ResultData.Value);
                                    if (function == null)
                                    {
                                        function = new OutputFunctionClass($"{Properties.Resources.Unknown} ({taskResultFunction.ResultData.Value})", (EnumOutputFunction)(byte)taskResultFunction.ResultData.Value);
                                        output.Functions.Add(function);
                                    }
                                    output.Function = function;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdFunction, Properties.Resources.Successful), EnumMessageType.Info));
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdFunction, TranslateResultFlag.Translate(taskResultFunction.ResultData.ResultFlag)), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdFunction, Properties.Resources.Timeout), EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdFunction, TranslateReaderErrorCode.Translate(taskResultFunction.ReaderErrorCode)), EnumMessageType.Error));
                        }
                    }
                    if (output.ConfigIdLastAntennaPort != null)
                    {
                        tConfigId configIdLastAntennaPort = output.ConfigIdLastAntennaPort.GetValueOrDefault();
                        var taskResultLastAntennaPort = await ReaderFunctions.GetParameterByConfigIDTask(configIdLastAntennaPort);
                        if (taskResultLastAntennaPort.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultLastAntennaPort.Timeout)
                            {
                                if (taskResultLastAntennaPort.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    AntennaPortClass lastAntennaPort = output.LastAntennaPorts.FirstOrDefault(c => c.Port == taskResultLastAntennaPort.ResultData.Value);
                                    if (lastAntennaPort == null)
                                    {
                                        lastAntennaPort = new AntennaPortClass($"{Properties.Resources.Unknown} ({taskResultLastAntennaPort.ResultData.Value})", (EnumAntennaPort)taskResultLastAntennaPort.ResultData.Value);
                                        output.LastAntennaPorts.Add(lastAntennaPort);
                                    }
                                    output.LastAntennaPort = lastAntennaPort;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLastAntennaPort, Properties.Resources.Successful), EnumMessageType.Info));
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLastAntennaPort, TranslateResultFlag.Translate(taskResultLastAntennaPort.ResultData.ResultFlag)), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLastAntennaPort, Properties.Resources.Timeout), EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdLastAntennaPort, TranslateReaderErrorCode.Translate(taskResultLastAntennaPort.ReaderErrorCode)), EnumMessageType.Error));
                        }
                    }
                    if (output.ConfigIdTimeToSwitchOff != null)
                    {
                        tConfigId configIdTimeToSwitchOff = output.ConfigIdTimeToSwitchOff.GetValueOrDefault();
                        var taskResultTimeToSwitchOff = await ReaderFunctions.GetParameterByConfigIDTask(configIdTimeToSwitchOff);
                        if (taskResultTimeToSwitchOff.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultTimeToSwitchOff.Timeout)
                            {
                                if (taskResultTimeToSwitchOff.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    output.TimeToSwitchOff = (ushort)taskResultTimeToSwitchOff.ResultData.Value;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdTimeToSwitchOff, Properties.Resources.Successful), EnumMessageType.Info));
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdTimeToSwitchOff, TranslateResultFlag.Translate(taskResultTimeToSwitchOff.ResultData.ResultFlag)), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdTimeToSwitchOff, Properties.Resources.Timeout), EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GetParameterByConfigID({0}): {1}", configIdTimeToSwitchOff, TranslateReaderErrorCode.Translate(taskResultTimeToSwitchOff.ReaderErrorCode)), EnumMessageType.Error));
                        }
                    }
                }
            }

            // One glow state summarises every read. Any single failure shows Error, even if the
            // other parameters were read.
            GetIOConfigurationGlowState = ok ? Effects.GlowBehavior.GlowState.OK : Effects.GlowBehavior.GlowState.Error;
        }

        /// <summary>
        /// Writes every configured input and output parameter back to the reader and then saves the
        /// active parameter set. As in the read, each failure is published and clears ok, and the
        /// loop carries on with the next parameter.
        /// </summary>
        private async Task SetIOConfigurationTask()
        {
            bool ok = true;

            List<GPIOInputClass> inputs = GlobalReader.Inputs;
            if (inputs != null)
            {
                foreach (GPIOInputClass input in inputs)
                {
                    if (input.ConfigIdDebounceTime != null)
                    {
                        tConfigId configIdDebounceTime = input.ConfigIdDebounceTime.GetValueOrDefault();
                        // A null debounce time is written as 0, because GetValueOrDefault returns
                        // 0 for an empty ushort?.
                        ushort valueDebounceTime = input.DebounceTime.GetValueOrDefault();
                        var taskResultDebounceTime = await ReaderFunctions.SetParameterByConfigIDTask(configIdDebounceTime, valueDebounceTime);
                        if (taskResultDebounceTime.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultDebounceTime.Timeout)
                            {
                                if (taskResultDebounceTime.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdDebounceTime, valueDebounceTime, Properties.Resources.Successful), EnumMessageType.Info));
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdDebounceTime, valueDebounceTime, TranslateResultFlag.Translate(taskResultDebounceTime.ResultData.ResultFlag)), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdDebounceTime, valueDebounceTime, Properties.Resources.Timeout), EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdDebounceTime, valueDebounceTime, TranslateReaderErrorCode.Translate(taskResultDebounceTime.ReaderErrorCode)), EnumMessageType.Error));
                        }
                    }
                    if (input.ConfigIdLogicalInputInvert != null)
                    {
                        tConfigId configIdLogicalInputInvert = input.ConfigIdLogicalInputInvert.GetValueOrDefault();
                        bool valueLogicalInputInvert = input.LogicalInputInvert;
                        // Booleans are sent as 255 for true and 0 for false. The status message
                        // shows the boolean itself rather than the number sent.
                        var taskResultLogicalInputInvert = await ReaderFunctions.SetParameterByConfigIDTask(configIdLogicalInputInvert, (uint)(valueLogicalInputInvert ? 255 : 0));
                        if (taskResultLogicalInputInvert.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultLogicalInputInvert.Timeout)
                            {
                                if (taskResultLogicalInputInvert.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLogicalInputInvert, valueLogicalInputInvert, Properties.Resources.Successful), EnumMessageType.Info));
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLogicalInputInvert, valueLogicalInputInvert, TranslateResultFlag.Translate(taskResultLogicalInputInvert.ResultData.ResultFlag)), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLogicalInputInvert, valueLogicalInputInvert, Properties.Resources.Timeout), EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLogicalInputInvert, valueLogicalInputInvert, TranslateReaderErrorCode.Translate(taskResultLogicalInputInvert.ReaderErrorCode)), EnumMessageType.Error));
                        }
                    }
                }
            }

            List<GPIOOutputClass> outputs = GlobalReader.Outputs;
            if (outputs != null)
            {
                foreach (GPIOOutputClass output in outputs)
                {
                    if (output.ConfigIdLogicalOutputInvert != null)
                    {
                        tConfigId configIdLogicalOutputInvert = output.ConfigIdLogicalOutputInvert.GetValueOrDefault();
                        bool valueLogicalOutputInvert = output.LogicalOutputInvert;
                        var taskResultLogicalOutputInvert = await ReaderFunctions.SetParameterByConfigIDTask(configIdLogicalOutputInvert, (uint)(valueLogicalOutputInvert ? 255 : 0));
                        if (taskResultLogicalOutputInvert.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultLogicalOutputInvert.Timeout)
                            {
                                if (taskResultLogicalOutputInvert.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLogicalOutputInvert, valueLogicalOutputInvert, Properties.Resources.Successful), EnumMessageType.Info));
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLogicalOutputInvert, valueLogicalOutputInvert, TranslateResultFlag.Translate(taskResultLogicalOutputInvert.ResultData.ResultFlag)), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLogicalOutputInvert, valueLogicalOutputInvert, Properties.Resources.Timeout), EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLogicalOutputInvert, valueLogicalOutputInvert, TranslateReaderErrorCode.Translate(taskResultLogicalOutputInvert.ReaderErrorCode)), EnumMessageType.Error));
                        }
                    }
                    if (output.ConfigIdFirstAntennaPort != null)
                    {
                        tConfigId configIdFirstAntennaPort = output.ConfigIdFirstAntennaPort.GetValueOrDefault();
                        AntennaPortClass firstAntennaPort = output.FirstAntennaPort;
                        // When no antenna port is selected, no write is sent and ok is left
                        // unchanged, so the glow can show OK although this parameter was not
                        // written.
                        if (firstAntennaPort != null)
                        {
                            // The first port is sent as its Port number.
                            int valueFirstAntennaPort = firstAntennaPort.Port;
                            var taskResultFirstAntennaPort = await ReaderFunctions.SetParameterByConfigIDTask(configIdFirstAntennaPort, (uint)valueFirstAntennaPort);
                            if (taskResultFirstAntennaPort.ReaderErrorCode == tReaderErrorCode.NOERROR)
                            {
                                if (!taskResultFirstAntennaPort.Timeout)
                                {
                                    if (taskResultFirstAntennaPort.ResultData.ResultFlag == tResultFlag.NOERROR)
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdFirstAntennaPort, valueFirstAntennaPort, Properties.Resources.Successful), EnumMessageType.Info));
                                    }
                                    else
                                    {
                                        ok = false;
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdFirstAntennaPort, valueFirstAntennaPort, TranslateResultFlag.Translate(taskResultFirstAntennaPort.ResultData.ResultFlag)), EnumMessageType.Error));
                                    }
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdFirstAntennaPort, valueFirstAntennaPort, Properties.Resources.Timeout), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdFirstAntennaPort, valueFirstAntennaPort, TranslateReaderErrorCode.Translate(taskResultFirstAntennaPort.ReaderErrorCode)), EnumMessageType.Error));
                            }
                        }
                    }
                    if (output.ConfigIdFunction != null)
                    {
                        tConfigId configIdFunction = output.ConfigIdFunction.GetValueOrDefault();
                        OutputFunctionClass function = output.Function;
                        // The function is written only when one is selected. Its enum value is
                        // cast to byte before being sent.
                        if (function != null)
                        {
                            EnumOutputFunction valueFunction = function.Value;
                            var taskResultFunction = await ReaderFunctions.SetParameterByConfigIDTask(configIdFunction, (byte)valueFunction);
                            if (taskResultFunction.ReaderErrorCode == tReaderErrorCode.NOERROR)
                            {
                                if (!taskResultFunction.Timeout)
                                {
                                    if (taskResultFunction.ResultData.ResultFlag == tResultFlag.NOERROR)
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdFunction, valueFunction, Properties.Resources.Successful), EnumMessageType.Info));
                                    }
                                    else
                                    {
                                        ok = false;
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdFunction, valueFunction, TranslateResultFlag.Translate(taskResultFunction.ResultData.ResultFlag)), EnumMessageType.Error));
                                    }
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdFunction, valueFunction, Properties.Resources.Timeout), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdFunction, valueFunction, TranslateReaderErrorCode.Translate(taskResultFunction.ReaderErrorCode)), EnumMessageType.Error));
                            }
                        }
                    }
                    if (output.ConfigIdLastAntennaPort != null)
                    {
                        tConfigId configIdLastAntennaPort = output.ConfigIdLastAntennaPort.GetValueOrDefault();
                        AntennaPortClass lastAntennaPort = output.LastAntennaPort;
                        if (lastAntennaPort != null)
                        {
                            EnumAntennaPort valueLastAntennaPort = lastAntennaPort.Value;
                            var taskResultLastAntennaPort = await ReaderFunctions.SetParameterByConfigIDTask(configIdLastAntennaPort, (uint)valueLastAntennaPort);
                            if (taskResultLastAntennaPort.ReaderErrorCode == tReaderErrorCode.NOERROR)
                            {
                                if (!taskResultLastAntennaPort.Timeout)
                                {
                                    if (taskResultLastAntennaPort.ResultData.ResultFlag == tResultFlag.NOERROR)
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLastAntennaPort, valueLastAntennaPort, Properties.Resources.Successful), EnumMessageType.Info));
                                    }
                                    else
                                    {
                                        ok = false;
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLastAntennaPort, valueLastAntennaPort, TranslateResultFlag.Translate(taskResultLastAntennaPort.ResultData.ResultFlag)), EnumMessageType.Error));
                                    }
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLastAntennaPort, valueLastAntennaPort, Properties.Resources.Timeout), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdLastAntennaPort, valueLastAntennaPort, TranslateReaderErrorCode.Translate(taskResultLastAntennaPort.ReaderErrorCode)), EnumMessageType.Error));
                            }
                        }
                    }

                    if (output.ConfigIdTimeToSwitchOff != null)
                    {
                        tConfigId configIdTimeToSwitchOff = output.ConfigIdTimeToSwitchOff.GetValueOrDefault();
                        // A missing switch-off time is written as 0, as with the debounce time.
                        ushort valueTimeToSwitchOff = output.TimeToSwitchOff.GetValueOrDefault();
                        var taskResultTimeToSwitchOff = await ReaderFunctions.SetParameterByConfigIDTask(configIdTimeToSwitchOff, valueTimeToSwitchOff);
                        if (taskResultTimeToSwitchOff.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultTimeToSwitchOff.Timeout)
                            {
                                if (taskResultTimeToSwitchOff.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdTimeToSwitchOff, valueTimeToSwitchOff, Properties.Resources.Successful), EnumMessageType.Info));
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdTimeToSwitchOff, valueTimeToSwitchOff, TranslateResultFlag.Translate(taskResultTimeToSwitchOff.ResultData.ResultFlag)), EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdTimeToSwitchOff, valueTimeToSwitchOff, Properties.Resources.Timeout), EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetParameterByConfigID({0}, {1}): {2}", configIdTimeToSwitchOff, valueTimeToSwitchOff, TranslateReaderErrorCode.Translate(taskResultTimeToSwitchOff.ReaderErrorCode)), EnumMessageType.Error));
                        }
                    }
                }
            }

            // Saving runs once after all writes, even when some of them failed. Its own failure is
            // published but does not change ok, so the Set glow reflects only the parameter
            // writes.
            var taskResultSaveActiveParameterSet = await ReaderFunctions.SaveActiveParameterSetTask();
            if (taskResultSaveActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResultSaveActiveParameterSet.Timeout)
                {
                    if (taskResultSaveActiveParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SaveActiveParameterSet: {0}", Properties.Resources.Successful), EnumMessageType.Info));
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SaveActiveParameterSet: {0}", TranslateResultFlag.Translate(taskResultSaveActiveParameterSet.ResultData.ResultFlag)), EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SaveActiveParameterSet: {0}", Properties.Resources.Timeout), EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SaveActiveParameterSet: {0}", TranslateReaderErrorCode.Translate(taskResultSaveActiveParameterSet.ReaderErrorCode)), EnumMessageType.Error));
            }

            SetIOConfigurationGlowState = ok ? Effects.GlowBehavior.GlowState.OK : Effects.GlowBehavior.GlowState.Error;
        }

        /// <summary>
        /// Creates the actions file and fills it with the default XML held in the resources. It
        /// returns the exception from creation or writing instead of throwing, and returns null on
        /// success.
        /// </summary>
        private static Exception CreateFileActionListActionsXML()
        {
            Exception exception;
            try
            {
                exception = FileHandling.CreateFile(_actionListActions, false);
                if (exception == null)
                {
                    // The StreamWriter opens the path again after CreateFile and writes the
                    // resource text into it, replacing any content.
                    using (StreamWriter sw = new StreamWriter(_actionListActions))
                    {
                        sw.Write(Properties.Resources.fileActionListActions);
                    }
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            return exception;
        }

        /// <summary>
        /// Builds the list of selectable actions from the XML file. If the file is missing it is
        /// first recreated from the defaults. Entries lacking a description, a valid command id or
        /// valid parameters are skipped silently. On a parse error the user may regenerate the file
        /// and the method runs again. It ends by publishing the list and selecting its first entry.
        /// </summary>
        private async void ReadFileActionListActionsXML()
        {
            List<ActionListActionClass> actionsFromXML = new List<ActionListActionClass>();
            Exception exception = null;
            // A missing file is recreated from the resource defaults. If that fails, parsing is
            // skipped and the error is reported below, leaving an empty list.
            if (!File.Exists(_actionListActions))
            {
                exception = CreateFileActionListActionsXML();
            }
            if (exception == null)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(_actionListActions);
                    XmlNode rootNode = doc.DocumentElement;
                    if (rootNode != null)
                    {
                        // Only direct child elements named Action are read. Comments, text and
                        // other element names under the root are ignored.
                        foreach (XmlNode actionNode in rootNode.ChildNodes.Cast<XmlNode>().Where(xmlNode => xmlNode.NodeType == XmlNodeType.Element && xmlNode.Name == "Action"))
                        {
                            string description;

                            XmlNode node = actionNode.SelectSingleNode("Description");
                            if (node != null)
                            {
                                description = node.InnerText;

                                if (description != null && description.Length > 0)
                                {
                                    // The command id element is accepted in either spelling,
                                    // CommandId or CommandID. The first spelling takes precedence
                                    // when both exist.
                                    node = actionNode.SelectSingleNode("CommandId") ?? actionNode.SelectSingleNode("CommandID");
                                    if (node != null)
                                    {
                                        string commandId = node.InnerText;
                                        // The id must be hexadecimal, longer than two characters
                                        // and fit in a ushort. For example, "0102" parses to
                                        // 0x0102, while "12" is rejected by the length test and
                                        // "1FFFF" by the range.
                                        if (commandId != null && commandId.Length > 2 && ushort.TryParse(commandId, System.Globalization.NumberStyles.HexNumber, null, out ushort cmd))
                                        {
                                            bool ok = true;
                                            List<byte> commandData = new List<byte>();
                                            // The command id is stored low byte first. The id
                                            // 0x0102 becomes the bytes 0x02, 0x01, followed by the
                                            // parameter bytes.
                                            commandData.Add((byte)cmd);
                                            commandData.Add((byte)(cmd >> 8));

                                            // Parameters are hexadecimal bytes taken in document
                                            // order. TakeWhile stops the loop after the first
                                            // value that fails to parse, such as "1FF" or "G1".
                                            foreach (XmlElement parameter in actionNode.ChildNodes.OfType<XmlElement>().Where(c => c.Name == "Parameter").TakeWhile(_ => ok))
                                            {
                                                if (byte.TryParse(parameter.InnerText, System.Globalization.NumberStyles.HexNumber, null, out byte param))
                                                {
                                                    commandData.Add(param);
                                                }
                                                else
                                                {
                                                    ok = false;
                                                }
                                            }
                                            // One bad parameter drops the whole action, so no
                                            // half-built command reaches the list.
                                            if (ok)
                                            {
                                                actionsFromXML.Add(new ActionListActionClass(description, commandData.ToArray()));
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }

                }
                catch (XmlException)
                {
                    // A malformed file leads to a yes/no question about recreating it. Answering
                    // no leaves the exception null, so no error box follows and the list ends up
                    // empty.
                    WindowMessageBoxViewModel viewModel = new WindowMessageBoxViewModel(Properties.Resources.FileActionListActionsXMLCorrupted, Properties.Resources.CreateFileActionListActionsXML, MessageBoxImage.Question, MessageBoxButton.YesNo, false);
                    if (await _dialogManager.ShowDialogAsync(viewModel) == MessageBoxResult.Yes)
                    {
                        exception = CreateFileActionListActionsXML();
                        if (exception == null)
                        {
                            // After a successful recreate, the method runs again on the new file
                            // and returns at once. That second run sets ActionsFromXML, so the
                            // empty list of this run must not overwrite it afterwards.
                            ReadFileActionListActionsXML();
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }
            // Creation failures and non-XML exceptions are reported both on the status line and in
            // a message box.
            if (exception != null)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(exception.Message, EnumMessageType.Error));
                WindowMessageBoxViewModel viewModel = new WindowMessageBoxViewModel(exception);
                await _dialogManager.ShowDialogAsync(viewModel);
            }
            // Assigned even after an error, so the view always gets a list, possibly empty. The
            // first entry is selected, and for an empty list the selection becomes null, which
            // disables adding.
            ActionsFromXML = actionsFromXML;
            ActionFromXML = ActionsFromXML?.FirstOrDefault();
        }

        /// <summary>
        /// Reads one action list from the reader and replaces ActionsDetail with it. Because the
        /// new collection starts empty and is assigned on every path, any failure also empties the
        /// shown list rather than leaving stale entries.
        /// </summary>
        private async Task GPIOGetActionListTask(GPIOActionListClass actionList)
        {
            if (actionList != null)
            {
                var actions = new BindableCollection<ActionListActionClass>();
                var taskResult = await ReaderFunctions.GPIOGetActionlistTask((byte)actionList.Value);
                if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResult.Timeout)
                    {
                        if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            // Each raw action from the reader is wrapped in an
                            // ActionListActionClass. The Get glow turns OK only on this path.
                            actions.AddRange(taskResult.ResultData.Actions.Select(c => new ActionListActionClass(c)));
                            GetActionListGlowState = Effects.GlowBehavior.GlowState.OK;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOGetActionList({0}): {1}", (byte)actionList.Value, Properties.Resources.Successful), EnumMessageType.Info));
                        }
                        else
                        {
                            GetActionListGlowState = Effects.GlowBehavior.GlowState.Error;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOGetActionList({0}): {1}", (byte)actionList.Value, TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)), EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        GetActionListGlowState = Effects.GlowBehavior.GlowState.Error;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOGetActionList({0}): {1}", (byte)actionList.Value, Properties.Resources.Timeout), EnumMessageType.Error));
                    }
                }
                else
                {
                    GetActionListGlowState = Effects.GlowBehavior.GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOGetActionList({0}): {1}", (byte)actionList.Value, TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)), EnumMessageType.Error));
                }
                ActionsDetail = actions;
            }
        }

        /// <summary>
        /// Sends the given actions as the new content of the list, one byte array per action in
        /// collection order. An entry whose CommandData is null leaves a null element in the array
        /// passed to the reader.
        /// </summary>
        private async Task GPIOSetActionListTask(GPIOActionListClass actionList, IList<ActionListActionClass> actionListActions)
        {
            if (actionList != null)
            {
                // The outer array is sized to the collection count, so an empty ActionsDetail
                // sends an empty list.
                var actionsData = new byte[actionListActions.Count][];
                for (int i = 0; i < actionListActions.Count; i++)
                {
                    var val = actionListActions[i].CommandData;
                    if (val != null)
                    {
                        actionsData[i] = val;
                    }
                }

                // The list number is the enum value cast to byte, the same value shown in the
                // status messages.
                var taskResult = await ReaderFunctions.GPIOSetActionlistTask((byte)actionList.Value, actionsData);
                if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResult.Timeout)
                    {
                        if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            SetActionListGlowState = Effects.GlowBehavior.GlowState.OK;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOSetActionList({0}): {1}", (byte)actionList.Value, Properties.Resources.Successful), EnumMessageType.Info));
                        }
                        else
                        {
                            SetActionListGlowState = Effects.GlowBehavior.GlowState.Error;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOSetActionList({0}): {1}", (byte)actionList.Value, TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)), EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        SetActionListGlowState = Effects.GlowBehavior.GlowState.Error;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOSetActionList({0}): {1}", (byte)actionList.Value, Properties.Resources.Timeout), EnumMessageType.Error));
                    }
                }
                else
                {
                    SetActionListGlowState = Effects.GlowBehavior.GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOSetActionList({0}): {1}", (byte)actionList.Value, TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)), EnumMessageType.Error));
                }
            }
        }

        /// <summary>
        /// Sends one output command and reports it. The reader receives only card, output and
        /// duration; the `on` flag decides which of the two button glow states shows the result.
        /// </summary>
        private async Task GPIOSetOutputTask(bool on, byte ioCard, byte output, ushort duration)
        {
            var taskResult = await ReaderFunctions.GPIOSetOutputTask(ioCard, output, duration);
            if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResult.Timeout)
                {
                    if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOSetOutput({0}, {1}, {2}): {3}", ioCard, output, duration, Properties.Resources.Successful), EnumMessageType.Info));
                        if (on)
                        {
                            SetOutputOnGlowState = Effects.GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            SetOutputOffGlowState = Effects.GlowBehavior.GlowState.OK;
                        }
                    }
                    else
                    {
                        // An ACCESS_DENIED result gets an extra hint from the resources asking
                        // about the output function, which helps when the output is not under
                        // protocol control.
                        if (taskResult.ResultData.ResultFlag == tResultFlag.ACCESS_DENIED)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOSetOutput({0}, {1}, {2}): {3} ({4})", ioCard, output, duration, TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag), Properties.Resources.IsTheFunctionSetToProtocolAccess), EnumMessageType.Error));
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOSetOutput({0}, {1}, {2}): {3}", ioCard, output, duration, TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)), EnumMessageType.Error));
                        }
                        if (on)
                        {
                            SetOutputOnGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                        else
                        {
                            SetOutputOffGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOSetOutput({0}, {1}, {2}): {3}", ioCard, output, duration, Properties.Resources.Timeout), EnumMessageType.Error));
                    if (on)
                    {
                        SetOutputOnGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                    else
                    {
                        SetOutputOffGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOSetOutput({0}, {1}, {2}): {3}", ioCard, output, duration, TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)), EnumMessageType.Error));
                if (on)
                {
                    SetOutputOnGlowState = Effects.GlowBehavior.GlowState.Error;
                }
                else
                {
                    SetOutputOffGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
        }

        /// <summary>
        /// Assigns an input edge to an action list on the reader and reports the outcome. An edge
        /// value of 0 updates the falling-edge glow and any other value the rising-edge glow,
        /// matching the 0 and 255 passed by the two buttons.
        /// </summary>
        private async Task GPIOAssignInputToActionListTask(byte ioCard, byte input, byte edge, byte actionList)
        {
            var taskResult = await ReaderFunctions.GPIOAssignInputToActionlistTask(ioCard, input, edge, actionList);
            if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResult.Timeout)
                {
                    if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOAssignInputToActionList({0}, {1}, {2}, {3}): {4}", ioCard, input, edge, actionList, Properties.Resources.Successful), EnumMessageType.Info));
                        if (edge == 0)
                        {
                            AssignToFallingEdgeGlowState = Effects.GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            AssignToRisingEdgeGlowState = Effects.GlowBehavior.GlowState.OK;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOAssignInputToActionList({0}, {1}, {2}, {3}): {4}", ioCard, input, edge, actionList, TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)), EnumMessageType.Error));
                        if (edge == 0)
                        {
                            AssignToFallingEdgeGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                        else
                        {
                            AssignToRisingEdgeGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOAssignInputToActionList({0}, {1}, {2}, {3}): {4}", ioCard, input, edge, actionList, Properties.Resources.Timeout), EnumMessageType.Error));
                    if (edge == 0)
                    {
                        AssignToFallingEdgeGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                    else
                    {
                        AssignToRisingEdgeGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOAssignInputToActionList({0}, {1}, {2}, {3}): {4}", ioCard, input, edge, actionList, TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)), EnumMessageType.Error));
                if (edge == 0)
                {
                    AssignToFallingEdgeGlowState = Effects.GlowBehavior.GlowState.Error;
                }
                else
                {
                    AssignToRisingEdgeGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
        }

        /// <summary>
        /// Reads the IO data of card 0 and maps the debounced input bits onto the shared inputs. It
        /// returns true only when all three checks pass; on failure every input's SignalHigh
        /// becomes null, so the view shows the levels as unknown rather than stale.
        /// </summary>
        private async Task<bool> GPIOGetIODataTask()
        {
            bool result = false;
            var taskResult = await ReaderFunctions.GPIOGetIODataTask(0);
            if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResult.Timeout)
                {
                    if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (GlobalReader.Inputs != null)
                        {
                            for (int i = 0; i < GlobalReader.Inputs.Count; i++)
                            {
                                // Bit i of DebouncedInputs belongs to the i-th input in the list.
                                // For example, 5 (binary 101) sets inputs 0 and 2 high and input 1
                                // low. Inputs past bit 31 would not map, because 1 << i wraps for
                                // an int.
                                GlobalReader.Inputs[i].SignalHigh = (taskResult.ResultData.DebouncedInputs & (1 << i)) == (1 << i);
                            }
                        }
                        result = true;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOGetIOData(0): {0}", Properties.Resources.Successful), EnumMessageType.Info));
                    }
                    else
                    {
                        GlobalReader.Inputs?.Apply(c => c.SignalHigh = null);
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOGetIOData(0): {0}", TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)), EnumMessageType.Error));
                    }
                }
                else
                {
                    GlobalReader.Inputs?.Apply(c => c.SignalHigh = null);
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOGetIOData(0): {0}", Properties.Resources.Timeout), EnumMessageType.Error));
                }
            }
            else
            {
                GlobalReader.Inputs?.Apply(c => c.SignalHigh = null);
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("GPIOGetIOData(0): {0}", TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)), EnumMessageType.Error));
            }
            return result;
        }

        #endregion

        #region Override OnActivateAsync

        /// <summary>
        /// On each activation the XML action list is reloaded, and when a reader is connected the
        /// IO configuration and the current action list are read too. Without a connection only the
        /// file is read.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            IsBusy = true;
            // The call is async void and is not awaited, so activation continues once it reaches
            // its first await, and the list may appear after IsBusy has been cleared.
            ReadFileActionListActionsXML();
            if (GlobalReader.IsConnected)
            {
                await GetIOConfigurationTask();
                await GPIOGetActionListTask(_actionList);
            }
            IsBusy = false;
        }

        #endregion

        #region Override OnDeactivateAsync

        /// <summary>
        /// Leaving the tab requests the cyclic poll to stop without waiting, so deactivation is not
        /// delayed by a read in progress.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await Cancel(false);
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        #endregion

        #region Cancel

        /// <summary>
        /// Requests the cyclic loop to stop. With waitForEnd it polls every 100 ms until the loop
        /// has cleared its busy flag. When the loop is not running, nothing happens.
        /// </summary>
        private async Task Cancel(bool waitForEnd)
        {
            if (_gpioGetIODataCyclicIsBusy)
            {
                GPIOGetIODataCyclicCancel = true;
                // Waiting is needed when the next step relies on the loop having ended, as on
                // disconnect, where input levels are cleared afterwards and must not be
                // overwritten by a late read.
                while (waitForEnd && _gpioGetIODataCyclicIsBusy)
                {
                    await Task.Delay(100);
                }
            }
        }

        #endregion

        #region OnHandleAsync

        /// <summary>
        /// Reacts to application-wide messages. An unlock re-checks visibility, a factory-defaults
        /// reset re-reads the configuration while the tab is active, and a disconnect stops polling
        /// and clears the input levels.
        /// </summary>
        public async Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                case ReaderStartV3.Caliburn.EnumMessageType.UnlockPasswordEntered:
                    UpdateShowTab();
                    break;
                case ReaderStartV3.Caliburn.EnumMessageType.LoadFactoryDefaults:
                    // Only an active tab refreshes; an inactive one gets fresh data from
                    // OnActivateAsync when it is next shown.
                    if (IsActive)
                    {
                        IsBusy = true;
                        await GetIOConfigurationTask();
                        await GPIOGetActionListTask(_actionList);
                        IsBusy = false;
                    }
                    break;
                case ReaderStartV3.Caliburn.EnumMessageType.ReaderDisconnected:
                    // Waits for the cyclic loop to finish first, so its last read cannot set
                    // levels again after they are cleared to unknown.
                    await Cancel(true);
                    GlobalReader.Inputs?.Apply(c => c.SignalHigh = null);
                    break;
            }
        }

        #endregion
    }
}
