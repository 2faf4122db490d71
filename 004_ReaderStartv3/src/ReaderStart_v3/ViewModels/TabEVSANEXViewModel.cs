/*
 * Backs a tab for EVSANEX antennas attached to the reader's antenna ports. It finds which ports
 * carry an antenna, reads and writes each antenna's polarization, direction, LED functions, LED
 * switch-off times and jumper cable loss as config-ID parameters, and switches a chosen LED on or
 * off. Each public action method sets IsBusy, awaits a private *Task method that calls the reader
 * functions, then clears IsBusy, and every set is followed by a get of the same group. Each reader
 * call is checked for reader error code, then timeout, then device result flag, publishes a
 * StatusDataClass message and sets a glow state. The selected port in _portAndEVSANEXAntenna is
 * the state every action reads, and aggregator messages refresh visibility, re-enumerate the ports
 * or clear everything on disconnect.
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
using RRU4DotNetEventHandlerClass;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static ReaderFunctionsClass.ReaderFunctions;
using static RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Exported through MEF under the TabViewModelClass contract, so it is composed with the other
    /// tabs of that type; it also receives CaliburnMessageClass messages through IHandle.
    /// </summary>
    [Export(typeof(TabViewModelClass))]
    internal class TabEVSANEXViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        #region Fields

        /// <summary>
        /// Used in both directions: it delivers CaliburnMessageClass messages to HandleAsync and
        /// carries every StatusDataClass result message this class publishes.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Read only by UpdateShowTab, together with _oemSettings, to decide whether the tab is
        /// shown.
        /// </summary>
        private readonly ApplicationSettings _applicationSettings;
        private readonly OEMSettings _oemSettings;

        private bool _isBusy;
        private bool _showTab;
        /// <summary>
        /// The port entry the user has selected, taken from PortAndEVSANEXAntennas. It is null
        /// after a disconnect and briefly during OnActivateAsync, and every action method passes it
        /// to its task.
        /// </summary>
        private PortAndEVSANEXAntennaClass _portAndEVSANEXAntenna;
        /// <summary>
        /// LEDs whose function read back as protocol access, rebuilt on each LED config read and
        /// set to null on disconnect.
        /// </summary>
        private List<LEDClass> _protocolAccessLEDs;
        /// <summary>
        /// The LED that SetLEDOn and SetLEDOff address; it comes from _protocolAccessLEDs.
        /// </summary>
        private LEDClass _protocolAccessLED;
        /// <summary>
        /// Kept non-nullable so a switch-on time can always be sent, while TimeToSwitchOff exposes
        /// it as nullable for the binding.
        /// </summary>
        private ushort _timeToSwitchOff;

        /// <summary>
        /// LED function config IDs indexed as [port - 1][LED index], four ports by four LEDs. Port
        /// 3, LED 2 reads row 2, column 1. Callers must keep the port between 1 and 4 and the LED
        /// index between 0 and 3, the array bounds.
        /// </summary>
        private readonly tConfigId[][] _configIDsKRAILEDFunction = new tConfigId[][]
        {
            new tConfigId[]
            {
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT1_LED1,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT1_LED2,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT1_LED3,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT1_LED4
            },
            new tConfigId[]
            {
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT2_LED1,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT2_LED2,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT2_LED3,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT2_LED4
            },
            new tConfigId[]
            {
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT3_LED1,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT3_LED2,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT3_LED3,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT3_LED4
            },
            new tConfigId[]
            {
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT4_LED1,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT4_LED2,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT4_LED3,
                tConfigId.CID_EVSANEX_LED_FUNCTION_PORT4_LED4
            }
        };

        /// <summary>
        /// Same [port - 1][LED index] layout as _configIDsKRAILEDFunction, holding the switch-off
        /// time parameter of each LED.
        /// </summary>
        private readonly tConfigId[][] _configIDsKRAILEDTimeToSwitchOff = new tConfigId[][]
        {
            new tConfigId[]
            {
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT1_LED1,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT1_LED2,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT1_LED3,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT1_LED4
            },
            new tConfigId[]
            {
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT2_LED1,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT2_LED2,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT2_LED3,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT2_LED4
            },
            new tConfigId[]
            {
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT3_LED1,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT3_LED2,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT3_LED3,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT3_LED4
            },
            new tConfigId[]
            {
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT4_LED1,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT4_LED2,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT4_LED3,
                tConfigId.CID_EVSANEX_LED_TIME_TO_SWITCH_OFF_PORT4_LED4
            }
        };

        /// <summary>
        /// One antenna property config ID per port, indexed by Port - 1. The polarization tasks and
        /// the direction tasks both read and write this same parameter.
        /// </summary>
        private readonly tConfigId[] _configIDsEVSANEXAntennaProperty = new tConfigId[]
        {
            tConfigId.CID_EVSANEX_ANTENNA_PROPERTY_PORT1,
            tConfigId.CID_EVSANEX_ANTENNA_PROPERTY_PORT2,
            tConfigId.CID_EVSANEX_ANTENNA_PROPERTY_PORT3,
            tConfigId.CID_EVSANEX_ANTENNA_PROPERTY_PORT4
        };

        /// <summary>
        /// Jumper cable loss config ID per port, indexed by Port - 1.
        /// </summary>
        private readonly tConfigId[] _configIDsEVSANEXJumpercableCableLoss = new tConfigId[]
        {
            tConfigId.CID_EVSANEX_JUMPERCABLE_CABLE_LOSS_PORT1,
            tConfigId.CID_EVSANEX_JUMPERCABLE_CABLE_LOSS_PORT2,
            tConfigId.CID_EVSANEX_JUMPERCABLE_CABLE_LOSS_PORT3,
            tConfigId.CID_EVSANEX_JUMPERCABLE_CABLE_LOSS_PORT4

        };

        #endregion

        #region Constructors

        /// <summary>
        /// Built by MEF with its dependencies. SubscribeOnUIThread has the aggregator call
        /// HandleAsync on the UI thread.
        /// </summary>
        [ImportingConstructor]
        public TabEVSANEXViewModel(IEventAggregator eventAggregator, ApplicationSettings applicationSettings, OEMSettings oemSettings, IGlobalReader globalReader)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.SubscribeOnUIThread(this);

            _applicationSettings = applicationSettings;
            _oemSettings = oemSettings;

            GlobalReader = globalReader;

            // Sets the initial ShowTab from the current settings. HandleAsync repeats this when
            // the unlock password is entered.
            UpdateShowTab();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Supplies the connection state and the number of antenna ports used by OnActivateAsync,
        /// the PortAndEVSANEXAntenna setter and UpdatePortAndEVSANEXAntennasTask.
        /// </summary>
        public IGlobalReader GlobalReader { get; }

        public override string Abbreviation { get; set; } = Resources.AbbreviationEVSANEX;

        /// <summary>
        /// The header text is fixed, and the empty setter drops any value assigned to it.
        /// </summary>
        public override string DisplayName
        {
            get => "©EVSANEX";
            set { }
        }

        /// <summary>
        /// Raises a change notification only on a real change. It is also written after
        /// ConfigureAwait(false) awaits and inside Task.Run, so it can be set from a thread-pool
        /// thread.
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
        public override bool ShowTab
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
        /// <summary>
        /// Five fixed entries: index 0 is the all-ports entry and indexes 1 to 4 are ports 1 to 4.
        /// UpdatePortAndEVSANEXAntennasTask relies on each index being the port number, and the
        /// list itself is never replaced.
        /// </summary>
        public List<PortAndEVSANEXAntennaClass> PortAndEVSANEXAntennas { get; } = new()
        {
            new(AntennaPortClass.AntennaPortAll),
            new(AntennaPortClass.AntennaPort1),
            new(AntennaPortClass.AntennaPort2),
            new(AntennaPortClass.AntennaPort3),
            new(AntennaPortClass.AntennaPort4)
        };
        /// <summary>
        /// Compares by port value, not by reference, so selecting the same port again does nothing,
        /// and null to null counts as equal. On a real change with the reader connected, the port's
        /// properties load on the thread pool without being awaited. The setter returns at once, so
        /// the guard notifications below are raised before that load finishes.
        /// </summary>
        public PortAndEVSANEXAntennaClass PortAndEVSANEXAntenna
        {
            get => _portAndEVSANEXAntenna;
            set
            {
                if (_portAndEVSANEXAntenna?.AntennaPort.Value != value?.AntennaPort.Value)
                {
                    _portAndEVSANEXAntenna = value;
                    if (GlobalReader.IsConnected)
                    {
                        // The lambda reads _portAndEVSANEXAntenna when it runs, not when it is
                        // queued. For a null or all-ports selection,
                        // GetEVSANEXAntennaPropertiesTask returns without calling the reader.
                        Task.Run(async () =>
                        {
                            IsBusy = true;
                            await GetEVSANEXAntennaPropertiesTask(_portAndEVSANEXAntenna);
                            IsBusy = false;
                        });
                    }
                    // Every Can* guard depends on the selection, so all of them are re-evaluated
                    // here.
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanInitializePort);
                    NotifyOfPropertyChange(() => CanGetPortInfo);
                    NotifyOfPropertyChange(() => CanGetEVSANEXAntennaPolarization);
                    NotifyOfPropertyChange(() => CanSetEVSANEXAntennaPolarization);
                    NotifyOfPropertyChange(() => CanGetEVSANEXAntennaLEDConfig);
                    NotifyOfPropertyChange(() => CanSetEVSANEXAntennaLEDConfig);
                    NotifyOfPropertyChange(() => CanGetEVSANEXAntennaDirection);
                    NotifyOfPropertyChange(() => CanSetEVSANEXAntennaDirection);
                    NotifyOfPropertyChange(() => CanSetLEDOn);
                    NotifyOfPropertyChange(() => CanSetLEDOff);
                    NotifyOfPropertyChange(() => CanGetJumperCableAttenuation);
                    NotifyOfPropertyChange(() => CanSetJumperCableAttenuation);
                }
            }
        }
        /// <summary>
        /// Uses reference comparison. The LED guards are notified because they also require a
        /// selected LED.
        /// </summary>
        public LEDClass ProtocolAccessLED
        {
            get => _protocolAccessLED;
            set
            {
                if (_protocolAccessLED != value)
                {
                    _protocolAccessLED = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanSetLEDOn);
                    NotifyOfPropertyChange(() => CanSetLEDOff);
                }
            }
        }
        /// <summary>
        /// Always notifies, even when the same list is assigned, because
        /// GetEVSANEXAntennaLEDConfigTask builds a new list on every read.
        /// </summary>
        public List<LEDClass> ProtocolAccessLEDs
        {
            get => _protocolAccessLEDs;
            set
            {
                _protocolAccessLEDs = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// A null from the binding is stored as 0, so clearing the input sends 0 with the next
        /// SetLEDOn, and reading it back gives 0, not null.
        /// </summary>
        public ushort? TimeToSwitchOff
        {
            get => _timeToSwitchOff;
            set
            {
                var time = value ?? 0;
                if (_timeToSwitchOff != time)
                {
                    _timeToSwitchOff = time;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Allowed for any selection, including the all-ports entry, which InitializePortTask
        /// handles by re-enumerating every port.
        /// </summary>
        public bool CanInitializePort
        {
            get =>
                _portAndEVSANEXAntenna != null;
        }

        /// <summary>
        /// Needs a single port, not the all-ports entry, whose antenna was detected; a port with no
        /// detected antenna has a null EVSANEXAntenna.
        /// </summary>
        public bool CanGetPortInfo
        {
            get =>
                _portAndEVSANEXAntenna != null &&
                _portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll &&
                _portAndEVSANEXAntenna?.EVSANEXAntenna != null;
        }

        /// <summary>
        /// The polarization, LED config, direction and jumper cable guards use the same
        /// single-port-with-antenna rule. None of them checks whether the antenna reports that
        /// capability.
        /// </summary>
        public bool CanGetEVSANEXAntennaPolarization
        {
            get =>
                _portAndEVSANEXAntenna != null &&
                _portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll &&
                _portAndEVSANEXAntenna?.EVSANEXAntenna != null;
        }

        public bool CanSetEVSANEXAntennaPolarization
        {
            get =>
                _portAndEVSANEXAntenna != null &&
                _portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll &&
                _portAndEVSANEXAntenna?.EVSANEXAntenna != null;
        }

        public bool CanGetEVSANEXAntennaLEDConfig
        {
            get =>
                _portAndEVSANEXAntenna != null &&
                _portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll &&
                _portAndEVSANEXAntenna?.EVSANEXAntenna != null;
        }

        public bool CanSetEVSANEXAntennaLEDConfig
        {
            get =>
                _portAndEVSANEXAntenna != null &&
                _portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll &&
                _portAndEVSANEXAntenna?.EVSANEXAntenna != null;
        }

        public bool CanGetEVSANEXAntennaDirection
        {
            get =>
                _portAndEVSANEXAntenna != null &&
                _portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll &&
                _portAndEVSANEXAntenna?.EVSANEXAntenna != null;
        }

        public bool CanSetEVSANEXAntennaDirection
        {
            get =>
                _portAndEVSANEXAntenna != null &&
                _portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll &&
                _portAndEVSANEXAntenna?.EVSANEXAntenna != null;
        }

        /// <summary>
        /// Also needs a selected protocol access LED, which exists only after an LED config read
        /// found at least one LED with that function.
        /// </summary>
        public bool CanSetLEDOn
        {
            get =>
                _portAndEVSANEXAntenna != null &&
                _portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll &&
                _portAndEVSANEXAntenna?.EVSANEXAntenna != null &&
                _protocolAccessLED != null;
        }

        /// <summary>
        /// Same rule as CanSetLEDOn; both end in SetLEDOnOffTask and differ only in the time sent.
        /// </summary>
        public bool CanSetLEDOff
        {
            get =>
                _portAndEVSANEXAntenna != null &&
                _portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll &&
                _portAndEVSANEXAntenna?.EVSANEXAntenna != null &&
                _protocolAccessLED != null;
        }

        /// <summary>
        /// Unlike GetEVSANEXAntennaPropertiesTask, which reads the cable loss only for cascadable
        /// antennas, this guard lets any detected antenna through.
        /// </summary>
        public bool CanGetJumperCableAttenuation
        {
            get =>
                _portAndEVSANEXAntenna != null &&
                _portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll &&
                _portAndEVSANEXAntenna?.EVSANEXAntenna != null;
        }

        public bool CanSetJumperCableAttenuation
        {
            get =>
                _portAndEVSANEXAntenna != null &&
                _portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll &&
                _portAndEVSANEXAntenna?.EVSANEXAntenna != null;
        }

        #endregion

        #region Binding Properties

        /// <summary>
        /// Drives the GlowBehavior feedback of the initialize action and is set to OK or Error by
        /// InitializePortTask. Like the other glow properties, it notifies on every assignment,
        /// even when the same state is assigned twice in a row.
        /// </summary>
        public GlowBehavior.GlowState InitializePortGlowState
        {
            get => _initializePortGlowState;
            set
            {
                _initializePortGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _initializePortGlowState;

        /// <summary>
        /// Set only to OK, by GetEVSANEXAntennaPropertiesTask, once the supported property groups
        /// have been read, whatever their individual results.
        /// </summary>
        public GlowBehavior.GlowState GetPortInfoGlowState
        {
            get => _getPortInfoGlowState;
            set
            {
                _getPortInfoGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _getPortInfoGlowState;

        /// <summary>
        /// Written by GetEVSANEXAntennaPolarizationTask: OK after a successful read, otherwise
        /// Error.
        /// </summary>
        public GlowBehavior.GlowState GetEVSANEXAntennaPolarizationGlowState
        {
            get => _getEVSANEXAntennaPolarizationGlowState;
            set
            {
                _getEVSANEXAntennaPolarizationGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _getEVSANEXAntennaPolarizationGlowState;

        /// <summary>
        /// Written by SetEVSANEXAntennaPolarizationTask; it reflects the write, not the read that
        /// follows it.
        /// </summary>
        public GlowBehavior.GlowState SetEVSANEXAntennaPolarizationGlowState
        {
            get => _setEVSANEXAntennaPolarizationGlowState;
            set
            {
                _setEVSANEXAntennaPolarizationGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _setEVSANEXAntennaPolarizationGlowState;

        /// <summary>
        /// One state for the whole LED read: Error if any of the function or time reads of any LED
        /// failed.
        /// </summary>
        public GlowBehavior.GlowState GetEVSANEXAntennaLEDConfigGlowState
        {
            get => _getEVSANEXAntennaLEDConfigGlowState;
            set
            {
                _getEVSANEXAntennaLEDConfigGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _getEVSANEXAntennaLEDConfigGlowState;

        /// <summary>
        /// One state for the whole LED write: Error if any function or time write failed, in which
        /// case the parameter set is not saved either.
        /// </summary>
        public GlowBehavior.GlowState SetEVSANEXAntennaLEDConfigGlowState
        {
            get => _setEVSANEXAntennaLEDConfigGlowState;
            set
            {
                _setEVSANEXAntennaLEDConfigGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _setEVSANEXAntennaLEDConfigGlowState;

        /// <summary>
        /// Written by GetEVSANEXAntennaDirectionTask after each read.
        /// </summary>
        public GlowBehavior.GlowState GetEVSANEXAntennaDirectionGlowState
        {
            get => _getEVSANEXAntennaDirectionGlowState;
            set
            {
                _getEVSANEXAntennaDirectionGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _getEVSANEXAntennaDirectionGlowState;

        /// <summary>
        /// Written by SetEVSANEXAntennaDirectionTask; it reflects the write only.
        /// </summary>
        public GlowBehavior.GlowState SetEVSANEXAntennaDirectionGlowState
        {
            get => _setEVSANEXAntennaDirectionGlowState;
            set
            {
                _setEVSANEXAntennaDirectionGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _setEVSANEXAntennaDirectionGlowState;

        /// <summary>
        /// SetLEDOnOffTask writes this state for both switching on and switching off.
        /// </summary>
        public GlowBehavior.GlowState SetLEDOnGlowState
        {
            get => _setLEDOnGlowState;
            set
            {
                _setLEDOnGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _setLEDOnGlowState;

        public GlowBehavior.GlowState SetLEDOffGlowState
        {
            get => _setLEDOffGlowState;
            set
            {
                _setLEDOffGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _setLEDOffGlowState;

        /// <summary>
        /// Written by GetEVSANEXAntennaJumperCableLossTask after each read.
        /// </summary>
        public GlowBehavior.GlowState GetJumperCableAttenuationGlowState
        {
            get => _getJumperCableAttenuationGlowState;
            set
            {
                _getJumperCableAttenuationGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _getJumperCableAttenuationGlowState;

        /// <summary>
        /// Written by SetEVSANEXAntennaJumperCableLossTask; it reflects the write only.
        /// </summary>
        public GlowBehavior.GlowState SetJumperCableAttenuationGlowState
        {
            get => _setJumperCableAttenuationGlowState;
            set
            {
                _setJumperCableAttenuationGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _setJumperCableAttenuationGlowState;

        public GlowBehavior.GlowState ProtocolAccessLEDsGlowState
        {
            get => _protocolAccessLEDsGlowState;
            set
            {
                _protocolAccessLEDsGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        private GlowBehavior.GlowState _protocolAccessLEDsGlowState;

        #endregion

        #region Methods

        /// <summary>
        /// Properties are read again only after a successful initialize, so a failed one leaves the
        /// antenna cleared and the old values in place. With the all-ports entry selected, the
        /// second call returns at once because that entry has no properties of its own. The
        /// continuations after ConfigureAwait(false) can run on a thread-pool thread.
        /// </summary>
        public async void InitializePort()
        {
            IsBusy = true;
            var ok = await InitializePortTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            if (ok)
            {
                await GetEVSANEXAntennaPropertiesTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Reads again only the property groups the detected antenna reports. It does not detect
        /// the antenna again; InitializePort does that.
        /// </summary>
        public async void GetPortInfo()
        {
            IsBusy = true;
            await GetEVSANEXAntennaPropertiesTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            IsBusy = false;
        }

        public async void GetEVSANEXAntennaPolarization()
        {
            IsBusy = true;
            await GetEVSANEXAntennaPolarizationTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            IsBusy = false;
        }

        /// <summary>
        /// Reading back after the write shows what the device now holds. The read runs even when
        /// the write failed, and if that read also fails the checkboxes are reset to all false.
        /// </summary>
        public async void SetEVSANEXAntennaPolarization()
        {
            IsBusy = true;
            await SetEVSANEXAntennaPolarizationTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            await GetEVSANEXAntennaPolarizationTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            IsBusy = false;
        }

        public async void GetEVSANEXAntennaLEDConfig()
        {
            IsBusy = true;
            await GetEVSANEXAntennaLEDConfigTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            IsBusy = false;
        }

        /// <summary>
        /// The read after the write rebuilds the LED list and ProtocolAccessLEDs, so a function
        /// changed to or from protocol access appears in the LED selection at once.
        /// </summary>
        public async void SetEVSANEXAntennaLEDConfig()
        {
            IsBusy = true;
            await SetEVSANEXAntennaLEDConfigTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            await GetEVSANEXAntennaLEDConfigTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            IsBusy = false;
        }

        public async void GetEVSANEXAntennaDirection()
        {
            IsBusy = true;
            await GetEVSANEXAntennaDirectionTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            IsBusy = false;
        }

        /// <summary>
        /// Same write-then-read order as SetEVSANEXAntennaPolarization, against the same antenna
        /// property parameter.
        /// </summary>
        public async void SetEVSANEXAntennaDirection()
        {
            IsBusy = true;
            await SetEVSANEXAntennaDirectionTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            await GetEVSANEXAntennaDirectionTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            IsBusy = false;
        }

        /// <summary>
        /// Sends the current TimeToSwitchOff value as the LED's on time.
        /// </summary>
        public async void SetLEDOn()
        {
            IsBusy = true;
            await SetLEDOnOffTask(_portAndEVSANEXAntenna, true).ConfigureAwait(false);
            IsBusy = false;
        }

        /// <summary>
        /// Sends a time of 0, the value SetLEDOnOffTask uses for switching off.
        /// </summary>
        public async void SetLEDOff()
        {
            IsBusy = true;
            await SetLEDOnOffTask(_portAndEVSANEXAntenna, false).ConfigureAwait(false);
            IsBusy = false;
        }

        public async void GetJumperCableAttenuation()
        {
            IsBusy = true;
            await GetEVSANEXAntennaJumperCableLossTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            IsBusy = false;
        }

        /// <summary>
        /// The read after the write shows the value after encoding and clamping. For example, 2.6
        /// is written as raw 10 and reads back as 2.5.
        /// </summary>
        public async void SetJumperCableAttenuation()
        {
            IsBusy = true;
            await SetEVSANEXAntennaJumperCableLossTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            await GetEVSANEXAntennaJumperCableLossTask(_portAndEVSANEXAntenna).ConfigureAwait(false);
            IsBusy = false;
        }

        /// <summary>
        /// Copies the function and switch-off time of LED ledNumber into every other LED of the
        /// local config only; nothing is sent to the reader until SetEVSANEXAntennaLEDConfig. With
        /// four LEDs and ledNumber 0, indexes 1, 2 and 3 take LED 1's settings. ledNumber must be a
        /// valid index into LEDConfig.
        /// </summary>
        public void ApplyLEDConfigToAll(byte ledNumber)
        {
            if (_portAndEVSANEXAntenna?.EVSANEXAntenna?.LEDConfig != null)
            {
                for (var index = 0; index < _portAndEVSANEXAntenna.EVSANEXAntenna.LEDConfig.Count; index++)
                {
                    if (index != ledNumber)
                    {
                        // The Function value is assigned as is, so every LED ends up holding the
                        // same value that LED ledNumber holds.
                        _portAndEVSANEXAntenna.EVSANEXAntenna.LEDConfig[index].Function = _portAndEVSANEXAntenna.EVSANEXAntenna.LEDConfig[ledNumber].Function;
                        _portAndEVSANEXAntenna.EVSANEXAntenna.LEDConfig[index].TimeToSwitchOff = _portAndEVSANEXAntenna.EVSANEXAntenna.LEDConfig[ledNumber].TimeToSwitchOff;
                    }
                }
            }
        }

        #endregion

        #region System.Object

        /// <summary>
        /// Runs on each activation of the tab. With a connected reader it detects the antennas
        /// again and restores the previous port selection; when nothing was selected before, the
        /// all-ports entry is selected.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken).ConfigureAwait(false);

            if (GlobalReader.IsConnected)
            {
                // The port value is saved before the selection is cleared, so the same entry can
                // be found again after enumeration.
                var port = _portAndEVSANEXAntenna?.AntennaPort.Value ?? AntennaPortClass.EnumAntennaPort.AntennaPortAll;
                IsBusy = true;
                // Clearing first makes the later assignment a real change, because the setter
                // compares port values. Without it, reselecting the same port would not trigger
                // the background property load.
                PortAndEVSANEXAntenna = null;
                await UpdatePortAndEVSANEXAntennasTask().ConfigureAwait(false);
                // All five port values exist in the list, so this finds an entry. Assigning it
                // starts the setter's background load of that port's properties.
                PortAndEVSANEXAntenna = PortAndEVSANEXAntennas.FirstOrDefault(c => c.AntennaPort.Value == port);
                IsBusy = false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the development flag alone shows the tab; otherwise
        /// both the unlock password and the OEM flag are needed.
        /// </summary>
        private void UpdateShowTab() =>
            ShowTab = GlobalDevelopment.DevelopmentTrue || _applicationSettings.UnlockPasswordEntered && _oemSettings.ShowTabEVSANEX;

        /// <summary>
        /// Returns true only when the reader reports no error, no timeout and a NOERROR result
        /// flag, tested in that order; ResultData is read only after the first two pass. On any
        /// failure the entry's antenna is set to null, which makes the single-port guards false for
        /// it. A successful initialize still counts as success when the following detection finds
        /// no antenna.
        /// </summary>
        private async Task<bool> InitializePortTask(PortAndEVSANEXAntennaClass portAndEVSANEXAntenna)
        {
            var result = false;
            if (portAndEVSANEXAntenna != null)
            {
                // For the all-ports entry, this sends whatever number that entry's
                // AntennaPort.Port holds.
                var taskResult = await EVSANEXInitializePortTask((byte)portAndEVSANEXAntenna.AntennaPort.Port).ConfigureAwait(false);
                if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (taskResult.Timeout == false)
                    {
                        if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            // Initializing all ports is followed by detecting every port again; a
                            // single port only detects its own antenna again.
                            if (portAndEVSANEXAntenna.AntennaPort.Value == AntennaPortClass.EnumAntennaPort.AntennaPortAll)
                            {
                                await UpdatePortAndEVSANEXAntennasTask().ConfigureAwait(false);
                            }
                            else
                            {
                                portAndEVSANEXAntenna.EVSANEXAntenna = await GetEVSANEXAntennaTask(portAndEVSANEXAntenna.AntennaPort.Value).ConfigureAwait(false);
                            }
                            // The message names the CRRU4 method by nameof, followed by the port
                            // number and the outcome.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.EVSANEXInitializePort)}({portAndEVSANEXAntenna.AntennaPort.Port}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                            InitializePortGlowState = GlowBehavior.GlowState.OK;
                            result = true;
                        }
                        else
                        {
                            // A device-side failure drops the antenna object, so the port shows as
                            // having no detected antenna until it is initialized or detected
                            // again.
                            portAndEVSANEXAntenna.EVSANEXAntenna = null;

                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.EVSANEXInitializePort)}({portAndEVSANEXAntenna.AntennaPort.Port}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                            InitializePortGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        portAndEVSANEXAntenna.EVSANEXAntenna = null;

                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.EVSANEXInitializePort)}({portAndEVSANEXAntenna.AntennaPort.Port}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                        InitializePortGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    portAndEVSANEXAntenna.EVSANEXAntenna = null;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.EVSANEXInitializePort)}({portAndEVSANEXAntenna.AntennaPort.Port}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                    InitializePortGlowState = GlowBehavior.GlowState.Error;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null for the all-ports entry or when the port-info call fails in any way; only
        /// success publishes a status message, so a port without an antenna fails silently. The new
        /// antenna object is built from the reported antenna ID and count.
        /// </summary>
        private async Task<EVSANEXAntennaClass> GetEVSANEXAntennaTask(AntennaPortClass.EnumAntennaPort antennaPort)
        {
            EVSANEXAntennaClass evsanexAntenna = null;

            if (antennaPort != AntennaPortClass.EnumAntennaPort.AntennaPortAll)
            {
                // The port enum value itself is cast to the byte sent as the port number.
                var taskResult = await EVSANEXGetPortInfoTask((byte)antennaPort).ConfigureAwait(false);
                if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR &&
                    taskResult.Timeout == false &&
                    taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.EVSANEXGetPortInfo)}({antennaPort}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                    evsanexAntenna = new(taskResult.ResultData.AntennaId, taskResult.ResultData.AntennaCount);
                }
            }
            return evsanexAntenna;
        }

        /// <summary>
        /// Index 0, the all-ports entry, is skipped. Ports 1 to NumberOfAntennaPorts are made
        /// visible and probed one after another, and the rest are collapsed and cleared. On a
        /// reader with two ports, entries 1 and 2 are probed and entries 3 and 4 are hidden.
        /// NumberOfAntennaPorts must not exceed 4, the last list index.
        /// </summary>
        private async Task UpdatePortAndEVSANEXAntennasTask()
        {
            byte index = 1;
            for (; index <= GlobalReader.NumberOfAntennaPorts; index++)
            {
                PortAndEVSANEXAntennas[index].Visibility = Visibility.Visible;
                PortAndEVSANEXAntennas[index].EVSANEXAntenna = await GetEVSANEXAntennaTask(PortAndEVSANEXAntennas[index].AntennaPort.Value).ConfigureAwait(false);
            }
            // Continues from where the first loop stopped, because index is declared outside both
            // loops.
            for (; index < PortAndEVSANEXAntennas.Count; index++)
            {
                PortAndEVSANEXAntennas[index].Visibility = Visibility.Collapsed;
                PortAndEVSANEXAntennas[index].EVSANEXAntenna = null;
            }
        }

        /// <summary>
        /// Does nothing for a null entry, a port with no antenna, or the all-ports entry. Otherwise
        /// it reads only the groups the antenna reports, in a fixed order: LEDs, polarization,
        /// direction, then jumper cable loss for cascadable antennas. The port-info glow is set to
        /// OK even if some reads failed, because each read sets its own glow state.
        /// </summary>
        private async Task GetEVSANEXAntennaPropertiesTask(PortAndEVSANEXAntennaClass portAndEVSANEXAntenna)
        {
            if (portAndEVSANEXAntenna?.EVSANEXAntenna != null && portAndEVSANEXAntenna.AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll)
            {
                if (portAndEVSANEXAntenna.EVSANEXAntenna.LEDable)
                {
                    await GetEVSANEXAntennaLEDConfigTask(portAndEVSANEXAntenna).ConfigureAwait(false);
                }
                if (portAndEVSANEXAntenna.EVSANEXAntenna.Polarizationable)
                {
                    await GetEVSANEXAntennaPolarizationTask(portAndEVSANEXAntenna).ConfigureAwait(false);
                }
                if (portAndEVSANEXAntenna.EVSANEXAntenna.Directionable)
                {
                    await GetEVSANEXAntennaDirectionTask(portAndEVSANEXAntenna).ConfigureAwait(false);
                }
                if (portAndEVSANEXAntenna.EVSANEXAntenna.Cascadable)
                {
                    await GetEVSANEXAntennaJumperCableLossTask(portAndEVSANEXAntenna).ConfigureAwait(false);
                }
                GetPortInfoGlowState = GlowBehavior.GlowState.OK;
            }
        }

        /// <summary>
        /// Reads the port's antenna property parameter and decodes it as polarization flags. All
        /// four flags start false and are written back whatever the outcome, so a failed read
        /// leaves every polarization checkbox cleared.
        /// </summary>
        private async Task GetEVSANEXAntennaPolarizationTask(PortAndEVSANEXAntennaClass portAndEVSANEXAntenna)
        {
            if (portAndEVSANEXAntenna?.EVSANEXAntenna?.Polarization != null)
            {
                var rhcp = false;
                var lhcp = false;
                var hp = false;
                var vp = false;
                // The guards and GetEVSANEXAntennaPropertiesTask keep the all-ports entry away, so
                // Port - 1 selects index 0 to 3.
                var configID = _configIDsEVSANEXAntennaProperty[portAndEVSANEXAntenna.AntennaPort.Port - 1];
                var taskResult = await GetParameterByConfigIDTask(configID).ConfigureAwait(false);
                if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (taskResult.Timeout == false)
                    {
                        if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            // The raw parameter value is cast directly to the flags enum, and each
                            // flag is tested on its own with HasFlag.
                            var evsanexPolarization = (EVSANEXAntennaClass.EnumEVSANEXPolarization)taskResult.ResultData.Value;
                            rhcp = evsanexPolarization.HasFlag(EVSANEXAntennaClass.EnumEVSANEXPolarization.RightHandCircular);
                            lhcp = evsanexPolarization.HasFlag(EVSANEXAntennaClass.EnumEVSANEXPolarization.LeftHandCircular);
                            hp = evsanexPolarization.HasFlag(EVSANEXAntennaClass.EnumEVSANEXPolarization.Horizontal);
                            vp = evsanexPolarization.HasFlag(EVSANEXAntennaClass.EnumEVSANEXPolarization.Vertical);
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                            GetEVSANEXAntennaPolarizationGlowState = GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                            GetEVSANEXAntennaPolarizationGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                        GetEVSANEXAntennaPolarizationGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                    GetEVSANEXAntennaPolarizationGlowState = GlowBehavior.GlowState.Error;
                }

                // These assignments run after every branch, which is why failures write false.
                portAndEVSANEXAntenna.EVSANEXAntenna.Polarization.RHCP = rhcp;
                portAndEVSANEXAntenna.EVSANEXAntenna.Polarization.LHCP = lhcp;
                portAndEVSANEXAntenna.EVSANEXAntenna.Polarization.HP = hp;
                portAndEVSANEXAntenna.EVSANEXAntenna.Polarization.VP = vp;
            }
        }

        /// <summary>
        /// Builds a bit mask from the four flags: RHCP 0x01, LHCP 0x02, HP 0x04, VP 0x08. For
        /// example, RHCP plus VP gives 0x09. Only a fully successful write is followed by saving
        /// the active parameter set.
        /// </summary>
        private async Task SetEVSANEXAntennaPolarizationTask(PortAndEVSANEXAntennaClass portAndEVSANEXAntenna)
        {
            if (portAndEVSANEXAntenna?.EVSANEXAntenna?.Polarization != null)
            {
                uint value = 0;
                var configID = _configIDsEVSANEXAntennaProperty[portAndEVSANEXAntenna.AntennaPort.Port - 1];
                if (portAndEVSANEXAntenna.EVSANEXAntenna.Polarization.RHCP)
                {
                    value |= 0x01;
                }
                if (portAndEVSANEXAntenna.EVSANEXAntenna.Polarization.LHCP)
                {
                    value |= 0x02;
                }
                if (portAndEVSANEXAntenna.EVSANEXAntenna.Polarization.HP)
                {
                    value |= 0x04;
                }
                if (portAndEVSANEXAntenna.EVSANEXAntenna.Polarization.VP)
                {
                    value |= 0x08;
                }
                var taskResult = await SetParameterByConfigIDTask(configID, value).ConfigureAwait(false);
                if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (taskResult.Timeout == false)
                    {
                        if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                            SetEVSANEXAntennaPolarizationGlowState = GlowBehavior.GlowState.OK;
                            // Saving runs only after a successful write, so a rejected value never
                            // reaches the saved set.
                            await SaveActiveParameterSetTask().ConfigureAwait(false);
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                            SetEVSANEXAntennaPolarizationGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                        SetEVSANEXAntennaPolarizationGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                    SetEVSANEXAntennaPolarizationGlowState = GlowBehavior.GlowState.Error;
                }
            }
        }

        /// <summary>
        /// For each LED index in the current config, reads the function parameter and then the
        /// switch-off time parameter, builds a new config object and puts it in the antenna's list.
        /// LEDs whose function is protocol access are collected for the LED selection. A null
        /// LEDConfig still replaces ProtocolAccessLEDs with an empty list and sets the glow to OK,
        /// because ok stays true.
        /// </summary>
        private async Task GetEVSANEXAntennaLEDConfigTask(PortAndEVSANEXAntennaClass portAndEVSANEXAntenna)
        {
            var ok = true;
            var protocolAccessLEDs = new List<LEDClass>();
            if (portAndEVSANEXAntenna?.EVSANEXAntenna?.LEDConfig != null)
            {
                ResultClass<StructGetParameterByConfigID> taskResult;
                for (var index = 0; index < portAndEVSANEXAntenna.EVSANEXAntenna.LEDConfig.Count; index++)
                {
                    // Row Port - 1, column index; a port with more than four LEDs in its config
                    // would go past the column bounds.
                    var configID = _configIDsKRAILEDFunction[portAndEVSANEXAntenna.AntennaPort.Port - 1][index];
                    // A new object for each LED, so a failed read leaves that field at its default
                    // rather than keeping the old value.
                    var evsanexLEDConfig = new EVSANEXAntennaLEDConfigClass();
                    taskResult = await GetParameterByConfigIDTask(configID).ConfigureAwait(false);
                    if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (taskResult.Timeout == false)
                        {
                            if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                            {
                                // Both sides are cast to byte before comparing, so only the low
                                // byte of the read value takes part. When no known function
                                // matches, Function stays null.
                                evsanexLEDConfig.Function = EVSANEXAntennaLEDFunctionClass.KRAILEDFunctions.FirstOrDefault(c => (byte)c.Value == (byte)taskResult.ResultData.Value);
                                if (evsanexLEDConfig.Function == EVSANEXAntennaLEDFunctionClass.KRAILEDFunctionProtocolAccess)
                                {
                                    // The display name counts from 1 and the stored value from 0.
                                    // If LEDs 2 and 4 have protocol access, the list holds "LED 2"
                                    // with 1 and "LED 4" with 3.
                                    protocolAccessLEDs.Add(new($"{Resources.LED} {index + 1}", index, false));
                                }
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        ok = false;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                    }
                    // The time read runs even when the function read for the same LED failed.
                    configID = _configIDsKRAILEDTimeToSwitchOff[portAndEVSANEXAntenna.AntennaPort.Port - 1][index];
                    taskResult = await GetParameterByConfigIDTask(configID).ConfigureAwait(false);
                    if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (taskResult.Timeout == false)
                        {
                            if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                            {
                                // Clamped before narrowing to ushort, so a raw 70000 becomes 65535
                                // instead of wrapping.
                                evsanexLEDConfig.TimeToSwitchOff = (ushort)Math.Min(taskResult.ResultData.Value, ushort.MaxValue);
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        ok = false;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                    }
                    // Each entry is replaced even when a read failed, so the model always matches
                    // the latest attempt.
                    portAndEVSANEXAntenna.EVSANEXAntenna.LEDConfig[index] = evsanexLEDConfig;
                }
            }

            // Replacing the list and then selecting its first item leaves ProtocolAccessLED null
            // when no LED has protocol access, which turns off both LED guards.
            ProtocolAccessLEDs = protocolAccessLEDs;
            ProtocolAccessLED = ProtocolAccessLEDs.FirstOrDefault();

            GetEVSANEXAntennaLEDConfigGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        /// <summary>
        /// For each LED, writes the function if one is chosen and then always writes the switch-off
        /// time. Any failed write makes ok false, sets the Error glow and skips saving the
        /// parameter set. Nothing is written, and the glow is left unchanged, when the antenna has
        /// no LED config.
        /// </summary>
        private async Task SetEVSANEXAntennaLEDConfigTask(PortAndEVSANEXAntennaClass portAndEVSANEXAntenna)
        {
            if (portAndEVSANEXAntenna?.EVSANEXAntenna?.LEDConfig != null)
            {
                var ok = true;
                for (var index = 0; index < portAndEVSANEXAntenna.EVSANEXAntenna.LEDConfig.Count; index++)
                {
                    var configID = _configIDsKRAILEDFunction[portAndEVSANEXAntenna.AntennaPort.Port - 1][index];
                    // The pattern match skips the function write when no function is chosen; the
                    // time write below still runs.
                    if (portAndEVSANEXAntenna.EVSANEXAntenna.LEDConfig[index].Function?.Value is EnumKRAILEDFunction value)
                    {
                        var taskResult = await SetParameterByConfigIDTask(configID, (byte)value).ConfigureAwait(false);
                        if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (taskResult.Timeout == false)
                            {
                                if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                        }
                    }

                    configID = _configIDsKRAILEDTimeToSwitchOff[portAndEVSANEXAntenna.AntennaPort.Port - 1][index];
                    // An empty time field is sent as 2000.
                    var time = portAndEVSANEXAntenna.EVSANEXAntenna.LEDConfig[index].TimeToSwitchOff ?? 2000;
                    {
                        var taskResult = await SetParameterByConfigIDTask(configID, time).ConfigureAwait(false);
                        if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (taskResult.Timeout == false)
                            {
                                if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {time}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                                }
                                else
                                {
                                    ok = false;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {time}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                                }
                            }
                            else
                            {
                                ok = false;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {time}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                            }
                        }
                        else
                        {
                            ok = false;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {time}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                        }
                    }
                }
                // A single glow state covers every function and time write of every LED.
                SetEVSANEXAntennaLEDConfigGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
                if (ok)
                {
                    await SaveActiveParameterSetTask().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Reads the same antenna property parameter as the polarization tasks and decodes it as
        /// direction flags. All three flags start false and are always written back, so a failed
        /// read clears them.
        /// </summary>
        private async Task GetEVSANEXAntennaDirectionTask(PortAndEVSANEXAntennaClass portAndEVSANEXAntenna)
        {
            if (portAndEVSANEXAntenna?.EVSANEXAntenna?.Direction != null)
            {
                var left = false;
                var center = false;
                var right = false;
                var configID = _configIDsEVSANEXAntennaProperty[portAndEVSANEXAntenna.AntennaPort.Port - 1];
                var taskResult = await GetParameterByConfigIDTask(configID).ConfigureAwait(false);
                if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (taskResult.Timeout == false)
                    {
                        if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            // The raw value is cast to the direction flags enum, and each flag is
                            // tested separately.
                            var evsanexDirection = (EVSANEXAntennaClass.EnumEVSANEXDirection)taskResult.ResultData.Value;
                            left = evsanexDirection.HasFlag(EVSANEXAntennaClass.EnumEVSANEXDirection.Left);
                            center = evsanexDirection.HasFlag(EVSANEXAntennaClass.EnumEVSANEXDirection.Center);
                            right = evsanexDirection.HasFlag(EVSANEXAntennaClass.EnumEVSANEXDirection.Right);
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                            GetEVSANEXAntennaDirectionGlowState = GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                            GetEVSANEXAntennaDirectionGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                        GetEVSANEXAntennaDirectionGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                    GetEVSANEXAntennaDirectionGlowState = GlowBehavior.GlowState.Error;
                }

                portAndEVSANEXAntenna.EVSANEXAntenna.Direction.Left = left;
                portAndEVSANEXAntenna.EVSANEXAntenna.Direction.Center = center;
                portAndEVSANEXAntenna.EVSANEXAntenna.Direction.Right = right;
            }
        }

        /// <summary>
        /// Builds the mask Left 0x01, Center 0x02, Right 0x04, so Left plus Right gives 0x05. The
        /// value written holds only the direction bits built here, in the parameter the
        /// polarization tasks also use. Only a fully successful write is saved.
        /// </summary>
        private async Task SetEVSANEXAntennaDirectionTask(PortAndEVSANEXAntennaClass portAndEVSANEXAntenna)
        {
            if (portAndEVSANEXAntenna?.EVSANEXAntenna?.Direction != null)
            {
                uint value = 0;
                var configID = _configIDsEVSANEXAntennaProperty[portAndEVSANEXAntenna.AntennaPort.Port - 1];
                if (portAndEVSANEXAntenna.EVSANEXAntenna.Direction.Left)
                {
                    value |= 0x01;
                }
                if (portAndEVSANEXAntenna.EVSANEXAntenna.Direction.Center)
                {
                    value |= 0x02;
                }
                if (portAndEVSANEXAntenna.EVSANEXAntenna.Direction.Right)
                {
                    value |= 0x04;
                }
                var taskResult = await SetParameterByConfigIDTask(configID, value).ConfigureAwait(false);
                if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (taskResult.Timeout == false)
                    {
                        if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                            SetEVSANEXAntennaDirectionGlowState = GlowBehavior.GlowState.OK;
                            await SaveActiveParameterSetTask().ConfigureAwait(false);
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                            SetEVSANEXAntennaDirectionGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                        SetEVSANEXAntennaDirectionGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                    SetEVSANEXAntennaDirectionGlowState = GlowBehavior.GlowState.Error;
                }
            }
        }

        /// <summary>
        /// Reads the raw cable loss and converts it to quarter steps after clamping at 255. A raw
        /// 10 gives 2.5, and a raw 300 is clamped to 255 and gives 63.75. Any failure writes 0.0
        /// into the model.
        /// </summary>
        private async Task GetEVSANEXAntennaJumperCableLossTask(PortAndEVSANEXAntennaClass portAndEVSANEXAntenna)
        {
            if (portAndEVSANEXAntenna?.EVSANEXAntenna != null)
            {
                var jumperCableLoss = 0.0;
                var configID = _configIDsEVSANEXJumpercableCableLoss[portAndEVSANEXAntenna.AntennaPort.Port - 1];
                var taskResult = await GetParameterByConfigIDTask(configID).ConfigureAwait(false);
                if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (taskResult.Timeout == false)
                    {
                        if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            // Dividing by 4.0 rather than 4 keeps the fraction; integer division
                            // would turn 10 into 2.
                            jumperCableLoss = Math.Min(taskResult.ResultData.Value, 255) / 4.0;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                            GetJumperCableAttenuationGlowState = GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                            GetJumperCableAttenuationGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                        GetJumperCableAttenuationGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.GetParameterByConfigId)}({configID}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                    GetJumperCableAttenuationGlowState = GlowBehavior.GlowState.Error;
                }

                portAndEVSANEXAntenna.EVSANEXAntenna.JumperCableLoss = jumperCableLoss;
            }
        }

        /// <summary>
        /// Encodes the loss as four times its value, with null sent as 0. The cast to uint drops
        /// the fraction, so 2.6 becomes 10 and reads back as 2.5. A value above 63.75 is sent
        /// unclamped, but the read clamps the raw value at 255.
        /// </summary>
        private async Task SetEVSANEXAntennaJumperCableLossTask(PortAndEVSANEXAntennaClass portAndEVSANEXAntenna)
        {
            if (portAndEVSANEXAntenna?.EVSANEXAntenna != null)
            {
                var configID = _configIDsEVSANEXJumpercableCableLoss[portAndEVSANEXAntenna.AntennaPort.Port - 1];
                // JumperCableLoss is nullable, so the multiplication is lifted and ?? replaces a
                // null product with 0 before the cast.
                var value = (uint)((4 * portAndEVSANEXAntenna.EVSANEXAntenna.JumperCableLoss) ?? 0);
                var taskResult = await SetParameterByConfigIDTask(configID, value).ConfigureAwait(false);

                if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (taskResult.Timeout == false)
                    {
                        if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                            SetJumperCableAttenuationGlowState = GlowBehavior.GlowState.OK;
                            await SaveActiveParameterSetTask().ConfigureAwait(false);
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                            SetJumperCableAttenuationGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                        SetJumperCableAttenuationGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SetParameterByConfigId)}({configID}, {value}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                    SetJumperCableAttenuationGlowState = GlowBehavior.GlowState.Error;
                }
            }
        }

        /// <summary>
        /// Reports the outcome of saving the active parameter set as a status message only; it sets
        /// no glow state and returns nothing, so callers cannot tell whether it failed.
        /// </summary>
        private async Task SaveActiveParameterSetTask()
        {
            // Fully qualified because this private method has the same name as the statically
            // imported reader function. An unqualified call would bind to this method and call
            // itself.
            var taskResult = await ReaderFunctionsClass.ReaderFunctions.SaveActiveParameterSetTask().ConfigureAwait(false);
            if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SaveActiveParameterSet)}: {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SaveActiveParameterSet)}: {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SaveActiveParameterSet)}: {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.SaveActiveParameterSet)}: {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Does nothing without a port or a selected LED. Switching on sends the stored
        /// TimeToSwitchOff and switching off sends 0. For example, port 2, "LED 3" (value 2) and a
        /// time of 500 send EVSANEXSetLED(2, 2, 500).
        /// </summary>
        private async Task SetLEDOnOffTask(PortAndEVSANEXAntennaClass portAndEVSANEXAntenna, bool on)
        {
            if (portAndEVSANEXAntenna != null && _protocolAccessLED != null)
            {
                var time = on ? _timeToSwitchOff : (ushort)0;
                // _protocolAccessLED.Value is the zero-based LED index stored by
                // GetEVSANEXAntennaLEDConfigTask.
                var taskResult = await EVSANEXSetLEDTask((byte)portAndEVSANEXAntenna.AntennaPort.Port, (byte)_protocolAccessLED.Value, time).ConfigureAwait(false);
                if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (taskResult.Timeout == false)
                    {
                        if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.EVSANEXSetLED)}({portAndEVSANEXAntenna.AntennaPort.Port}, {(byte)_protocolAccessLED.Value}, {time}): {Resources.Successful}", EnumMessageType.Info)).ConfigureAwait(false);
                            SetLEDOnGlowState = GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.EVSANEXSetLED)}({portAndEVSANEXAntenna.AntennaPort.Port}, {(byte)_protocolAccessLED.Value}, {time}): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error)).ConfigureAwait(false);
                            SetLEDOnGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.EVSANEXSetLED)}({portAndEVSANEXAntenna.AntennaPort.Port}, {(byte)_protocolAccessLED.Value}, {time}): {Resources.Timeout}", EnumMessageType.Error)).ConfigureAwait(false);
                        SetLEDOnGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{nameof(CRRU4.EVSANEXSetLED)}({portAndEVSANEXAntenna.AntennaPort.Port}, {(byte)_protocolAccessLED.Value}, {time}): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error)).ConfigureAwait(false);
                    SetLEDOnGlowState = GlowBehavior.GlowState.Error;
                }
            }
        }

        #endregion

        #region IHandle<CaliburnMessageClass>

        /// <summary>
        /// Called on the UI thread because of SubscribeOnUIThread; message types not listed here
        /// are ignored.
        /// </summary>
        public async Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                case Caliburn.EnumMessageType.UnlockPasswordEntered:
                    UpdateShowTab();
                    break;

                case Caliburn.EnumMessageType.LicenseKeyChanged:
                case Caliburn.EnumMessageType.LoadFactoryDefaults:
                    // Only an active tab re-enumerates here; an inactive tab does it on its next
                    // activation in OnActivateAsync. The current selection is kept, and its
                    // properties are not read again.
                    if (IsActive)
                    {
                        IsBusy = true;
                        await UpdatePortAndEVSANEXAntennasTask().ConfigureAwait(false);
                        IsBusy = false;
                    }
                    break;

                case Caliburn.EnumMessageType.ReaderDisconnected:
                    // Clearing the selection first runs its guard notifications. The setter starts
                    // a property load only while GlobalReader.IsConnected is true.
                    PortAndEVSANEXAntenna = null;
                    // The Visibility setter ignores the all-ports entry, so only ports 1 to 4
                    // collapse and the all-ports choice stays visible.
                    PortAndEVSANEXAntennas.Apply(c => c.Visibility = Visibility.Collapsed);
                    PortAndEVSANEXAntennas.Apply(c => c.EVSANEXAntenna = null);
                    // Set to null, not an empty list, so the LED selection has no source until the
                    // next LED config read.
                    ProtocolAccessLEDs = null;
                    break;
            }
        }

        #endregion

        #region Internal Classes

        /// <summary>
        /// Pairs one antenna port with the antenna detected on it, where null means none detected
        /// or not read yet, and with its visibility in the port list. The all-ports entry is always
        /// visible; the others start collapsed until UpdatePortAndEVSANEXAntennasTask shows them.
        /// </summary>
        internal class PortAndEVSANEXAntennaClass : PropertyChangedBase
        {
            private Visibility _visibility = Visibility.Collapsed;
            private EVSANEXAntennaClass _evsanexAntenna;

            public AntennaPortClass AntennaPort { get; }

            /// <summary>
            /// Always notifies, because the tasks assign new antenna objects or null on every
            /// detection.
            /// </summary>
            public EVSANEXAntennaClass EVSANEXAntenna
            {
                get => _evsanexAntenna;
                set
                {
                    _evsanexAntenna = value;
                    NotifyOfPropertyChange();
                }
            }

            /// <summary>
            /// Refuses any change for the all-ports entry and skips notification when the value is
            /// unchanged.
            /// </summary>
            public Visibility Visibility
            {
                get => _visibility;
                set
                {
                    if (AntennaPort.Value != AntennaPortClass.EnumAntennaPort.AntennaPortAll && _visibility != value)
                    {
                        _visibility = value;
                        NotifyOfPropertyChange();
                    }
                }
            }

            /// <summary>
            /// Sets the field directly because the Visibility setter would reject a change for the
            /// all-ports entry.
            /// </summary>
            public PortAndEVSANEXAntennaClass(AntennaPortClass antennaPort)
            {
                AntennaPort = antennaPort;
                if (AntennaPort.Value == AntennaPortClass.EnumAntennaPort.AntennaPortAll)
                {
                    _visibility = Visibility.Visible;
                }
            }
        }

        #endregion
    }
}
