/*
 * Drives a tab that writes a chosen application preset into the connected reader. The user picks
 * an application view, a reading-speed preference, a parameter set, antenna ports and an expected
 * tag count. These select an ApplicationClass entry and derive an initial Q value, and the
 * property setters keep the CanApplyApplication guard up to date. ApplyApplication then runs a
 * fixed chain of ReaderFunctions calls, from profile and parameter-set selection through power and
 * config-id writes to saving, stopping at the first failure and reporting it through the event
 * aggregator. Antenna checkboxes and their visibility follow GlobalReader.NumberOfAntennaPorts on
 * activation and on aggregator messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using Effects;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Properties;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// The MEF export under the base type TabViewModelClass lets this tab be gathered with the
    /// other tabs that export the same type. The class also handles CaliburnMessageClass messages
    /// from the aggregator.
    /// </summary>
    [Export(typeof(TabViewModelClass))]
    sealed class TabApplicationViewModel : TabViewModelClass,
        IHandle<CaliburnMessageClass>
    {
        #region ImportConstructor
        /// <summary>
        /// The aggregator is used both to receive CaliburnMessageClass messages and to publish a
        /// StatusDataClass entry for each reported step failure and for the final success.
        /// </summary>
        readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Settings source read by UpdateShowTab; only its UnlockPasswordEntered flag is used here.
        /// </summary>
        readonly ApplicationSettings _applicationSettings;

        /// <summary>
        /// MEF builds the instance through this constructor, supplying the aggregator, the settings
        /// and the reader description.
        /// </summary>
        [ImportingConstructor]
        public TabApplicationViewModel(
            IEventAggregator eventAggregator,
            ApplicationSettings applicationSettings,
            IGlobalReader globalReader)
        {
            _eventAggregator = eventAggregator;
            // The UI-thread variant makes HandleAsync run on the UI thread, so its property writes
            // and change notifications reach bindings from the thread that owns them.
            _eventAggregator.SubscribeOnUIThread(this);
            // Must be assigned before UpdateShowTab below, which reads it.
            _applicationSettings = applicationSettings;
            GlobalReader = globalReader;

            // Starting with ParameterSet0 means one of the three CanApplyApplication conditions
            // already holds; an application and at least one antenna port are still needed.
            ParameterSet = ParameterSetClass.ParameterSet0;
            // Sets the initial tab visibility; later changes arrive only through the
            // UnlockPasswordEntered message in HandleAsync.
            UpdateShowTab();
        }

        /// <summary>
        /// Mirrors the unlock flag into ShowTab, so the tab stays hidden until the unlock password
        /// has been entered.
        /// </summary>
        void UpdateShowTab()
        {
            ShowTab = _applicationSettings.UnlockPasswordEntered;
        }
        #endregion

        /// <summary>
        /// Reader description whose NumberOfAntennaPorts bounds both port loops in
        /// ApplyApplicationTask and drives the checkbox state in RefreshAntennas.
        /// </summary>
        public IGlobalReader GlobalReader { get; }

        public override string Abbreviation { get; set; } = Resources.AbbreviationApplication;

        /// <summary>
        /// The getter returns the localized resource text, and the empty setter discards any
        /// assignment, so the tab title cannot be replaced from outside.
        /// </summary>
        public override string DisplayName
        {
            get => Resources.Application;
            set { }
        }

        bool _isBusy;
        /// <summary>
        /// ApplyApplication sets this around the whole apply sequence; the setter notifies only on
        /// an actual change.
        /// </summary>
        public override bool IsBusy
        {
            get => _isBusy;
            set
            {
                if ( _isBusy != value )
                {
                    _isBusy = value;
                    NotifyOfPropertyChange(nameof(IsBusy));
                }
            }
        }

        bool _showTab;
        /// <summary>
        /// Set only from UpdateShowTab, so it reflects whether the unlock password was entered.
        /// </summary>
        public override bool ShowTab
        {
            get => _showTab;
            set
            {
                if ( _showTab != value )
                {
                    _showTab = value;
                    NotifyOfPropertyChange(nameof(ShowTab));
                }
            }
        }

        ParameterSetClass? _parameterSet;
        /// <summary>
        /// Target parameter set for the apply sequence: it is activated, reset to factory defaults,
        /// saved and made the default. Changing it re-evaluates CanApplyApplication, and null
        /// disables applying.
        /// </summary>
        public ParameterSetClass? ParameterSet
        {
            get => _parameterSet;
            set
            {
                if ( _parameterSet != value )
                {
                    _parameterSet = value;
                    NotifyOfPropertyChange(nameof(ParameterSet));
                    NotifyOfPropertyChange(() => CanApplyApplication);
                }
            }
        }

        bool _antennaPort1Checked;
        /// <summary>
        /// Each port checkbox also notifies CanApplyApplication, because applying needs at least
        /// one checked port. The checked state decides whether the port gets non-zero power and an
        /// exposure time; the other three ports follow the same pattern.
        /// </summary>
        public bool AntennaPort1Checked
        {
            get => _antennaPort1Checked;
            set
            {
                if ( _antennaPort1Checked != value )
                {
                    _antennaPort1Checked = value;
                    NotifyOfPropertyChange(nameof(AntennaPort1Checked));
                    NotifyOfPropertyChange(() => CanApplyApplication);
                }
            }
        }

        /// <summary>
        /// Visibility of the port 1 checkbox. RefreshAntennas sets it from the port count and
        /// ReaderDisconnected collapses it; the other three visibility properties follow the same
        /// rule for their ports.
        /// </summary>
        Visibility _antennaPort1Visibility;
        public Visibility AntennaPort1Visibility
        {
            get => _antennaPort1Visibility;
            set
            {
                if ( _antennaPort1Visibility != value )
                {
                    _antennaPort1Visibility = value;
                    NotifyOfPropertyChange(nameof(AntennaPort1Visibility));
                }
            }
        }

        bool _antennaPort2Checked;
        public bool AntennaPort2Checked
        {
            get => _antennaPort2Checked;
            set
            {
                if ( _antennaPort2Checked != value )
                {
                    _antennaPort2Checked = value;
                    NotifyOfPropertyChange(nameof(AntennaPort2Checked));
                    NotifyOfPropertyChange(() => CanApplyApplication);
                }
            }
        }

        Visibility _antennaPort2Visibility;
        public Visibility AntennaPort2Visibility
        {
            get => _antennaPort2Visibility;
            set
            {
                if ( _antennaPort2Visibility != value )
                {
                    _antennaPort2Visibility = value;
                    NotifyOfPropertyChange(nameof(AntennaPort2Visibility));
                }
            }
        }

        bool _antennaPort3Checked;
        public bool AntennaPort3Checked
        {
            get => _antennaPort3Checked;
            set
            {
                if ( _antennaPort3Checked != value )
                {
                    _antennaPort3Checked = value;
                    NotifyOfPropertyChange(nameof(AntennaPort3Checked));
                    NotifyOfPropertyChange(() => CanApplyApplication);
                }
            }
        }

        Visibility _antennaPort3Visibility;
        public Visibility AntennaPort3Visibility
        {
            get => _antennaPort3Visibility;
            set
            {
                if ( _antennaPort3Visibility != value )
                {
                    _antennaPort3Visibility = value;
                    NotifyOfPropertyChange(nameof(AntennaPort3Visibility));
                }
            }
        }

        bool _antennaPort4Checked;
        public bool AntennaPort4Checked
        {
            get => _antennaPort4Checked;
            set
            {
                if ( _antennaPort4Checked != value )
                {
                    _antennaPort4Checked = value;
                    NotifyOfPropertyChange(nameof(AntennaPort4Checked));
                    NotifyOfPropertyChange(() => CanApplyApplication);
                }
            }
        }

        Visibility _antennaPort4Visibility;
        public Visibility AntennaPort4Visibility
        {
            get => _antennaPort4Visibility;
            set
            {
                if ( _antennaPort4Visibility != value )
                {
                    _antennaPort4Visibility = value;
                    NotifyOfPropertyChange(nameof(AntennaPort4Visibility));
                }
            }
        }

        /// <summary>
        /// Defaults to true, so the first lookup made by ApplicationView picks the reading-speed
        /// variant of the chosen application type.
        /// </summary>
        bool _optimizedForReadingSpeed = true;
        public bool OptimizedForReadingSpeed
        {
            get => _optimizedForReadingSpeed;
            set
            {
                if ( _optimizedForReadingSpeed != value )
                {
                    // The field is assigned before the lookup because the lambda reads
                    // _optimizedForReadingSpeed. Toggling it swaps Application to the other
                    // variant of the same ApplicationType, or to null if no entry matches both
                    // conditions.
                    _optimizedForReadingSpeed = value;
                    if ( ApplicationView != null )
                        Application = ApplicationClass.Applications.FirstOrDefault(
                            (ApplicationClass c) => c.ApplicationType == ApplicationView.ApplicationType &&
                                                    c.OptimizedForReadingSpeed == _optimizedForReadingSpeed);
                    NotifyOfPropertyChange(nameof(OptimizedForReadingSpeed));
                }
            }
        }

        ApplicationViewClass? _applicationView;
        /// <summary>
        /// Selecting a view resolves Application from ApplicationClass.Applications by the view's
        /// ApplicationType plus the current reading-speed flag. The setter has no equality check,
        /// so re-selecting the same view repeats the lookup and the notifications. Setting null
        /// leaves Application as it was.
        /// </summary>
        public ApplicationViewClass? ApplicationView
        {
            get => _applicationView;
            set
            {
                _applicationView = value;
                if ( _applicationView != null )
                    Application = ApplicationClass.Applications.FirstOrDefault(
                        (ApplicationClass c) => c.ApplicationType == _applicationView.ApplicationType &&
                                                c.OptimizedForReadingSpeed == _optimizedForReadingSpeed);
                NotifyOfPropertyChange(nameof(ApplicationView));
            }
        }

        ApplicationClass? _application;
        /// <summary>
        /// The preset whose values ApplyApplicationTask writes. It is null when no entry matched,
        /// which keeps CanApplyApplication false.
        /// </summary>
        public ApplicationClass? Application
        {
            get => _application;
            set
            {
                _application = value;
                NotifyOfPropertyChange(nameof(Application));
                NotifyOfPropertyChange(() => CanApplyApplication);
            }
        }

        /// <summary>
        /// Caliburn.Micro's Can-prefix convention pairs this property with ApplyApplication to
        /// enable or disable the bound action. It is true only when an application is resolved, at
        /// least one of the four ports is checked and a parameter set is chosen; each setter of
        /// those inputs raises a change for it.
        /// </summary>
        public bool CanApplyApplication
        {
            get
            {
                if ( _application == null )
                    return false;
                if ( !(
                       _antennaPort1Checked
                       || _antennaPort2Checked
                       || _antennaPort3Checked
                       || _antennaPort4Checked) )
                    return false;
                if ( _parameterSet == null )
                    return false;
                return true;
            }
        }

        /// <summary>
        /// The backing store is non-nullable with a default of 1, so a null input from the binding
        /// is stored as 1.
        /// </summary>
        ushort _tagCount = 1;
        /// <summary>
        /// Exposed as ushort? so an empty input can be bound; each change recomputes
        /// TagCommInitialQ.
        /// </summary>
        public ushort? TagCount
        {
            get => _tagCount;
            set
            {
                var tagCount = value ?? 1;
                if ( _tagCount != tagCount )
                {
                    _tagCount = tagCount;
                    // The initial Q is the base-2 logarithm of the tag count, rounded up. For
                    // example, 5 tags gives log2(5) ≈ 2.32, so Q = 3; 8 tags gives exactly 3; 1
                    // tag gives 0. A count of 0 fails the greater-than-zero test and yields 0
                    // instead of going through Math.Log, which would return negative infinity.
                    TagCommInitialQ = TagCount?.CompareTo(0) > 0 ? (int)Math.Ceiling(Math.Log(_tagCount, 2)) : 0;
                    NotifyOfPropertyChange(nameof(TagCount));
                }
            }
        }

        int _tagCommInitialQ;
        /// <summary>
        /// Derived from TagCount but also publicly settable; the apply sequence writes whatever
        /// value is current here as the start Q.
        /// </summary>
        public int TagCommInitialQ
        {
            get => _tagCommInitialQ;
            set
            {
                if ( _tagCommInitialQ != value )
                {
                    _tagCommInitialQ = value;
                    NotifyOfPropertyChange(nameof(TagCommInitialQ));
                }
            }
        }

        /// <summary>
        /// Entry point for the bound action. It marks the view model busy while the awaited
        /// sequence runs and clears the flag when the sequence returns.
        /// </summary>
        public async void ApplyApplication()
        {
            IsBusy = true;
            await ApplyApplicationTask();
            IsBusy = false;
        }

        GlowBehavior.GlowState _applyGlowState;
        /// <summary>
        /// Outcome indicator set at the end of ApplyApplicationTask: OK on success, Error on any
        /// failure. The setter notifies even when the state is unchanged, so consecutive runs with
        /// the same outcome still raise a change.
        /// </summary>
        public GlowBehavior.GlowState ApplyGlowState
        {
            get => _applyGlowState;
            set
            {
                _applyGlowState = value;
                NotifyOfPropertyChange(nameof(ApplyGlowState));
            }
        }

        /// <summary>
        /// Runs the reader calls in a fixed order guarded by one error flag. Each step runs only
        /// while error is false; a failure publishes one Error status naming the call and its
        /// arguments, then sets the flag so the remaining steps are skipped. Each result is checked
        /// in three layers: ReaderErrorCode, then Timeout, then ResultData.ResultFlag. The code
        /// dereferences _application and _parameterSet, which CanApplyApplication requires to be
        /// non-null.
        /// </summary>
        async Task ApplyApplicationTask()
        {
            #region SetProfile

            // Profile numbers the reader reports; the list stays empty if the query fails.
            var profiles = new List<byte>();
            // Fallback profile, used when none of the application's preferred profiles appears in
            // the reader's list.
            byte profile = 4;
            // Shared flag that short-circuits every later step once it is set.
            bool error = false;

            // Unlike the later steps, no ResultFlag is checked here; on success the profile
            // numbers are copied out of the result's ProfileList.
            var resultGetProfileList = await ReaderFunctions.GetProfileListTask();
            // A reader error leaves profiles empty and sets error. A timeout is reported
            // separately with the localized timeout text.
            if ( resultGetProfileList.ReaderErrorCode == tReaderErrorCode.NOERROR )
            {
                if ( !resultGetProfileList.Timeout )
                    profiles.AddRange(resultGetProfileList.ResultData.ProfileList.Select(
                        (RRU4DotNet.tProfileListEntry profileListEntry) => profileListEntry.ubProfile));
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"GetProfileList: {Resources.Timeout}",
                        EnumMessageType.Error));
                    error = true;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $"GetProfileList: {TranslateReaderErrorCode.Translate(resultGetProfileList.ReaderErrorCode)}",
                    EnumMessageType.Error));
                error = true;
            }

            // Each following block repeats this pattern: it runs only while error is false and
            // checks ReaderErrorCode, then Timeout, then ResultFlag, publishing the first failure
            // it meets.
            if ( !error )
            {
                // Activation of the chosen set comes before the factory reset, every parameter
                // write and the save step, none of which the code repeats for another set.
                var resultSetActiveParameterSet =
                    await ReaderFunctions.SetActiveParameterSetTask(_parameterSet!.Value);
                if ( resultSetActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !resultSetActiveParameterSet.Timeout )
                    {
                        // A call that reached the reader can still be refused; the ResultFlag is
                        // translated for the message.
                        if ( resultSetActiveParameterSet.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(
                                new StatusDataClass(
                                    $"SetActiveParameterSet({_parameterSet.Value}): {TranslateResultFlag.Translate(resultSetActiveParameterSet.ResultData.ResultFlag)}",
                                    EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetActiveParameterSet({_parameterSet.Value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetActiveParameterSet({_parameterSet.Value}): {TranslateReaderErrorCode.Translate(resultSetActiveParameterSet.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }

            if ( !error )
            {
                // Resets the chosen set to factory values before any individual write, so each
                // later write lands on the reset values instead of being overwritten by them. The
                // first argument is passed as false.
                var resultLoadFactoryDefaults =
                    await ReaderFunctions.LoadFactoryDefaultsTask(false, _parameterSet!.Value);
                if ( resultLoadFactoryDefaults.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !resultLoadFactoryDefaults.Timeout )
                    {
                        if ( resultLoadFactoryDefaults.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(
                                new StatusDataClass(
                                    $"LoadFactoryDefaults({_parameterSet.Value}): {TranslateResultFlag.Translate(resultLoadFactoryDefaults.ResultData.ResultFlag)}",
                                    EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"LoadFactoryDefaults({_parameterSet.Value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"LoadFactoryDefaults({_parameterSet.Value}): {TranslateReaderErrorCode.Translate(resultLoadFactoryDefaults.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }

            // Picks the first entry of the application's ProfileList, in the list's own order,
            // that the reader also reported; with no match or no list, profile stays 4. For
            // example, a list of 2, 5, 1 on a reader reporting 1 and 5 yields 5. This selection
            // runs even after an earlier failure, but its result is used only when no error
            // occurred.
            if ( _application.ProfileList != null )
                foreach ( var possibleProfile in _application.ProfileList.Where(profiles.Contains) )
                {
                    profile = possibleProfile;
                    break;
                }

            if ( !error )
            {
                // The profile is written after the factory reset, like every other setting in this
                // sequence.
                var resultSetProfile = await ReaderFunctions.SetProfileTask(profile);
                if ( resultSetProfile.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !resultSetProfile.Timeout )
                    {
                        if ( resultSetProfile.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetProfile({profile}): {TranslateResultFlag.Translate(resultSetProfile.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetProfile({profile}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetProfile({profile}): {TranslateReaderErrorCode.Translate(resultSetProfile.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }
            #endregion

            #region SetPortPower
            // Port numbers are 1-based here; the loop runs up to NumberOfAntennaPorts and stops
            // early on the first failure.
            byte antennaPort = 1;
            while ( antennaPort <= GlobalReader.NumberOfAntennaPorts && !error )
            {
                // A checked port gets the application's PortPower multiplied by 4, and an
                // unchecked port gets 0, so every port up to the count is written explicitly. For
                // example, PortPower 20 sends 80 to a checked port and 0 to an unchecked one.
                byte? portPower = antennaPort switch
                                  {
                                      1 => (byte)(_antennaPort1Checked ? _application.PortPower * 4 : 0),
                                      2 => (byte)(_antennaPort2Checked ? _application.PortPower * 4 : 0),
                                      3 => (byte)(_antennaPort3Checked ? _application.PortPower * 4 : 0),
                                      4 => (byte)(_antennaPort4Checked ? _application.PortPower * 4 : 0),
                                      _ => null
                                  };
                // Null occurs only for port numbers above 4, which are skipped without a reader
                // call.
                if ( portPower != null )
                {
                    var result = await ReaderFunctions.SetPortPowerTask(antennaPort, (byte)portPower);
                    if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                    {
                        if ( !result.Timeout )
                        {
                            if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                    $"SetPortPower({antennaPort}, {portPower}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                    EnumMessageType.Error));
                                error = true;
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetPortPower({antennaPort}, {portPower}): {Resources.Timeout}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetPortPower({antennaPort}, {portPower}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }

                // Advances even for skipped ports so the loop still reaches its bound.
                antennaPort++;
            }
            #endregion

            #region SetParameterByConfigID
            // Shared by the config-id writes below so each error message can print the id and the
            // value that were sent.
            tConfigId configID;
            uint value;
            if ( !error )
            {
                // The start Q comes from TagCommInitialQ, which follows TagCount unless it was set
                // directly.
                configID = tConfigId.CID_LINKTIMING_ALGORITHM_START_Q;
                value = (uint)TagCommInitialQ;
                var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, value);
                if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !result.Timeout )
                    {
                        if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetParameterByConfigID({configID}, {value}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetParameterByConfigID({configID}, {value}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }

            if ( !error )
            {
                // This id is given as a numeric value cast to tConfigId instead of a named member;
                // the value sent is the application's TagCommSession.
                configID = (tConfigId)272637954;
                value = _application.TagCommSession;

                var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, value);
                if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !result.Timeout )
                    {
                        if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetParameterByConfigID({configID}, {value}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetParameterByConfigID({configID}, {value}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }

            // Query target, intelligent write and verify write are sent only when the application
            // defines them. A null leaves whatever value the set holds after LoadFactoryDefaults.
            if ( _application.TagCommQueryTarget != null
                 && !error )
            {
                configID = tConfigId.CID_TAGCOMM_QUERY_TARGET;
                // Narrowed to byte, then widened into the uint value.
                value = (byte)_application.TagCommQueryTarget;

                var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, value);
                if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !result.Timeout )
                    {
                        if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetParameterByConfigID({configID}, {value}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetParameterByConfigID({configID}, {value}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }

            if ( _application.TagCommIntelligentWrite != null
                 && !error )
            {
                configID = tConfigId.CID_TAGCOMM_INTELLIGENT_WRITE;
                // Booleans are sent as 1 or 0; the null check in the condition above ensures Value
                // exists.
                value = (uint)(_application.TagCommIntelligentWrite!.Value ? 1 : 0);
                var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, value);
                if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !result.Timeout )
                    {
                        if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetParameterByConfigID({configID}, {value}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetParameterByConfigID({configID}, {value}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }

            if ( _application.TagCommVerifyWrite != null
                 && !error )
            {
                configID = tConfigId.CID_TAGCOMM_WRITE_VERIFY;
                value = (uint)(_application.TagCommVerifyWrite!.Value ? 1 : 0);
                var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, value);
                if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !result.Timeout )
                    {
                        if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetParameterByConfigID({configID}, {value}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetParameterByConfigID({configID}, {value}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }

            if ( !error )
            {
                // The observed threshold and timeout counts are always taken from the application
                // and written whenever no earlier error occurred.
                configID = tConfigId.CID_OBSERVED_THRESHOLD_COUNT;
                value = _application.ObservedListObservedThresholdCount;
                var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, value);
                if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !result.Timeout )
                    {
                        if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetParameterByConfigID({configID}, {value}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetParameterByConfigID({configID}, {value}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }

            if ( !error )
            {
                configID = tConfigId.CID_OBSERVED_TIMEOUT_COUNT;
                value = _application.ObservedListObservedTimeoutCount;
                var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, value);
                if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !result.Timeout )
                    {
                        if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetParameterByConfigID({configID}, {value}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetParameterByConfigID({configID}, {value}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }

            if ( !error )
            {
                // Boolean flag sent as 1 or 0, the same as the next block.
                configID = tConfigId.CID_TAGCOMM_TRANSMIT_GETEPCS_PRESELECT;
                value = (uint)(_application.TagCommTransmitGetEPCsPreSelect ? 1 : 0);

                var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, value);
                if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !result.Timeout )
                    {
                        if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetParameterByConfigID({configID}, {value}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetParameterByConfigID({configID}, {value}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }

            if ( !error )
            {
                configID = tConfigId.CID_TAGCOMM_TRANSMIT_SELECT_IF_NO_FILTER_IS_ON;
                value = (uint)(_application.TagCommTransmitSelectIfNoFilterIsOn ? 1 : 0);

                var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, value);
                if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !result.Timeout )
                    {
                        if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetParameterByConfigID({configID}, {value}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetParameterByConfigID({configID}, {value}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }
            #endregion

            #region SetParameterByConfigID RF_INTERFACE_FLASH_WRITE_ADDITIONAL_POWER

            if ( !error )
            {
                configID = tConfigId.CID_RF_INTERFACE_FLASH_WRITE_ADDITIONAL_POWER;
                // The additional flash-write power is taken directly from the application, without
                // scaling.
                value = _application.RFInterfaceFlashWriteAdditionalPower;

                var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, value);
                if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !result.Timeout )
                    {
                        if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetParameterByConfigID({configID}, {value}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetParameterByConfigID({configID}, {value}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }
            #endregion

            #region SetParameterByConfigID RRU_CONFIGID_RF_INTERFACE_MULTIPLEXING_EXPOSURE_TIME
            
            if ( !error )
            {
                // Index i serves port i + 1, so entry 0 belongs to port 1.
                tConfigId[] configIds =
                {
                    tConfigId.CID_RF_INTERFACE_MULTIPLEXING_EXPOSURE_TIME0,
                    tConfigId.CID_RF_INTERFACE_MULTIPLEXING_EXPOSURE_TIME1,
                    tConfigId.CID_RF_INTERFACE_MULTIPLEXING_EXPOSURE_TIME2,
                    tConfigId.CID_RF_INTERFACE_MULTIPLEXING_EXPOSURE_TIME3
                };

                for ( int i = 0;
                      i < GlobalReader.NumberOfAntennaPorts && !error;
                      i++ )
                {
                    // Unlike the power loop, only checked ports get a write; unchecked ports keep
                    // the exposure time left by LoadFactoryDefaults. Ports above 4 fall to the
                    // default arm and are skipped.
                    bool? enabled = (i + 1) switch
                                    {
                                        1 => _antennaPort1Checked,
                                        2 => _antennaPort2Checked,
                                        3 => _antennaPort3Checked,
                                        4 => _antennaPort4Checked,
                                        _ => default
                                    };
                    if ( enabled == true )
                    {
                        configID = configIds[i];
                        // Each checked port receives the same exposure time from the application,
                        // passed as a ushort rather than through the shared uint value.
                        ushort exposureTime = _application.RFInterfaceMultiplexingExposureTime;

                        var result = await ReaderFunctions.SetParameterByConfigIDTask(configID, exposureTime);
                        if ( result.ReaderErrorCode == tReaderErrorCode.NOERROR )
                        {
                            if ( !result.Timeout )
                            {
                                if ( result.ResultData.ResultFlag != tResultFlag.NOERROR )
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                        $"SetParameterByConfigID({configID}, {exposureTime}): {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}",
                                        EnumMessageType.Error));
                                    error = true;
                                }
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                    $"SetParameterByConfigID({configID}, {exposureTime}): {Resources.Timeout}",
                                    EnumMessageType.Error));
                                error = true;
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetParameterByConfigID({configID}, {exposureTime}): {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                }
            }
            #endregion

            #region SaveActiveParameterSet
            // Saving follows all writes, so the stored set includes them.
            if ( !error )
            {
                var resultSaveActiveParameterSet =
                    await ReaderFunctions.SaveActiveParameterSetTask();
                if ( resultSaveActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !resultSaveActiveParameterSet.Timeout )
                    {
                        if ( resultSaveActiveParameterSet.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SaveActiveParameterSet: {TranslateResultFlag.Translate(resultSaveActiveParameterSet.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SaveActiveParameterSet: {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SaveActiveParameterSet: {TranslateReaderErrorCode.Translate(resultSaveActiveParameterSet.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }
            #endregion

            #region SetDefaultParameterSet
            // Last reader step: makes the chosen set the reader's default parameter set.
            if ( !error )
            {
                var resultSetDefaultParameterSet =
                    await ReaderFunctions.SetDefaultParameterSetTask(_parameterSet!.Value);
                if ( resultSetDefaultParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR )
                {
                    if ( !resultSetDefaultParameterSet.Timeout )
                    {
                        if ( resultSetDefaultParameterSet.ResultData.ResultFlag != tResultFlag.NOERROR )
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $"SetDefaultParameterSet({_parameterSet.Value}): {TranslateResultFlag.Translate(resultSetDefaultParameterSet.ResultData.ResultFlag)}",
                                EnumMessageType.Error));
                            error = true;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $"SetDefaultParameterSet({_parameterSet.Value}): {Resources.Timeout}",
                            EnumMessageType.Error));
                        error = true;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $"SetDefaultParameterSet({_parameterSet.Value}): {TranslateReaderErrorCode.Translate(resultSetDefaultParameterSet.ReaderErrorCode)}",
                        EnumMessageType.Error));
                    error = true;
                }
            }
            #endregion

            // Success is announced only when every step passed. On failure, the failing step has
            // already published its error status, so only the glow state is set here.
            if ( !error )
            {
                ApplyGlowState = GlowBehavior.GlowState.OK;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    Resources.SettingsForSelectedApplicationHasBeenSuccessfullyApplied,
                    EnumMessageType.Info));
            }
            else
                ApplyGlowState = GlowBehavior.GlowState.Error;
        }

        /// <summary>
        /// Refreshes the ports on each activation, so a port count that changed while the tab was
        /// inactive is picked up here.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            RefreshAntennas();
        }

        /// <summary>
        /// Keeps a port's check only if that port exists, shows existing ports and collapses the
        /// rest. For example, with 2 ports and ports 1 and 3 checked, port 3 is cleared and
        /// collapsed while port 1 stays checked. Clearing a check goes through the setters, which
        /// also re-evaluate CanApplyApplication.
        /// </summary>
        void RefreshAntennas()
        {
            // Reads the backing fields so the current checked state carries over for ports that
            // exist.
            AntennaPort1Checked = GlobalReader.NumberOfAntennaPorts >= 1 && _antennaPort1Checked;
            AntennaPort2Checked = GlobalReader.NumberOfAntennaPorts >= 2 && _antennaPort2Checked;
            AntennaPort3Checked = GlobalReader.NumberOfAntennaPorts >= 3 && _antennaPort3Checked;
            AntennaPort4Checked = GlobalReader.NumberOfAntennaPorts >= 4 && _antennaPort4Checked;

            // Visibility is derived from the port count alone, independent of the checked state.
            AntennaPort1Visibility = GlobalReader.NumberOfAntennaPorts >= 1 ? Visibility.Visible : Visibility.Collapsed;
            AntennaPort2Visibility = GlobalReader.NumberOfAntennaPorts >= 2 ? Visibility.Visible : Visibility.Collapsed;
            AntennaPort3Visibility = GlobalReader.NumberOfAntennaPorts >= 3 ? Visibility.Visible : Visibility.Collapsed;
            AntennaPort4Visibility = GlobalReader.NumberOfAntennaPorts >= 4 ? Visibility.Visible : Visibility.Collapsed;

            // A single-port reader gets port 1 checked automatically, so applying is possible
            // without touching the checkbox.
            if ( GlobalReader.NumberOfAntennaPorts == 1 )
            {
                AntennaPort1Checked = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread because of the subscription in the constructor; it does no
        /// asynchronous work.
        /// </summary>
        public Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch ( caliburnMessage.MessageType )
            {
                case Caliburn.EnumMessageType.LicenseKeyChanged:
                    // An inactive tab skips the refresh, because OnActivateAsync performs it when
                    // the tab is next activated.
                    if ( IsActive )
                        RefreshAntennas();
                    break;
                case Caliburn.EnumMessageType.ReaderDisconnected:
                    // Unchecking all ports makes CanApplyApplication false until ports are checked
                    // again.
                    AntennaPort1Checked = false;
                    AntennaPort2Checked = false;
                    AntennaPort3Checked = false;
                    AntennaPort4Checked = false;
                    AntennaPort1Visibility = Visibility.Collapsed;
                    AntennaPort2Visibility = Visibility.Collapsed;
                    AntennaPort3Visibility = Visibility.Collapsed;
                    AntennaPort4Visibility = Visibility.Collapsed;
                    break;
                case Caliburn.EnumMessageType.UnlockPasswordEntered:
                    // Re-reads the unlock flag so the tab appears once the password has been
                    // entered.
                    UpdateShowTab();
                    break;
            }

            // Nothing is awaited, so a completed task is returned.
            return Task.CompletedTask;
        }
    }
}
