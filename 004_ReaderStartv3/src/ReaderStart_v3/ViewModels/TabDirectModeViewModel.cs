/*
 * Drives a reader's direct mode from a single tab: selecting frequency and antenna, switching the
 * carrier, taking single measurements, and running continuous tag reads into a live table. Each UI
 * action is an async void method. It sets a busy flag, awaits a private task that calls a static
 * ReaderFunctions method, and clears the flag again. Every reader result is checked in the same
 * order: reader error code, then timeout, then usually the result flag. Each outcome is published
 * as a StatusDataClass on the event aggregator and shown through the matching glow state.
 * Activation switches the reader into direct mode and loads its ports, standard and profile.
 * Deactivation stops reading, turns the carrier off and restores normal mode.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using ReaderStartV3.Classes;
using RRU4DotNet;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Globals;
using ReaderStartV3;
using ReaderStartV3.Properties;
using ReaderFunctionsClass;
using RRU4DotNetEventHandlerClass;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Exported to MEF under the base tab type so the shell can collect it with the other tabs.
    /// IHandle lets the aggregator deliver CaliburnMessageClass messages to HandleAsync.
    /// </summary>
    [Export(typeof(TabViewModelClass))]
    class TabDirectModeViewModel: TabViewModelClass, IHandle<CaliburnMessageClass>
    {

        #region Dependency Injection

        /// <summary>
        /// Used in two ways: the constructor subscribes this instance to it, and every reader task
        /// publishes its status text through it.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Read only in UpdateShowTab, where its UnlockPasswordEntered flag is one of the two
        /// conditions for showing the tab.
        /// </summary>
        private readonly ApplicationSettings _applicationSettings;
        /// <summary>
        /// Shared reader state. IsConnected decides whether activation and deactivation send any
        /// commands, and CommunicationStandards is searched when the active standard is resolved.
        /// </summary>
        public IGlobalReader GlobalReader { get; }

        #endregion


        #region Fields

        
        /// <summary>
        /// Set to true by the DirectModePasswordEntered message and never cleared here, so once the
        /// tab is shown it stays visible for the rest of the session.
        /// </summary>
        private bool _directModePasswordEntered = false;
        private bool _isBusy = false;
        private bool _showTab = false;
        /// <summary>
        /// Raw slider position, not a frequency. It always holds a whole number, because
        /// FrequencySlider rounds it. FrequencyTextBlock and SetFrequencyTask split its range at
        /// 3000 into two bands.
        /// </summary>
        private double _frequencySlider = 0.0;
        /// <summary>
        /// Selected entry from FrequenciesView. It can be null when no known frequency lies within
        /// 1.0 of the slider position.
        /// </summary>
        private FrequencyClass _frequency = null;
        private List<AntennaPortClass> _antennaPorts = null;
        private AntennaPortClass _antennaPort = null;
        private string _measurementValue = null;
        /// <summary>
        /// Backing source for FrequenciesView. It is built once in the constructor and lists the
        /// frequencies of every known standard, grouped.
        /// </summary>
        private readonly CollectionViewSource _frequenciesCollectionViewSource;
        private CommunicationStandardClass _communicationStandard = null;
        private string _communicationProfile = null;
        /// <summary>
        /// Starts as the resource text shown while no measured power exists. Carrier-off,
        /// disconnect and successful return to normal mode all restore this text.
        /// </summary>
        private string _powerAntennaPort = Resources.AvailableAfterCarrierOn;
        /// <summary>
        /// Wraps _readTags so the view can sort or filter the tag table without touching the
        /// collection itself.
        /// </summary>
        private readonly CollectionViewSource _readTagsCollectionViewSource;
        /// <summary>
        /// Single tag table shared by both reading loops and ClearTagReading. A row is identified
        /// by EPC plus port, and rows stay until cleared.
        /// </summary>
        private readonly BindableCollection<TagClass> _readTags = new BindableCollection<TagClass>();
        /// <summary>
        /// Argument to DirectBulkGetEPCsTask on every bulk iteration. The default is 500, and the
        /// bound input can change it while a bulk run is active.
        /// </summary>
        private ushort _bulkReadingFor = 500;
        /// <summary>
        /// Mirrors whether the last successful carrier command switched the carrier on. The Can
        /// guards use it to lock frequency and antenna changes while the carrier is on.
        /// </summary>
        private bool _carrierOn = false;
        /// <summary>
        /// True from the moment either reading loop starts until its task returns. It blocks both
        /// start buttons, so only one loop can run at a time.
        /// </summary>
        private bool _syncGetEPCsIsBusy = false;
        /// <summary>
        /// Cooperative stop flag. Each loop checks it once per iteration. The loops set it on their
        /// own errors, and Cancel or StopTagReading set it from outside.
        /// </summary>
        private bool _syncGetEPCsCancel = false;
        /// <summary>
        /// True only for the duration of SyncBulkGetEPCsTask. Unlike _syncGetEPCsIsBusy, it is not
        /// set by the normal inventory loop.
        /// </summary>
        private bool _bulkReadingRunning = false;
        /// <summary>
        /// Button feedback states. Each is set to OK or Error after its action and is never reset
        /// to None here, so the last outcome stays visible.
        /// </summary>
        private Effects.GlowBehavior.GlowState _setFrequencyGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _setAntennaGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _carrierOnGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _carrierOffGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _measureRxPowerGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _measureTxPowerGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _measureTemperatureGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _measureNoiseValueGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _measureETSILBTReferenceNoiseValueGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _measureVSWRGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _measureIsolationGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _measureIsolation2GlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _powerAntennaPortGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _measurementValueGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _startTagReadingGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _stopTagReadingGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _clearTagReadingGlowState = Effects.GlowBehavior.GlowState.None;
        private Effects.GlowBehavior.GlowState _startBulkTagReadingGlowState = Effects.GlowBehavior.GlowState.None;


        #endregion


        #region Properties

        /// <summary>
        /// Raises the change notification only when the value actually flips. Repeated true or
        /// false assignments from overlapping actions therefore stay silent.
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
        /// Driven only by UpdateShowTab. Notification fires on change, so the shell hides or shows
        /// the tab when the password state changes.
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
        /// Binds two ways with Frequency. The setter rounds the value, then picks the first known
        /// frequency whose DMValue is within 1.0. For example, 2499.6 becomes 2500 and selects the
        /// frequency with DMValue 2500.
        /// </summary>
        public double FrequencySlider
        {
            get => _frequencySlider;
            set
            {
                // Rounding keeps the slider on whole steps. This lets the uint cast in
                // SetFrequencyTask and the DMValue lookup agree on the same integer.
                _frequencySlider = Math.Round(value, 0);

                // Set the corresponding Frequency
                Frequency = CommunicationStandardClass.CommunicationStandardsWithFrequencies.SelectMany((CommunicationStandardClass c) => c.Frequencies)
                    .FirstOrDefault((FrequencyClass c) => Math.Abs(c.DMValue - _frequencySlider) < 1.0);

                // FrequencyTextBlock has no backing field and is derived from the slider, so its
                // change has to be announced whenever the slider moves.
                NotifyOfPropertyChange(() => FrequencyTextBlock);
                NotifyOfPropertyChange(nameof(FrequencySlider));
            }
        }


        /// <summary>
        /// Shows the slider position as a frequency, using the same two bands as SetFrequencyTask
        /// but divided by 1000. For example, 1000 gives (1000 + 865000) / 1000 = 866.0, and 3501
        /// gives (500 + 902000) / 1000 = 902.5. The break falls between 3000 (868.0) and 3001
        /// (902.0).
        /// </summary>
        public double FrequencyTextBlock
        {
            get
            {
                if (_frequencySlider > 3000)
                {
                    return ((_frequencySlider - 3001) + 902000) / 1000;
                }
                else
                {
                    return (_frequencySlider + 865000) / 1000;
                }
            }
        }


        /// <summary>
        /// Grouped view over all known frequencies, fed by the CollectionViewSource built in the
        /// constructor.
        /// </summary>
        public ICollectionView FrequenciesView => _frequenciesCollectionViewSource.View;

        
        /// <summary>
        /// Selecting an entry in the list moves the slider to its DMValue, keeping both controls in
        /// step. Setting null clears the selection but leaves the slider where it is.
        /// </summary>
        public FrequencyClass Frequency
        {
            get => _frequency;
            set
            {
                if (_frequency != value)
                {
                    _frequency = value;
                    if (_frequency != null)
                    {
                        FrequencySlider = _frequency.DMValue;
                    }
                    NotifyOfPropertyChange(nameof(Frequency));
                }
            }
        }

        
        /// <summary>
        /// Replaced as a whole list after each activation. There is no equality check, so every
        /// assignment notifies.
        /// </summary>
        public List<AntennaPortClass> AntennaPorts
        {
            get => _antennaPorts;
            set
            {
                _antennaPorts = value;
                NotifyOfPropertyChange(nameof(AntennaPorts));
            }
        }

        
        /// <summary>
        /// CanSetAntenna depends on this being non-null, so the guard is re-announced whenever the
        /// selection changes.
        /// </summary>
        public AntennaPortClass AntennaPort
        {
            get => _antennaPort;
            set
            {
                if (_antennaPort != value)
                {
                    _antennaPort = value;
                    NotifyOfPropertyChange(nameof(AntennaPort));
                    NotifyOfPropertyChange(() => CanSetAntenna);
                }
            }
        }


        /// <summary>
        /// Four action guards read _carrierOn. Each one is re-announced so Caliburn re-evaluates
        /// which buttons are enabled after the carrier changes state.
        /// </summary>
        public bool CarrierOn
        {
            get => _carrierOn;
            set
            {
                if (_carrierOn != value)
                {
                    _carrierOn = value;
                    NotifyOfPropertyChange(nameof(CarrierOn));
                    NotifyOfPropertyChange(() => CanSetFrequency);
                    NotifyOfPropertyChange(() => CanSetAntenna);
                    NotifyOfPropertyChange(() => CanSetCarrierOn);
                    NotifyOfPropertyChange(() => CanSetCarrierOff);
                }
            }
        }


        /// <summary>
        /// Both start guards and the stop guard depend on this flag. Each flips with it so the
        /// start and stop buttons swap availability.
        /// </summary>
        public bool SyncGetEPCsIsBusy
        {
            get => _syncGetEPCsIsBusy;
            set
            {
                if (_syncGetEPCsIsBusy != value)
                {
                    _syncGetEPCsIsBusy = value;
                    NotifyOfPropertyChange(nameof(SyncGetEPCsIsBusy));
                    NotifyOfPropertyChange(() => CanStartTagReading);
                    NotifyOfPropertyChange(() => CanStopTagReading);
                    NotifyOfPropertyChange(() => CanStartBulkTagReading);
                }
            }
        }


        /// <summary>
        /// The loops and Cancel write _syncGetEPCsCancel directly without notifying. The stop guard
        /// is refreshed later, when SyncGetEPCsIsBusy goes false at the end of the run.
        /// </summary>
        public bool SyncGetEPCsCancel
        {
            get => _syncGetEPCsCancel;
            set
            {
                if (_syncGetEPCsCancel != value)
                {
                    _syncGetEPCsCancel = value;
                    NotifyOfPropertyChange(nameof(SyncGetEPCsCancel));
                    NotifyOfPropertyChange(() => CanStopTagReading);
                }
            }
        }


        /// <summary>
        /// Shared by every measurement task, so it always shows the most recent measurement of any
        /// kind. Each assignment also lights the value field with OK, even if the text is
        /// unchanged.
        /// </summary>
        public string MeasurementValue
        {
            get => _measurementValue;
            set
            {
                _measurementValue = value;
                MeasurementValueGlowState = Effects.GlowBehavior.GlowState.OK;
                NotifyOfPropertyChange(nameof(MeasurementValue));
            }
        }


        public CommunicationStandardClass CommunicationStandard
        {
            get => _communicationStandard;
            set
            {
                if (_communicationStandard != value)
                {
                    _communicationStandard = value;
                    NotifyOfPropertyChange(nameof(CommunicationStandard));
                }
            }
        }


        public string CommunicationProfile
        {
            get => _communicationProfile;
            set
            {
                if (_communicationProfile != value)
                {
                    _communicationProfile = value;
                    NotifyOfPropertyChange(nameof(CommunicationProfile));
                }
            }
        }


        /// <summary>
        /// Updated by MeasureTxPowerTask and after carrier-on. Every assignment sets its glow to
        /// OK, including resets to the placeholder text.
        /// </summary>
        public string PowerAntennaPort
        {
            get => _powerAntennaPort;
            set
            {

                _powerAntennaPort = value;
                PowerAntennaPortGlowState = Effects.GlowBehavior.GlowState.OK;
                NotifyOfPropertyChange(nameof(PowerAntennaPort));
            }
        }


        public ICollectionView ReadTagsView => _readTagsCollectionViewSource.View;

        
        /// <summary>
        /// Nullable so it can bind to an input that may be empty. A null or cleared input is stored
        /// as 0 through GetValueOrDefault, and 0 is then what the bulk loop sends.
        /// </summary>
        public ushort? BulkReadingFor
        {
            get => _bulkReadingFor;
            set
            {
                ushort val = value.GetValueOrDefault();
                if (_bulkReadingFor != val)
                {
                    _bulkReadingFor = val;
                    NotifyOfPropertyChange(nameof(BulkReadingFor));
                }
            }
        }

        public bool BulkReadingRunning
        {
            get => _bulkReadingRunning;
            set
            {
                if (_bulkReadingRunning != value)
                {
                    _bulkReadingRunning = value;
                    NotifyOfPropertyChange(nameof(BulkReadingRunning));
                }
            }
        }

        /// <summary>
        /// Like the other glow properties, this notifies on every assignment without comparing
        /// values, so a repeated OK or Error is announced again.
        /// </summary>
        public Effects.GlowBehavior.GlowState SetFrequencyGlowState
        {
            get => _setFrequencyGlowState;
            set
            {
                _setFrequencyGlowState = value;
                NotifyOfPropertyChange(nameof(SetFrequencyGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState SetAntennaGlowState
        {
            get => _setAntennaGlowState;
            set
            {
                _setAntennaGlowState = value;
                NotifyOfPropertyChange(nameof(SetAntennaGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState CarrierOnGlowState
        {
            get => _carrierOnGlowState;
            set
            {
                _carrierOnGlowState = value;
                NotifyOfPropertyChange(nameof(CarrierOnGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState CarrierOffGlowState
        {
            get => _carrierOffGlowState;
            set
            {
                _carrierOffGlowState = value;
                NotifyOfPropertyChange(nameof(CarrierOffGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState MeasureRxPowerGlowState
        {
            get => _measureRxPowerGlowState;
            set
            {
                _measureRxPowerGlowState = value;
                NotifyOfPropertyChange(nameof(MeasureRxPowerGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState MeasureTxPowerGlowState
        {
            get => _measureTxPowerGlowState;
            set
            {
                _measureTxPowerGlowState = value;
                NotifyOfPropertyChange(nameof(MeasureTxPowerGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState MeasureTemperatureGlowState
        {
            get => _measureTemperatureGlowState;
            set
            {
                _measureTemperatureGlowState = value;
                NotifyOfPropertyChange(nameof(MeasureTemperatureGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState MeasureNoiseValueGlowState
        {
            get => _measureNoiseValueGlowState;
            set
            {
                _measureNoiseValueGlowState = value;
                NotifyOfPropertyChange(nameof(MeasureNoiseValueGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState MeasureETSILBTReferenceNoiseValueGlowState
        {
            get => _measureETSILBTReferenceNoiseValueGlowState;
            set
            {
                _measureETSILBTReferenceNoiseValueGlowState = value;
                NotifyOfPropertyChange(nameof(MeasureETSILBTReferenceNoiseValueGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState MeasureVSWRGlowState
        {
            get => _measureVSWRGlowState;
            set
            {
                _measureVSWRGlowState = value;
                NotifyOfPropertyChange(nameof(MeasureVSWRGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState MeasureIsolationGlowState
        {
            get => _measureIsolationGlowState;
            set
            {
                _measureIsolationGlowState = value;
                NotifyOfPropertyChange(nameof(MeasureIsolationGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState MeasureIsolation2GlowState
        {
            get => _measureIsolation2GlowState;
            set
            {
                _measureIsolation2GlowState = value;
                NotifyOfPropertyChange(nameof(MeasureIsolation2GlowState));
            }
        }

        public Effects.GlowBehavior.GlowState PowerAntennaPortGlowState
        {
            get => _powerAntennaPortGlowState;
            set
            {
                _powerAntennaPortGlowState = value;
                NotifyOfPropertyChange(nameof(PowerAntennaPortGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState MeasurementValueGlowState
        {
            get => _measurementValueGlowState;
            set
            {
                _measurementValueGlowState = value;
                NotifyOfPropertyChange(nameof(MeasurementValueGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState StartTagReadingGlowState
        {
            get => _startTagReadingGlowState;
            set
            {
                _startTagReadingGlowState = value;
                NotifyOfPropertyChange(nameof(StartTagReadingGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState StopTagReadingGlowState
        {
            get => _stopTagReadingGlowState;
            set
            {
                _stopTagReadingGlowState = value;
                NotifyOfPropertyChange(nameof(StopTagReadingGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState ClearTagReadingGlowState
        {
            get => _clearTagReadingGlowState;
            set
            {
                _clearTagReadingGlowState = value;
                NotifyOfPropertyChange(nameof(ClearTagReadingGlowState));
            }
        }

        public Effects.GlowBehavior.GlowState StartBulkTagReadingGlowState
        {
            get => _startBulkTagReadingGlowState;
            set
            {
                _startBulkTagReadingGlowState = value;
                NotifyOfPropertyChange(nameof(StartBulkTagReadingGlowState));
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Caliburn guard for SetFrequency. The frequency can only be changed while the carrier is
        /// off.
        /// </summary>
        public bool CanSetFrequency => !_carrierOn;

        /// <summary>
        /// UI action. IsBusy brackets the reader call. Because of ConfigureAwait(false), the code
        /// after the await may resume on a pool thread.
        /// </summary>
        public async void SetFrequency()
        {
            IsBusy = true;
            await SetFrequencyTask().ConfigureAwait(continueOnCapturedContext: false);
            IsBusy = false;
        }

        /// <summary>
        /// Requires a selected port and the carrier off. The action repeats the null check because
        /// it reads the field again when it runs.
        /// </summary>
        public bool CanSetAntenna => _antennaPort != null && !_carrierOn;

        /// <summary>
        /// Passes the selected port's Port value as a byte. If no port is selected, nothing happens
        /// and IsBusy is never touched.
        /// </summary>
        public async void SetAntenna()
        {
            if (_antennaPort != null)
            {
                IsBusy = true;
                await SetAntennaTask((byte)_antennaPort.Port).ConfigureAwait(continueOnCapturedContext: false);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Carrier-on and carrier-off guards are exact opposites, so exactly one of the two buttons
        /// is enabled at any time.
        /// </summary>
        public bool CanSetCarrierOn => !_carrierOn;

        public async void SetCarrierOn()
        {
            IsBusy = true;
            await SetCarrierOnTask().ConfigureAwait(continueOnCapturedContext: false);
            IsBusy = false;
        }

        public bool CanSetCarrierOff => _carrierOn;

        /// <summary>
        /// Same busy bracket as SetCarrierOn. On success, SetCarrierOffTask also restores the power
        /// placeholder.
        /// </summary>
        public async void SetCarrierOff()
        {
            IsBusy = true;
            await SetCarrierOffTask().ConfigureAwait(continueOnCapturedContext: false);
            IsBusy = false;
        }

        /// <summary>
        /// The measurement actions have no Can guards, so they are available whether or not the
        /// carrier is on. Only IsBusy signals that one is running.
        /// </summary>
        public async void MeasureNoiseValue()
        {
            IsBusy = true;
            await MeasureNoiseValueTask().ConfigureAwait(continueOnCapturedContext: false);
            IsBusy = false;
        }

        /// <summary>
        /// Runs MeasureETSILBTReferenceNoiseValueTask inside the usual IsBusy bracket.
        /// </summary>
        public async void MeasureETSILBTReferenceNoiseValue()
        {
            IsBusy = true;
            await MeasureETSILBTReferenceNoiseValueTask().ConfigureAwait(continueOnCapturedContext: false);
            IsBusy = false;
        }

        /// <summary>
        /// Runs MeasureTxPowerTask. Besides MeasurementValue, that task also refreshes
        /// PowerAntennaPort.
        /// </summary>
        public async void MeasureTxPower()
        {
            IsBusy = true;
            await MeasureTxPowerTask().ConfigureAwait(continueOnCapturedContext: false);
            IsBusy = false;
        }

        public async void MeasureRxPower()
        {
            IsBusy = true;
            await MeasureRxPowerTask().ConfigureAwait(continueOnCapturedContext: false);
            IsBusy = false;
        }

        /// <summary>
        /// Runs MeasureVSWRTask inside the usual IsBusy bracket.
        /// </summary>
        public async void MeasureVSWR()
        {
            IsBusy = true;
            await MeasureVSWRTask().ConfigureAwait(continueOnCapturedContext: false);
            IsBusy = false;
        }

        /// <summary>
        /// Runs the two-step isolation measurement. Both reader calls happen inside one IsBusy
        /// bracket.
        /// </summary>
        public async void MeasureIsolation()
        {
            IsBusy = true;
            await MeasureIsolationTask().ConfigureAwait(continueOnCapturedContext: false);
            IsBusy = false;
        }

        /// <summary>
        /// Runs the variant that subtracts a value reported by a custom command from Tx power. It
        /// uses the same IsBusy bracket.
        /// </summary>
        public async void MeasureIsolation2()
        {
            IsBusy = true;
            await MeasureIsolation2Task().ConfigureAwait(continueOnCapturedContext: false);
            IsBusy = false;
        }

        /// <summary>
        /// Runs MeasureTemperatureTask inside the usual IsBusy bracket.
        /// </summary>
        public async void MeasureTemperature()
        {
            IsBusy = true;
            await MeasureTemperatureTask().ConfigureAwait(continueOnCapturedContext: false);
            IsBusy = false;
        }

        /// <summary>
        /// Shares its condition with CanStartBulkTagReading, so neither reading mode can start
        /// while the other is running.
        /// </summary>
        public bool CanStartTagReading => !_syncGetEPCsIsBusy;

        /// <summary>
        /// Order matters. The busy flag is raised first so both start buttons disable at once. The
        /// cancel flag is cleared next so a stop from the previous run does not end this one
        /// immediately. The busy flag drops only after the loop task returns.
        /// </summary>
        public async void StartTagReading()
        {
            SyncGetEPCsIsBusy = true;
            SyncGetEPCsCancel = false;

            await SyncGetEPCsTask().ConfigureAwait(continueOnCapturedContext: false);

            SyncGetEPCsIsBusy = false;
        }

        /// <summary>
        /// Stop stays enabled only while a loop runs and no stop has been requested yet, so one
        /// click is enough.
        /// </summary>
        public bool CanStopTagReading => _syncGetEPCsIsBusy && !_syncGetEPCsCancel;

        /// <summary>
        /// Only requests the stop. The loop finishes its current inventory round and restores the
        /// result flags before SyncGetEPCsIsBusy goes false.
        /// </summary>
        public void StopTagReading()
        {
            SyncGetEPCsCancel = true;
            StopTagReadingGlowState = Effects.GlowBehavior.GlowState.OK;
        }

        /// <summary>
        /// Empties the shared table. If a loop is running, tags read in the next cycle are added
        /// again as new rows with fresh counters.
        /// </summary>
        public void ClearTagReading()
        {
            _readTags.Clear();
            ClearTagReadingGlowState = Effects.GlowBehavior.GlowState.OK;
        }

        public bool CanStartBulkTagReading => !_syncGetEPCsIsBusy;

        /// <summary>
        /// Same start sequence as StartTagReading, but runs the bulk loop, which repeatedly calls
        /// DirectBulkGetEPCsTask with BulkReadingFor.
        /// </summary>
        public async void StartBulkTagReading()
        {
            SyncGetEPCsIsBusy = true;
            SyncGetEPCsCancel = false;

            await SyncBulkGetEPCsTask().ConfigureAwait(continueOnCapturedContext: false);

            SyncGetEPCsIsBusy = false;
        }


        /// \brief Constructor for dependency injection
        ///
        /// The constructor parameters are objects, that are commonly shared throughout the enitre application. They are provided by dependency injection
        ///
        /// \param eventAggregator The applications event aggregator \see Event aggregation with Caliburn.Micro https://caliburnmicro.com/documentation/event-aggregator
        /// \param applicationSettings Global store of the current application settings \see ApplicationSettings.cs
        [ImportingConstructor]
        public TabDirectModeViewModel(IEventAggregator eventAggregator, ApplicationSettings applicationSettings, IGlobalReader globalReader)
        {
            // Subscribing on the UI thread makes HandleAsync run there, so disconnect and password
            // messages update bound state from the dispatcher.
            _eventAggregator = eventAggregator;
            _eventAggregator.SubscribeOnUIThread(this);

            _applicationSettings = applicationSettings;

            GlobalReader = globalReader;

            // Flattens the frequencies of every known standard into one source. Grouping on
            // GroupAsString gives the list its section headers.
            _frequenciesCollectionViewSource = new CollectionViewSource
            {
                Source = CommunicationStandardClass.CommunicationStandardsWithFrequencies.SelectMany((CommunicationStandardClass c) => c.Frequencies),
#pragma warning disable GCop522 // Possible SC_HARDCODED_RESOURCE error. String '{constant}' is hardcoded. Keep UI text in XAML and string resources for localization.
                GroupDescriptions = { new PropertyGroupDescription("GroupAsString") }
#pragma warning restore GCop522 // Possible SC_HARDCODED_RESOURCE error. String '{constant}' is hardcoded. Keep UI text in XAML and string resources for localization.
            };

            // Only wraps _readTags. Rows come and go through the reading loops and
            // ClearTagReading.
            _readTagsCollectionViewSource = new CollectionViewSource
            {
                Source = _readTags
            };

            // With no port selected, CanSetAntenna stays false until OnActivateAsync picks the
            // first port the reader reports.
            _antennaPort = null;

            // Sets the initial visibility. Without the development flag, the tab starts hidden
            // because the direct mode password has not been entered yet.
            UpdateShowTab();
        }


        /// \brief The tab name shown in the UI
#pragma warning disable GCop315 // Possible SC_PROPERTIES_ORDER error. Auto-implemented property should be before custom properties or methods.
        public override string DisplayName { get; set; } = Resources.DirectMode;
#pragma warning restore GCop315 // Possible SC_PROPERTIES_ORDER error. Auto-implemented property should be before custom properties or methods.

        /// \brief An abbreviation of DisplayName used when the window is resized
#pragma warning disable GCop315 // Possible SC_PROPERTIES_ORDER error. Auto-implemented property should be before custom properties or methods.
#pragma warning disable GCop315 // Possible SC_PROPERTIES_ORDER error. Auto-implemented property should be before custom properties or methods.
        public override string Abbreviation { get; set; } = Resources.AbbreviationDirectMode;
#pragma warning restore GCop315 // Possible SC_PROPERTIES_ORDER error. Auto-implemented property should be before custom properties or methods.
#pragma warning restore GCop315 // Possible SC_PROPERTIES_ORDER error. Auto-implemented property should be before custom properties or methods.


        /// <summary>
        /// The tab is visible when the development flag is set, or when both the direct mode
        /// password and the application unlock password have been entered.
        /// </summary>
        private void UpdateShowTab()
        {
            ShowTab = GlobalDevelopment.DevelopmentTrue || (_directModePasswordEntered && _applicationSettings.UnlockPasswordEntered);
        }

        /// <summary>
        /// Uses the check order shared by most tasks here. A reader error code is reported first;
        /// then a timeout; only then does the result flag decide between success and a translated
        /// error. Each branch publishes a status message and sets this button's glow.
        /// </summary>
        private async Task MeasureNoiseValueTask()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructGetNoiseValue> result = await ReaderFunctions.GetNoiseValueTask();

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    {
                        // Composite formatting with "{0}" uses the value's default ToString, so
                        // the noise value is shown without a unit.
                        MeasurementValue = string.Format("{0}", result.ResultData.NoiseValue);
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        // Reads the field that was just set through MeasurementValue, so the
                        // status line shows exactly the text now on screen.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetNoiseValue: " + _measurementValue, EnumMessageType.Info));
                        MeasureNoiseValueGlowState = Effects.GlowBehavior.GlowState.OK;

                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetNoiseValue: " + Helper.TranslateResultFlag.Translate(result.ResultData.ResultFlag), EnumMessageType.Error));
                        MeasureNoiseValueGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetNoiseValue: " + Resources.Timeout, EnumMessageType.Error));
                    MeasureNoiseValueGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetNoiseValue: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), EnumMessageType.Error));
                MeasureNoiseValueGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }


        /// <summary>
        /// Checks only the reader error code and the timeout. The result flag in ResultData is not
        /// consulted before the value is shown.
        /// </summary>
        private async Task MeasureETSILBTReferenceNoiseValueTask()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructGetETSILBTReferenceNoiseValue> result = await ReaderFunctions.GetETSILBTReferenceNoiseValueTask();

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    // Formatted with "{0}" and no unit, like the plain noise value.
                    MeasurementValue = string.Format("{0}", result.ResultData.ETSILBTReferenceNoiseValue);
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetETSILBTReferenceNoiseValue: " + _measurementValue, EnumMessageType.Info));
                    MeasureETSILBTReferenceNoiseValueGlowState = Effects.GlowBehavior.GlowState.OK;
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetETSILBTReferenceNoiseValue: " + Resources.Timeout, EnumMessageType.Error));
                    MeasureETSILBTReferenceNoiseValueGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetETSILBTReferenceNoiseValue: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), EnumMessageType.Error));
                MeasureETSILBTReferenceNoiseValueGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }


        /// <summary>
        /// Besides MeasurementValue, also copies the text into PowerAntennaPort, so the antenna
        /// power display follows every manual Tx measurement.
        /// </summary>
        private async Task MeasureTxPowerTask()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructMeasureTxPower> result = await ReaderFunctions.MeasureTxPowerTask();

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    // Two fixed decimals plus the unit. For example, 21.456 becomes "21.46 dBm".
                    // Rounding follows the current culture's decimal separator.
                    MeasurementValue = string.Format("{0:0.00} dBm", result.ResultData.Value);
                    PowerAntennaPort = MeasurementValue;
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureTxPower: " + _measurementValue, EnumMessageType.Info));
                    MeasureTxPowerGlowState = Effects.GlowBehavior.GlowState.OK;

                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureTxPower: " + Resources.Timeout, EnumMessageType.Error));
                    MeasureTxPowerGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureTxPower: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), EnumMessageType.Error));
                MeasureTxPowerGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }


        /// <summary>
        /// Same shape as MeasureTxPowerTask but does not touch PowerAntennaPort.
        /// </summary>
        private async Task MeasureRxPowerTask()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructMeasureRxPower> result = await ReaderFunctions.MeasureRxPowerTask();

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    // Same "0.00 dBm" formatting as Tx power, so both measurements read the same
                    // way in the value field.
                    MeasurementValue = string.Format("{0:0.00} dBm", result.ResultData.Value);
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureRxPower: " + _measurementValue, EnumMessageType.Info));
                    MeasureRxPowerGlowState = Effects.GlowBehavior.GlowState.OK;
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureRxPower: " + Resources.Timeout, EnumMessageType.Error));
                    MeasureRxPowerGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureRxPower: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), EnumMessageType.Error));
                MeasureRxPowerGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }


        /// <summary>
        /// Checks only the reader error code and the timeout, then shows the VSWR value with "{0}"
        /// and no unit.
        /// </summary>
        private async Task MeasureVSWRTask()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructMeasureVSWR> result = await ReaderFunctions.MeasureVSWRTask();

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    MeasurementValue = string.Format("{0}", result.ResultData.Value);
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureVSWR: " + _measurementValue, EnumMessageType.Info));
                    MeasureVSWRGlowState = Effects.GlowBehavior.GlowState.OK;

                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureVSWR: " + Resources.Timeout, EnumMessageType.Error));
                    MeasureVSWRGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureVSWR: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), EnumMessageType.Error));
                MeasureVSWRGlowState = Effects.GlowBehavior.GlowState.Error;
            }

        }


        /// <summary>
        /// Measures Tx power first and asks for Rx power only after that succeeds. Failures are
        /// reported with the name of the step that failed. Only one glow is used for both steps.
        /// </summary>
        private async Task MeasureIsolationTask()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructMeasureTxPower> taskResultTx = await ReaderFunctions.MeasureTxPowerTask();
            if (taskResultTx.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResultTx.Timeout)
                {
                    ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructMeasureRxPower> taskResultRx = await ReaderFunctions.MeasureRxPowerTask();
                    if (taskResultRx.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (!taskResultRx.Timeout)
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            // Isolation is Tx minus Rx, shown without a unit. For example, Tx 20.0
                            // and Rx -15.5 give 35.5.
                            MeasurementValue = string.Format("{0}", taskResultTx.ResultData.Value - taskResultRx.ResultData.Value);
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureIsolation: " + _measurementValue, EnumMessageType.Info));
                            MeasureIsolationGlowState = Effects.GlowBehavior.GlowState.OK;

                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureIsolation: MeasureRxPower: " + Resources.Timeout, EnumMessageType.Error));
                            MeasureIsolationGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureIsolation: MeasureRxPower: " + Helper.TranslateReaderErrorCode.Translate(taskResultRx.ReaderErrorCode), EnumMessageType.Error));
                        MeasureIsolationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }

                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureIsolation: MeasureTxPower: " + Resources.Timeout, EnumMessageType.Error));
                    MeasureIsolationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureIsolation: MeasureTxPower: " + Helper.TranslateReaderErrorCode.Translate(taskResultTx.ReaderErrorCode), EnumMessageType.Error));
                MeasureIsolationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }


        /// <summary>
        /// Measures Tx power, then sends a custom reader command with a fixed code. The first four
        /// bytes of the reply are read as a float and subtracted from the Tx value. Failures are
        /// reported as in MeasureIsolationTask.
        /// </summary>
        private async Task MeasureIsolation2Task()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructMeasureTxPower> taskResultMeasureTxPower = await ReaderFunctions.MeasureTxPowerTask();
            if (taskResultMeasureTxPower.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResultMeasureTxPower.Timeout)
                {
                    // The fixed command code is passed unchanged to ReaderCustomCommandTask. This
                    // method only relies on its reply holding a float in the first four bytes.
                    ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructReaderCustomCommand> taskResultReaderCustomCommand = await ReaderFunctions.ReaderCustomCommandTask(0x3F24);
                    if (taskResultReaderCustomCommand.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (!taskResultReaderCustomCommand.Timeout)
                        {
                            // A float needs four bytes. If the reply is shorter, nothing is shown
                            // or published and the glow keeps its previous state.
                            if (taskResultReaderCustomCommand.ResultData.Data.Length > 3)
                            {
                                float NoisePowerLeakage;
                                // BitConverter.ToSingle reads in the machine's byte order.
                                // Reversing the first four bytes on big-endian machines makes both
                                // paths read the reply as little-endian.
                                if (BitConverter.IsLittleEndian)
                                {
                                    NoisePowerLeakage = BitConverter.ToSingle(taskResultReaderCustomCommand.ResultData.Data, 0);
                                }
                                else
                                {
                                    NoisePowerLeakage = BitConverter.ToSingle(taskResultReaderCustomCommand.ResultData.Data.Take(4).Reverse().ToArray(), 0);
                                }
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                                // For example, Tx 20.0 minus a decoded 5.5 gives "14.5". There is
                                // no unit, as with the other isolation value.
                                MeasurementValue = string.Format("{0}", taskResultMeasureTxPower.ResultData.Value - NoisePowerLeakage);
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureIsolation2: " + _measurementValue, EnumMessageType.Info));
                                MeasureIsolation2GlowState = Effects.GlowBehavior.GlowState.OK;
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureIsolation2: MeasureRxPower: " + Resources.Timeout, EnumMessageType.Error));
                            MeasureIsolation2GlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureIsolation2: MeasureRxPower: " + Helper.TranslateReaderErrorCode.Translate(taskResultReaderCustomCommand.ReaderErrorCode), EnumMessageType.Error));
                        MeasureIsolation2GlowState = Effects.GlowBehavior.GlowState.Error;
                    }

                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureIsolation2: MeasureTxPower: " + Resources.Timeout, EnumMessageType.Error));
                    MeasureIsolation2GlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("MeasureIsolation2: MeasureTxPower: " + Helper.TranslateReaderErrorCode.Translate(taskResultMeasureTxPower.ReaderErrorCode), EnumMessageType.Error));
                MeasureIsolation2GlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Checks only the reader error code and the timeout before showing the temperature.
        /// </summary>
        private async Task MeasureTemperatureTask()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructGetTemperature> result = await ReaderFunctions.GetTemperatureTask();

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    // The raw value is in hundredths of a degree. For example, 2534 becomes 25.34
                    // and is shown as "25.34 °C".
                    MeasurementValue = string.Format("{0} °C", result.ResultData.Temperature / 100.0);
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetTemperature: " + _measurementValue, EnumMessageType.Info));
                    MeasureTemperatureGlowState = Effects.GlowBehavior.GlowState.OK;

                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetTemperature: " + Resources.Timeout, EnumMessageType.Error));
                    MeasureTemperatureGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetTemperature: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), EnumMessageType.Error));
                MeasureTemperatureGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }


        /// <summary>
        /// Converts the slider position to the frequency value sent to the reader. The band split
        /// and offsets match FrequencyTextBlock, but the result is not divided by 1000.
        /// </summary>
        private async Task SetFrequencyTask()
        {
            uint frequency;
            // For example, slider 2000 gives 2000 + 865000 = 867000, and slider 3101 gives (3101 -
            // 3001) + 902000 = 902100. The uint cast truncates, but the slider already holds a
            // whole number.
            if (_frequencySlider > 3000)
            {
                frequency = ((uint)_frequencySlider - 3001) + 902000;
            }
            else
            {
                frequency = (uint)_frequencySlider + 865000;
            }


            // The converted value is also written into every status message below, so the log
            // shows exactly what was sent.
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSetFrequency> result = await ReaderFunctions.SetFrequencyTask(frequency);

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetFrequency({0}): {1}", frequency, Resources.Successful), EnumMessageType.Info));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        SetFrequencyGlowState = Effects.GlowBehavior.GlowState.OK;

                    }
                    else
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetFrequency({0}): {1}", frequency, Helper.TranslateResultFlag.Translate(result.ResultData.ResultFlag)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        SetFrequencyGlowState = Effects.GlowBehavior.GlowState.Error;

                    }
                }
                else
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetFrequency({0}): {1}", frequency, Resources.Timeout), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    SetFrequencyGlowState = Effects.GlowBehavior.GlowState.Error;

                }
            }
            else
            {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetFrequency({0}): {1}", frequency, Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                SetFrequencyGlowState = Effects.GlowBehavior.GlowState.Error;

            }
        }


        /// <summary>
        /// Full three-level check on the SetAntenna result. The port number goes into each status
        /// message. Only the glow records the outcome; no antenna state is stored here.
        /// </summary>
        private async Task SetAntennaTask(byte antennaPort)
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSetAntenna> result = await ReaderFunctions.SetAntennaTask(antennaPort);

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetAntenna({0}): {1}", antennaPort, Resources.Successful), EnumMessageType.Info));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        SetAntennaGlowState = Effects.GlowBehavior.GlowState.OK;


                    }
                    else
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetAntenna({0}): {1}", antennaPort, Helper.TranslateResultFlag.Translate(result.ResultData.ResultFlag)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        SetAntennaGlowState = Effects.GlowBehavior.GlowState.Error;

                    }
                }
                else
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetAntenna({0}): {1}", antennaPort, Resources.Timeout), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    SetAntennaGlowState = Effects.GlowBehavior.GlowState.Error;

                }
            }
            else
            {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetAntenna({0}): {1}", antennaPort, Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                SetAntennaGlowState = Effects.GlowBehavior.GlowState.Error;

            }
        }


        /// <summary>
        /// Switches the carrier on. On success it sets CarrierOn before publishing, so the
        /// frequency, antenna and carrier guards update at once. It then measures Tx power to fill
        /// the antenna power display.
        /// </summary>
        private async Task SetCarrierOnTask()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructCarrierOnOff> result = await ReaderFunctions.CarrierOnOffTask(tOnOffFlag.on);

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        CarrierOn = true;

#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("CarrierOnOff({0}): {1}", tOnOffFlag.on, Resources.Successful), EnumMessageType.Info));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        CarrierOnGlowState = Effects.GlowBehavior.GlowState.OK;

                        // This follow-up measurement reports nothing on failure or timeout.
                        // PowerAntennaPort then keeps its placeholder, while the carrier-on glow
                        // already shows OK.
                        ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructMeasureTxPower> resultMeasureTx = await ReaderFunctions.MeasureTxPowerTask();
                        if (resultMeasureTx.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!resultMeasureTx.Timeout)
                            {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                                PowerAntennaPort = string.Format("{0:0.00} dBm", resultMeasureTx.ResultData.Value);
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            }
                        }
                    }
                    else
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("CarrierOnOff({0}): {1}", tOnOffFlag.on, Helper.TranslateResultFlag.Translate(result.ResultData.ResultFlag)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        CarrierOnGlowState = Effects.GlowBehavior.GlowState.Error;


                    }
                }
                else
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("CarrierOnOff({0}): {1}", tOnOffFlag.on, Resources.Timeout), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    CarrierOnGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("CarrierOnOff({0}): {1}", tOnOffFlag.on, Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                CarrierOnGlowState = Effects.GlowBehavior.GlowState.Error;


            }
        }


        /// <summary>
        /// Switches the carrier off. Only a fully successful result resets the power text and
        /// CarrierOn. On any failure, the view keeps treating the carrier as on.
        /// </summary>
        private async Task SetCarrierOffTask()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructCarrierOnOff> result = await ReaderFunctions.CarrierOnOffTask(tOnOffFlag.off);

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        // The placeholder is restored before CarrierOn flips, so the display never
                        // shows a stale power value while the carrier is reported off.
                        PowerAntennaPort = Resources.AvailableAfterCarrierOn;
                        CarrierOn = false;
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("CarrierOnOff({0}): {1}", tOnOffFlag.off, Resources.Successful), EnumMessageType.Info));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        CarrierOffGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("CarrierOnOff({0}): {1}", tOnOffFlag.off, Helper.TranslateResultFlag.Translate(result.ResultData.ResultFlag)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        CarrierOffGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("CarrierOnOff({0}): {1}", tOnOffFlag.off, Resources.Timeout), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    CarrierOffGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("CarrierOnOff({0}): {1}", tOnOffFlag.off, Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                CarrierOffGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }


        /// <summary>
        /// Continuous inventory loop. It makes sure the reader attaches select, phase and frequency
        /// metadata to each tag, then runs inventory rounds until cancelled. Afterwards it writes
        /// the original extended result flags back.
        /// </summary>
        private async Task SyncGetEPCsTask()
        {
            // The start glow shows OK as soon as the loop begins, whatever happens with the flag
            // setup or the first inventory.
            StartTagReadingGlowState = Effects.GlowBehavior.GlowState.OK;

            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructGetExtendedResultFlag> taskResultGetExtendedResultFlag = await ReaderFunctions.GetExtendedResultFlagTask();
            // HasFlag with the combined mask is true only when all three bits are already set. The
            // flags are changed only if at least one is missing and the read itself succeeded.
            if (taskResultGetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR &&
                !taskResultGetExtendedResultFlag.Timeout &&
                !taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag.HasFlag(tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY))
            {
                // ORs the three metadata bits into the current flags, so other bits the reader
                // already had set are kept.
                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSetExtendedResultFlag> taskResultSetExtendedResultFlag = await ReaderFunctions.SetExtendedResultFlagTask(taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag | tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY);
                if (taskResultSetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResultSetExtendedResultFlag.Timeout)
                    {
                        if (taskResultSetExtendedResultFlag.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag | tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY, Resources.Successful), EnumMessageType.Info));

                        }
                        else
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag | tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY, Helper.TranslateResultFlag.Translate(taskResultSetExtendedResultFlag.ResultData.ResultFlag)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.

                        }
                    }
                    else
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag | tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY, Resources.Timeout), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    }
                }
                else
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag | tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY, Helper.TranslateReaderErrorCode.Translate(taskResultSetExtendedResultFlag.ReaderErrorCode)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                }
            }

            // One pass runs one inventory and drains its results. The loop checks the cancel flag
            // only between passes, so a stop takes effect after the current pass.
            while (!_syncGetEPCsCancel)
            {
                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructStartInventory> taskResultStartInventory = await ReaderFunctions.StartInventoryTask();

                if (taskResultStartInventory.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResultStartInventory.Timeout)
                    {
                        if (taskResultStartInventory.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            // Collects every tag from this inventory round before the table is
                            // touched, so the bookkeeping below sees the complete set at once.
                            List<tEPCListEntry> tagList = new List<tEPCListEntry>();

                            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructOpenNoninventoriedTag> taskResultOpenNoninventoriedTag;
                            // Keeps fetching tags from the same inventory until a call returns a
                            // reader error, a timeout or a non-NOERROR result flag. The EPC list
                            // of every call, including the last one, is appended.
                            do
                            {
                                taskResultOpenNoninventoriedTag = await ReaderFunctions.OpenNoninventoriedTagTask(0);
                                tagList.AddRange(taskResultOpenNoninventoriedTag.ResultData.EPCList);

                            } while (taskResultOpenNoninventoriedTag.ReaderErrorCode == tReaderErrorCode.NOERROR &&
                                                taskResultOpenNoninventoriedTag.Timeout == false &&
                                                taskResultOpenNoninventoriedTag.ResultData.ResultFlag == tResultFlag.NOERROR);

                            // Starts a new cycle. Every existing row is marked unread and its
                            // cycle count incremented, so rows missing from this round still age.
                            _readTags.Apply(c => { c.ReadThisCycle = false; c.IncrementCycles(); });
                            foreach (tEPCListEntry tag in tagList)
                            {
                                // A row is identified by EPC and port together, so the same tag
                                // seen on two antennas appears as two rows.
                                TagClass readTag = _readTags.FirstOrDefault((TagClass c) => c.EPC.Compare(tag.pEPC) && c.PortAndProperty == tag.ubPort);
                                if (readTag == null)
                                {
                                    readTag = new TagClass(tag.pEPC, tag.ubPort);
                                    // A new row also counts the current cycle, matching what the
                                    // existing rows just received.
                                    readTag.IncrementCycles();

                                    _readTags.Add(readTag);
                                }
                                // If a tag appears more than once in one round, only its first
                                // entry updates the row and increments the read count.
                                if (!readTag.ReadThisCycle)
                                {
                                    readTag.ReadThisCycle = true;
                                    // A read resets the colour value to 6. Rows not read in a
                                    // cycle are decremented afterwards, so their colour falls for
                                    // every consecutive round they are missed.
                                    readTag.ColorValue = 6;
                                    readTag.LastRead = DateTime.Now;
                                    readTag.RSSI = tag.ubRSSI;
                                    readTag.RSSIDBM = tag.swRSSIdBmValue;
                                    readTag.Timestamp = tag.udwTimestamp;
                                    // Scaled by 1000 and 10. For example, a frequency of 866500
                                    // becomes 866.5 and a phase of 1234 becomes 123.4.
                                    readTag.Frequency = (double)tag.udwFrequency / 1000;
                                    readTag.TagPhase = (double)tag.uwTagPhase / 10;
                                    readTag.IncrementReads();
                                }
                            }
                            _readTags.Where((TagClass readTag) => !readTag.ReadThisCycle).Apply(c => c.DecrementColorValue());
                        }
                        else
                        {
                            // An inventory error ends the loop after this pass by setting the
                            // field directly. The flag restore below still runs.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("StartInventory: " + Helper.TranslateResultFlag.Translate(taskResultStartInventory.ResultData.ResultFlag), EnumMessageType.Error));
                            _syncGetEPCsCancel = true;

                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("StartInventory: " + Resources.Timeout, EnumMessageType.Error));
                        _syncGetEPCsCancel = true;

                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("StartInventory: " + Helper.TranslateReaderErrorCode.Translate(taskResultStartInventory.ReaderErrorCode), EnumMessageType.Error));
                    _syncGetEPCsCancel = true;

                }
            }

            // Uses the same condition as the setup, so the original flags are written back only
            // when they were read successfully and lacked a metadata bit. This also happens if the
            // earlier set itself failed.
            if (taskResultGetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR &&
                !taskResultGetExtendedResultFlag.Timeout &&
                !taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag.HasFlag(tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY))
            {
                // Writes back the value read before the loop, removing any metadata bits this loop
                // added.
                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSetExtendedResultFlag> taskResultSetExtendedResultFlag = await ReaderFunctions.SetExtendedResultFlagTask(taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag);
                if (taskResultSetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResultSetExtendedResultFlag.Timeout)
                    {
                        if (taskResultSetExtendedResultFlag.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Resources.Successful), EnumMessageType.Info));

                        }
                        else
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Helper.TranslateResultFlag.Translate(taskResultSetExtendedResultFlag.ResultData.ResultFlag)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.

                        }
                    }
                    else
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Resources.Timeout), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    }
                }
                else
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Helper.TranslateReaderErrorCode.Translate(taskResultSetExtendedResultFlag.ReaderErrorCode)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                }
            }
        }


        /// <summary>
        /// Bulk variant of the reading loop. It marks BulkReadingRunning, sets up the metadata
        /// flags, repeatedly calls DirectBulkGetEPCsTask with BulkReadingFor, updates the same tag
        /// table, and restores the original flags before clearing BulkReadingRunning.
        /// </summary>
        private async Task SyncBulkGetEPCsTask()
        {
            BulkReadingRunning = true;
            StartBulkTagReadingGlowState = Effects.GlowBehavior.GlowState.OK;

            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructGetExtendedResultFlag> taskResultGetExtendedResultFlag = await ReaderFunctions.GetExtendedResultFlagTask();
            // Same check as the normal loop: the flags are changed only if at least one of the
            // three metadata bits is missing.
            if (taskResultGetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR &&
                !taskResultGetExtendedResultFlag.Timeout &&
                !taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag.HasFlag(tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY))
            {
                // Unlike the normal loop, this sets exactly the three metadata bits, so other bits
                // are cleared for the duration of the run. The restore below brings back the full
                // original value.
                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSetExtendedResultFlag> taskResultSetExtendedResultFlag = await ReaderFunctions.SetExtendedResultFlagTask(tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY);
                if (taskResultSetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResultSetExtendedResultFlag.Timeout)
                    {
                        if (taskResultSetExtendedResultFlag.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY, Resources.Successful), EnumMessageType.Info));

                        }
                        else
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY, Helper.TranslateResultFlag.Translate(taskResultSetExtendedResultFlag.ResultData.ResultFlag)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.

                        }
                    }
                    else
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY, Resources.Timeout), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    }
                }
                else
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY, Helper.TranslateReaderErrorCode.Translate(taskResultSetExtendedResultFlag.ReaderErrorCode)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                }
            }

            // Each pass is one bulk call. Cancellation is checked between calls, so a stop waits
            // for the current call to return.
            while (!_syncGetEPCsCancel)
            {
                // The field is read on every pass, so editing BulkReadingFor during a run changes
                // the argument of the next call.
                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructDirectBulkGetEPCs> taskResultDirectBulkGetEPCs = await ReaderFunctions.DirectBulkGetEPCsTask(_bulkReadingFor);

                if (taskResultDirectBulkGetEPCs.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResultDirectBulkGetEPCs.Timeout)
                    {
                        tResultFlag resultFlag = taskResultDirectBulkGetEPCs.ResultData.ResultFlag;
                        // MORETHANONETAGINFIELD is treated like success, and its EPC list is
                        // processed. Any other result flag ends the run.
                        if (resultFlag == tResultFlag.NOERROR || resultFlag == tResultFlag.MORETHANONETAGINFIELD)
                        {
                            // Same cycle bookkeeping as the normal loop: all rows unread and aged
                            // by one cycle before this call's tags are applied.
                            _readTags.Apply(c => { c.ReadThisCycle = false; c.IncrementCycles(); });
                            foreach (tEPCListEntry tag in taskResultDirectBulkGetEPCs.ResultData.EPCList)
                            {
                                // Rows are matched on EPC plus port, exactly as in the normal
                                // loop, so both modes share and extend the same rows.
                                TagClass readTag = _readTags.FirstOrDefault((TagClass c) => c.EPC.Compare(tag.pEPC) && c.PortAndProperty == tag.ubPort);
                                if (readTag == null)
                                {
                                    readTag = new TagClass(tag.pEPC, tag.ubPort);
                                    readTag.IncrementCycles();

                                    _readTags.Add(readTag);
                                }
                                if (!readTag.ReadThisCycle)
                                {
                                    readTag.ReadThisCycle = true;
                                    readTag.ColorValue = 6;
                                    readTag.LastRead = DateTime.Now;
                                    readTag.RSSI = tag.ubRSSI;
                                    readTag.RSSIDBM = tag.swRSSIdBmValue;
                                    readTag.Timestamp = tag.udwTimestamp;
                                    // Same scaling as the normal loop, written with double
                                    // literals. For example, 915250 becomes 915.25 and a phase of
                                    // 900 becomes 90.0.
                                    readTag.Frequency = (double)tag.udwFrequency / 1000.0;
                                    readTag.TagPhase = tag.uwTagPhase / 10.0;
                                    readTag.IncrementReads();
                                }
                            }
                            // Rows missed by this call lose colour, as in the normal loop.
                            _readTags.Where((TagClass readTag) => !readTag.ReadThisCycle).Apply(c => c.DecrementColorValue());
                        }
                        else
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            // Failure messages include the value sent to the reader, and each sets
                            // the cancel field so the loop stops after this pass.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("DirectBulkGetEPCs({0}): {1}", _bulkReadingFor, Helper.TranslateResultFlag.Translate(taskResultDirectBulkGetEPCs.ResultData.ResultFlag)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            _syncGetEPCsCancel = true;

                        }
                    }
                    else
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("DirectBulkGetEPCs({0}): {1}", _bulkReadingFor, Resources.Timeout), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        _syncGetEPCsCancel = true;

                    }
                }
                else
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("DirectBulkGetEPCs({0}): {1}", _bulkReadingFor, Helper.TranslateReaderErrorCode.Translate(taskResultDirectBulkGetEPCs.ReaderErrorCode)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    _syncGetEPCsCancel = true;

                }
            }

            // Restores the flags read at the start, under the same condition used to change them.
            if (taskResultGetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR &&
                !taskResultGetExtendedResultFlag.Timeout &&
                !taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag.HasFlag(tExtendedResultFlagMask.TAGMETAFLAGS_SELECT | tExtendedResultFlagMask.TAGMETAFLAGS_PHASE | tExtendedResultFlagMask.TAGMETAFLAGS_RFIDFREQUENCY))
            {
                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSetExtendedResultFlag> taskResultSetExtendedResultFlag = await ReaderFunctions.SetExtendedResultFlagTask(taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag);
                if (taskResultSetExtendedResultFlag.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResultSetExtendedResultFlag.Timeout)
                    {
                        if (taskResultSetExtendedResultFlag.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Resources.Successful), EnumMessageType.Info));

                        }
                        else
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Helper.TranslateResultFlag.Translate(taskResultSetExtendedResultFlag.ResultData.ResultFlag)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.

                        }
                    }
                    else
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Resources.Timeout), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    }
                }
                else
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetExtendedResultFlag({0}): {1}", taskResultGetExtendedResultFlag.ResultData.ExtendedResultFlag, Helper.TranslateReaderErrorCode.Translate(taskResultSetExtendedResultFlag.ReaderErrorCode)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                }
            }
            // Cleared only after the restore, so BulkReadingRunning covers the whole run,
            // including flag cleanup.
            BulkReadingRunning = false;
        }

        #region Overrides

        /// <summary>
        /// When a reader is connected, switches it to direct mode and queries the antenna list,
        /// communication standard and profile in that order. Any failure only publishes an error
        /// and the next query still runs. Results are collected in locals and assigned together at
        /// the end. Without a connection, nothing is sent.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            if (GlobalReader.IsConnected)
            {
                List<AntennaPortClass> antennaPorts = new List<AntennaPortClass>();
                CommunicationStandardClass communicationStandard = null;
                string communicationProfile = null;

                IsBusy = true;
                // The mode switch comes first because the following queries and all actions of
                // this tab assume direct mode. Its failure is only reported.
                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSetMode> taskResultSetMode = await ReaderFunctions.SetModeTask(tCommandFunctionMode.direct);
                if (taskResultSetMode.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResultSetMode.Timeout)
                    {
                        if (taskResultSetMode.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetMode({0}): {1}", tCommandFunctionMode.direct, Resources.Successful), EnumMessageType.Info));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        }
                        else
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetMode({0}): {1}", tCommandFunctionMode.direct, Helper.TranslateResultFlag.Translate(taskResultSetMode.ResultData.ResultFlag)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        }
                    }
                    else
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetMode({0}): {1}", tCommandFunctionMode.direct, Resources.Timeout), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    }
                }
                else
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetMode({0}): {1}", tCommandFunctionMode.direct, Helper.TranslateReaderErrorCode.Translate(taskResultSetMode.ReaderErrorCode)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                }

                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructGetAntennaList> taskResultGetAntennaList = await ReaderFunctions.GetAntennaListTask();
                if (taskResultGetAntennaList.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResultGetAntennaList.Timeout)
                    {
                        // Bits 0 to 3 of the mask select ports 1 to 4. For example, mask 0x5
                        // yields ports 1 and 3. Higher bits are ignored.
                        if ((taskResultGetAntennaList.ResultData.AntennaPortMask & 0x1) == 0x1)
                        {
                            antennaPorts.Add(AntennaPortClass.AntennaPort1);
                        }
                        if ((taskResultGetAntennaList.ResultData.AntennaPortMask & 0x2) == 0x2)
                        {
                            antennaPorts.Add(AntennaPortClass.AntennaPort2);
                        }
                        if ((taskResultGetAntennaList.ResultData.AntennaPortMask & 0x4) == 0x4)
                        {
                            antennaPorts.Add(AntennaPortClass.AntennaPort3);
                        }
                        if ((taskResultGetAntennaList.ResultData.AntennaPortMask & 0x8) == 0x8)
                        {
                            antennaPorts.Add(AntennaPortClass.AntennaPort4);
                        }
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetAntennaList: " + Resources.Successful, EnumMessageType.Info));

                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetAntennaList: " + Resources.Timeout, EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetAntennaList: " + Helper.TranslateReaderErrorCode.Translate(taskResultGetAntennaList.ReaderErrorCode), EnumMessageType.Error));
                }

                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructGetCommunicationStandard> taskResultGetCommunicationStandard = await ReaderFunctions.GetCommunicationStandardTask();
                if (taskResultGetCommunicationStandard.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResultGetCommunicationStandard.Timeout)
                    {
                        // Matches the reported standard against the known standards by numeric
                        // value. The result is null if nothing matches or the list itself is null.
                        communicationStandard = GlobalReader.CommunicationStandards?.FirstOrDefault((CommunicationStandardClass c) => (byte)c.Value == (int)taskResultGetCommunicationStandard.ResultData.CommunicationStandard);



                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetCommunicationStandard: " + Resources.Successful, EnumMessageType.Info));

                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetCommunicationStandard: " + Resources.Timeout, EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetCommunicationStandard: " + Helper.TranslateReaderErrorCode.Translate(taskResultGetCommunicationStandard.ReaderErrorCode), EnumMessageType.Error));
                }

                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructGetProfile> taskGetProfile = await ReaderFunctions.GetProfileTask();
                if (taskGetProfile.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskGetProfile.Timeout)
                    {
                        // The profile list is fetched only to find the description of the active
                        // profile number.
                        ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructGetProfileList> taskResultGetProfileList = await ReaderFunctions.GetProfileListTask();
                        if (taskResultGetProfileList.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!taskResultGetProfileList.Timeout)
                            {
                                // Produces "number: description". For example, profile 2 with
                                // description "Fast" gives "2: Fast". SingleOrDefault throws if
                                // the list contains the same profile number more than once.
                                communicationProfile = $"{taskGetProfile.ResultData.ProfileNumber}: {taskResultGetProfileList.ResultData.ProfileList.SingleOrDefault((tProfileListEntry c) => c.ubProfile == taskGetProfile.ResultData.ProfileNumber).sDescription}";
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetProfile: " + Resources.Successful, EnumMessageType.Info));

                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetProfileList: " + Resources.Timeout, EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetProfileList: " + Helper.TranslateReaderErrorCode.Translate(taskResultGetProfileList.ReaderErrorCode), EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetProfile: " + Resources.Timeout, EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetProfile: " + Helper.TranslateReaderErrorCode.Translate(taskGetProfile.ReaderErrorCode), EnumMessageType.Error));
                }

                // Assigned only after all queries, so the bound controls change once. AntennaPort
                // becomes the first reported port, or null if none was reported.
                AntennaPorts = antennaPorts;
                AntennaPort = antennaPorts.FirstOrDefault();
                // Falls back to the first known standard when the reader's standard could not be
                // read or matched.
                CommunicationStandard = communicationStandard ?? GlobalReader.CommunicationStandards?.FirstOrDefault();
                CommunicationProfile = communicationProfile;
                // IsBusy is cleared only inside the connected branch, matching where it was set.
                IsBusy = false;
            }

        }

        /// <summary>
        /// Leaving the tab stops any reading loop, switches the carrier off if it is on, and
        /// returns the reader to normal mode before the base deactivation runs.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {

            // Only raises the cancel flag. It does not wait for a running loop, which may still
            // finish its current reader call while the commands below are sent.
            await Cancel(waitForEnd: false).ConfigureAwait(continueOnCapturedContext: false);


            if (GlobalReader.IsConnected)
            {
                IsBusy = true;

                // Switches the carrier off before leaving direct mode, using the same task as the
                // button, including its status messages.
                if (_carrierOn)
                {
                    await SetCarrierOffTask().ConfigureAwait(continueOnCapturedContext: false);
                }
                // Returns the reader to normal mode whether or not the carrier command succeeded.
                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSetMode> taskResultSetMode = await ReaderFunctions.SetModeTask(tCommandFunctionMode.normal);
                if (taskResultSetMode.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResultSetMode.Timeout)
                    {
                        if (taskResultSetMode.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            // Local carrier state is reset only on a successful mode change, even
                            // though the carrier was already handled above.
                            CarrierOn = false;
                            PowerAntennaPort = Resources.AvailableAfterCarrierOn;
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetMode({0}): {1}", tCommandFunctionMode.normal, Resources.Successful), EnumMessageType.Info));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        }
                        else
                        {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetMode({0}): {1}", tCommandFunctionMode.normal, Helper.TranslateResultFlag.Translate(taskResultSetMode.ResultData.ResultFlag)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        }
                    }
                    else
                    {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetMode({0}): {1}", tCommandFunctionMode.normal, Resources.Timeout), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    }
                }
                else
                {
#pragma warning disable GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(string.Format("SetMode({0}): {1}", tCommandFunctionMode.normal, Helper.TranslateReaderErrorCode.Translate(taskResultSetMode.ReaderErrorCode)), EnumMessageType.Error));
#pragma warning restore GCop305 // Possible SC_STRING_FORMAT_ERROR error. Some of the format specifiers do not have matched argument (they are empty or out of range), formatting will fail.
                }
                IsBusy = false;
            }

            await base.OnDeactivateAsync(close, cancellationToken);
        }


        /// <summary>
        /// Requests a stop of whichever reading loop is running. With waitForEnd it polls every 100
        /// ms until SyncGetEPCsIsBusy goes false, which happens after the loop and its flag restore
        /// finish. Both callers here pass false.
        /// </summary>
        private async Task Cancel(bool waitForEnd)
        {
            if (_syncGetEPCsIsBusy)
            {
                _syncGetEPCsCancel = true;
                while (waitForEnd && _syncGetEPCsIsBusy)
                {
                    await Task.Delay(100);
                }
            }
        }

        #endregion

        /// <summary>
        /// Handles the two messages this tab reacts to; other message types are ignored.
        /// </summary>
        public async Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                // After a disconnect, carrier state and power text are reset locally without
                // contacting the reader, and any reading loop is asked to stop.
                case Caliburn.EnumMessageType.ReaderDisconnected:
                    PowerAntennaPort = Resources.AvailableAfterCarrierOn;
                    CarrierOn = false;
                    await Cancel(waitForEnd: false).ConfigureAwait(continueOnCapturedContext: false);
                    break;
                // The direct mode password only makes the tab visible if the application unlock
                // password has also been entered, or the development flag is set.
                case Caliburn.EnumMessageType.DirectModePasswordEntered:
                    _directModePasswordEntered = true;
                    UpdateShowTab();
                    break;
            }
        }

        #endregion
    }
}
