/*
 * Drives the reader connection tab. It keeps the COM, USB and Ethernet settings the user edits in
 * step with ApplicationSettings, opens and closes the reader link through GlobalReader.Reader, and
 * after a successful connect runs a long probe sequence that fills GlobalReader with device type,
 * versions, Linux module data, GPIO lists and status messages. Connect work runs on background
 * tasks bracketed by TryToConnect, and results go out through the event aggregator as
 * StatusDataClass and CaliburnMessageClass messages. The Can* guards read IsConnected,
 * TryToConnect, TryToDisconnect and the validation flags, so each setter that changes one of those
 * raises the matching notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using Caliburn.Micro;
using Effects;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.OEM;
using ReaderStartV3.Properties;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using CaliburnMessageType = ReaderStartV3.Caliburn.EnumMessageType;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// MEF exports the view model under the TabViewModelClass contract, so it is found through the
    /// tab base type. It also receives CaliburnMessageClass connect and disconnect notices and
    /// SearchForReaderResultClass results from the aggregator.
    /// </summary>
    [Export(typeof(TabViewModelClass))]
    internal class TabConnectionViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>, IHandle<SearchForReaderResultClass>
    {
        /// <summary>
        /// One aggregator serves two roles. The constructor subscribes this instance to it, and
        /// every status, title and flyout message in the class is published through it.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogManager _dialogManager;

        public IGlobalReader GlobalReader { get; }
        public ApplicationSettings ApplicationSettings { get; }
        public OEMSettings OEMSettings { get; }

        public override string DisplayName { get; set; } = Properties.Resources.Communication;

        public override string Abbreviation { get; set; } = Properties.Resources.AbbreviationConnection;

        /// <summary>
        /// Validation flags for the two Ethernet address modes. They are recomputed whenever the
        /// text or the mode changes, and CanConnectETH reads them.
        /// </summary>
        private bool _ipAddrAsStringHasError;
        private bool _hostnameHasError;
        private bool _isBusy;
        private ComPortClass _comPort;
        private BaudRateClass _baudRate;
        private FlowControlClass _flowControl;
        /// <summary>
        /// Nullable entries let FirstOrDefault return null when the list is empty. A null selection
        /// makes CanConnectUSB false.
        /// </summary>
        private List<uint?> _usbDevices;
        private uint? _usbDevice;
        private bool _connectWithHostname;
        private bool _isLinuxModuleCommunicationConfigurationExpanded;
        /// <summary>
        /// True while a connect attempt or the Torvozo switch is running. It blocks every connect
        /// command and the reader search until the attempt, including the post-connect probing, has
        /// finished.
        /// </summary>
        private bool _tryToConnect;
        private bool _tryToDisconnect;
        private string _ipAddrAsString;
        private string _hostname;
        /// <summary>
        /// Only IsIPAddressValid sets this internally, taking the port part of a valid IP text.
        /// ConnectETHTask passes the value to the reader as the Ethernet port.
        /// </summary>
        private ushort _ethPort;
        /// <summary>
        /// When true, ConnectETH asks for SSH credentials before connecting, and the window title
        /// gets the secure-connection suffix.
        /// </summary>
        private bool _secureConnection;
        private bool _comIsFocused;
        private bool _usbIsFocused;
        private bool _ethIsFocused;
        private LinuxConfigurationClass _linuxModuleConfiguration;
        private GlowBehavior.GlowState _connectCOMGlowState;
        private GlowBehavior.GlowState _disconnectCOMGlowState;
        private GlowBehavior.GlowState _connectUSBGlowState;
        private GlowBehavior.GlowState _disconnectUSBGlowState;
        private GlowBehavior.GlowState _connectETHGlowState;
        private GlowBehavior.GlowState _disconnectETHGlowState;
        private GlowBehavior.GlowState _searchForReaderGlowState;
        private GlowBehavior.GlowState _refreshLinuxModuleCommunicationConfigurationGlowState;

        /// <summary>
        /// Restores the last used settings through the public setters. Those setters write the same
        /// values back into ApplicationSettings and raise notifications. The saved COM port is
        /// matched by number against the ports present now. For example, a saved COM7 with only
        /// COM1 and COM3 present selects COM1, and with no ports present the selection is null.
        /// </summary>
        [ImportingConstructor]
        public TabConnectionViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager, IGlobalReader globalReader, ApplicationSettings applicationSettings,
            OEMSettings oemSettings)
        {
            _eventAggregator = eventAggregator;
            // Subscribing on the UI thread makes both HandleAsync methods run on the dispatcher.
            // That lets them touch bound properties directly.
            _eventAggregator.SubscribeOnUIThread(this);

            _dialogManager = dialogManager;

            GlobalReader = globalReader;

            ApplicationSettings = applicationSettings;
            OEMSettings = oemSettings;

            ComPort = ComPorts.FirstOrDefault(c => c.Value == ApplicationSettings.ComPort?.Value) ?? ComPorts.FirstOrDefault();
            BaudRate = ApplicationSettings.BaudRate;
            FlowControl = ApplicationSettings.FlowControl;
            USBDevice = ApplicationSettings.ReaderUSBNumber;
            IPAddrAsString = ApplicationSettings.IPAddr;
            Hostname = ApplicationSettings.Hostname;

            // The USB device-list callback is registered on the CRRU4 type itself, not on the
            // GlobalReader.Reader instance. EventHandlerUSBDevice therefore runs whenever the
            // library reports a new list of device numbers.
            CRRU4.SetEventHandlerUSBDevice(EventHandlerUSBDevice);

            // Internal errors and reader messages from the shared reader instance are routed to
            // the two handlers below. They turn them into status lines, and an internal error also
            // disconnects.
            GlobalReader.Reader.SetResultHandlerInternalError(ResultHandlerInternalError);
            GlobalReader.Reader.SetResultHandlerMessage(ResultHandlerMessage);
        }

        /// <summary>
        /// Maps the two known internal errors to their own texts and any other value to an "unknown
        /// error" text followed by the enum value. It then always starts a disconnect, whatever the
        /// error was.
        /// </summary>
        private void ResultHandlerInternalError(CRRU4 sender, tInternalError internalError)
        {
            switch (internalError)
            {
                case tInternalError.CommunicationError:
                    _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.CommunicationError, EnumMessageType.Error));
                    break;
                case tInternalError.CommunicationLost:
                    _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.CommunicationLost, EnumMessageType.Error));
                    break;
                default:
                    _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.UnknownError + ": " + internalError, EnumMessageType.Error));
                    break;
            }

            // Fire and forget. The Boolean result of Disconnect is dropped here, and a failed
            // disconnect is reported only by the status message that Disconnect publishes itself.
            Task.Run(Disconnect);
        }
        private void ResultHandlerMessage(CRRU4 sender, uint timestamp, byte messageType, tErrorMessageId errorMessageId, tComingGoingFlag comingGoingFlag)
        {
            // Only a flag byte of exactly 0xFF counts as coming. Every other value is shown as
            // going, with the Going message type instead of Info.
            var isComing = (byte)comingGoingFlag == 0xFF;

            // The message id is looked up by numeric value in ReaderMessageClass.ReaderMessages.
            // When no entry matches, the enum's own name is shown instead, so unknown ids still
            // produce a readable line.
            var readerMessage = ReaderMessageClass.ReaderMessages.FirstOrDefault(c => (int)c.Value == (int)errorMessageId);
            var errorMessageOrId = readerMessage?.Key ?? errorMessageId.ToString();

            _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(errorMessageOrId + " " + (isComing ? Properties.Resources.Coming.ToLower() : Properties.Resources.Going.ToLower()), isComing ? EnumMessageType.Info : EnumMessageType.Going));
        }

        /// <summary>
        /// Replaces the device list with the reported numbers sorted ascending, then keeps the
        /// previous selection if that number is still present, otherwise the first entry. For
        /// example, previous 2 and report [5, 2] give [2, 5] with 2 kept. Previous 7 selects 2, and
        /// an empty report selects null.
        /// </summary>
        private void EventHandlerUSBDevice(uint[] usbDevices)
        {
            // The current selection is copied into a local before the list is replaced. The lambda
            // below compares against this copy.
            var usbDevice = _usbDevice;
            USBDevices = usbDevices.OrderBy(c => c).Select(c => (uint?)c).ToList();
            USBDevice = USBDevices.FirstOrDefault(c => c == usbDevice) ?? USBDevices.FirstOrDefault();
        }

        /// <summary>
        /// Set by connect probing, Linux configuration loading and disconnect handling. Those
        /// callers often run on background tasks, and the equality check keeps repeated assignments
        /// from notifying again.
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

        /// <summary>
        /// Rebuilt from the operating system on every read, so it has no cached state.
        /// RefreshComPorts only has to raise a change notification to make the view query the ports
        /// again.
        /// </summary>
        public List<ComPortClass> ComPorts
        {
            get
            {
                var comPorts = new List<ComPortClass>();

                // Keeps only names longer than three characters that start with "COM" in any case.
                // A bare "COM" and names of other serial devices are dropped.
                var serialPortNames = SerialPort.GetPortNames().Where(c => c?.Length > 3 && c.StartsWith("COM", StringComparison.CurrentCultureIgnoreCase));

                foreach (var comPortName in serialPortNames)
                {
                    // The suffix must parse as a byte, which also serves as the port number sent
                    // to the reader. "COM3" gives 3, and "COM300" or "COMX" are skipped. The list
                    // is sorted by that number, so COM10 follows COM9 and not COM1.
                    if (byte.TryParse(comPortName.Substring(3), out var comPortValue))
                    {
                        comPorts.Add(new ComPortClass(comPortName, comPortValue));
                    }
                }

                return comPorts.OrderBy(c => c.Value).ToList();
            }
        }

        /// <summary>
        /// Each change is written straight into ApplicationSettings. ConnectCOMTask and
        /// SwitchTorvozoToKBRPTask read the settings copy rather than this field. CanConnectCOM is
        /// renotified because it requires a non-null port.
        /// </summary>
        public ComPortClass ComPort
        {
            get => _comPort;
            set
            {
                if (_comPort != value)
                {
                    _comPort = value;

                    ApplicationSettings.ComPort = _comPort;

                    NotifyOfPropertyChange();

                    NotifyOfPropertyChange(() => CanConnectCOM);
                }
            }
        }

        /// <summary>
        /// Mirrored into ApplicationSettings the same way as the port. A null baud rate disables
        /// COM connect and skips the Torvozo switch.
        /// </summary>
        public BaudRateClass BaudRate
        {
            get => _baudRate;
            set
            {
                if (_baudRate != value)
                {
                    _baudRate = value;

                    ApplicationSettings.BaudRate = _baudRate;

                    NotifyOfPropertyChange();

                    NotifyOfPropertyChange(() => CanConnectCOM);
                }
            }
        }

        /// <summary>
        /// Mirrored into ApplicationSettings. ConnectCOMTask casts its Value to the reader's
        /// flow-control enum.
        /// </summary>
        public FlowControlClass FlowControl
        {
            get => _flowControl;
            set
            {
                if (_flowControl != value)
                {
                    _flowControl = value;

                    ApplicationSettings.FlowControl = _flowControl;

                    NotifyOfPropertyChange();

                    NotifyOfPropertyChange(() => CanConnectCOM);
                }
            }
        }

        /// <summary>
        /// Unlike most setters here, it notifies on every assignment, even when the same list
        /// instance is assigned again.
        /// </summary>
        public List<uint?> USBDevices
        {
            get => _usbDevices;
            set
            {
                _usbDevices = value;

                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Persisted as ApplicationSettings.ReaderUSBNumber, which ConnectUSBTask reads as the
        /// device number to open.
        /// </summary>
        public uint? USBDevice
        {
            get => _usbDevice;
            set
            {
                if (_usbDevice != value)
                {
                    _usbDevice = value;

                    ApplicationSettings.ReaderUSBNumber = _usbDevice;

                    NotifyOfPropertyChange();

                    NotifyOfPropertyChange(() => CanConnectUSB);
                }
            }
        }

        /// <summary>
        /// IP-address mode is the default, so a fresh instance validates IPAddrAsString rather than
        /// the hostname.
        /// </summary>
        private bool _connectWithIPAddress = true;

        /// <summary>
        /// The field is assigned before IsIPAddressValid runs because that method reads
        /// _connectWithIPAddress. Turning the mode off always clears the error, and turning it on
        /// re-checks the stored text.
        /// </summary>
        public bool ConnectWithIPAddress
        {
            get => _connectWithIPAddress;
            set
            {
                if (_connectWithIPAddress != value)
                {
                    _connectWithIPAddress = value;
                    IPAddrAsStringHasError = !IsIPAddressValid();

                    NotifyOfPropertyChange();

                    NotifyOfPropertyChange(() => CanConnectETH);
                }
            }
        }
        /// <summary>
        /// Same pattern for hostname mode. IsHostnameValid reads the field, so the assignment has
        /// to come first.
        /// </summary>
        public bool ConnectWithHostname
        {
            get => _connectWithHostname;
            set
            {
                if (_connectWithHostname != value)
                {
                    _connectWithHostname = value;
                    HostnameHasError = !IsHostnameValid();

                    NotifyOfPropertyChange();

                    NotifyOfPropertyChange(() => CanConnectETH);
                }
            }
        }

        /// <summary>
        /// Any hostname that isn't null, empty or whitespace passes. When hostname mode is off the
        /// check always succeeds, so no error is shown for an unused field.
        /// </summary>
        private bool IsHostnameValid() => !_connectWithHostname || !string.IsNullOrWhiteSpace(_hostname);

        public bool IsLinuxModuleCommunicationConfigurationExpanded
        {
            get => _isLinuxModuleCommunicationConfigurationExpanded;
            set
            {
                if (_isLinuxModuleCommunicationConfigurationExpanded != value)
                {
                    _isLinuxModuleCommunicationConfigurationExpanded = value;

                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Besides its own notification, it refreshes every guard that reads _tryToConnect. That
        /// way the buttons disable when an attempt starts and re-enable when it ends.
        /// </summary>
        public bool TryToConnect
        {
            get => _tryToConnect;
            set
            {
                if (_tryToConnect != value)
                {
                    _tryToConnect = value;

                    NotifyOfPropertyChange();

                    NotifyOfPropertyChange(() => CanConnectCOM);
                    NotifyOfPropertyChange(() => CanSwitchTorvozoToKBRP);
                    NotifyOfPropertyChange(() => CanConnectUSB);
                    NotifyOfPropertyChange(() => CanConnectETH);
                    NotifyOfPropertyChange(() => CanSearchForReader);
                }
            }
        }
        /// <summary>
        /// Only the disconnect guards read this flag, so only they are renotified.
        /// </summary>
        public bool TryToDisconnect
        {
            get => _tryToDisconnect;
            set
            {
                if (_tryToDisconnect != value)
                {
                    _tryToDisconnect = value;

                    NotifyOfPropertyChange();

                    NotifyOfPropertyChange(() => CanDisconnectCOM);
                    NotifyOfPropertyChange(() => CanDisconnectUSB);
                    NotifyOfPropertyChange(() => CanDisconnectETH);
                }
            }
        }
        /// <summary>
        /// The raw text is stored whatever it contains. IsIPAddressValid copies it into
        /// ApplicationSettings.IPAddr only when it parses, so an invalid entry never replaces the
        /// last valid saved address.
        /// </summary>
        public string IPAddrAsString
        {
            get => _ipAddrAsString;
            set
            {
                if (_ipAddrAsString != value)
                {
                    _ipAddrAsString = value;
                    IPAddrAsStringHasError = !IsIPAddressValid();

                    NotifyOfPropertyChange();

                    NotifyOfPropertyChange(() => CanConnectETH);
                }
            }
        }

        private bool IsIPAddressValid()
        {
            var success = false;

            if (_connectWithIPAddress)
            {
                var address = _ipAddrAsString;
                var port = "0";

                if (address != null)
                {
                    //[IP]:port
                    var regex = Regex.Match(address, "^\\[(?<IP>.*)\\]:(?<Port>\\d+)$");
                    if (regex.Success)
                    {
                        address = regex.Groups["IP"].Value;
                        port = regex.Groups["Port"].Value;
                    }
                    else
                    {
                        //IP:port
                        regex = Regex.Match(address, "^(?<IP>(\\d+\\.?){1,4})(:(?<Port>\\d+))$");
                        if (regex.Success)
                        {
                            address = regex.Groups["IP"].Value;
                            port = regex.Groups["Port"].Value;
                        }
                    }

                    if (IPAddress.TryParse(address, out var _) && ushort.TryParse(port, out var value))
                    {
                        ApplicationSettings.IPAddr = _ipAddrAsString;
                        ETHPort = value;

                        success = true;
                    }
                }
            }

            // In hostname mode the IP text is never checked and counts as valid, which keeps
            // IPAddrAsStringHasError false there.
            return !_connectWithIPAddress || success;
        }
        /// <summary>
        /// Drives the error display and, through CanConnectETH, whether Ethernet connect is allowed
        /// in IP mode. It is only raised by the setters when the value actually changes.
        /// </summary>
        public bool IPAddrAsStringHasError
        {
            get => _ipAddrAsStringHasError;
            set
            {
                if (_ipAddrAsStringHasError != value)
                {
                    _ipAddrAsStringHasError = value;

                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Unlike the IP text, the hostname goes into ApplicationSettings on every change, even
        /// when it is blank and therefore flagged as an error.
        /// </summary>
        public string Hostname
        {
            get => _hostname;
            set
            {
                if (_hostname != value)
                {
                    _hostname = value;

                    ApplicationSettings.Hostname = _hostname;

                    HostnameHasError = !IsHostnameValid();

                    NotifyOfPropertyChange();

                    NotifyOfPropertyChange(() => CanConnectETH);
                }
            }
        }
        public bool HostnameHasError
        {
            get => _hostnameHasError;
            set
            {
                if (_hostnameHasError != value)
                {
                    _hostnameHasError = value;

                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Set as a by-product of IP validation, so in hostname mode it keeps whatever port the
        /// last valid IP text carried.
        /// </summary>
        public ushort ETHPort
        {
            get => _ethPort;
            set
            {
                if (_ethPort != value)
                {
                    _ethPort = value;

                    NotifyOfPropertyChange();
                }
            }
        }
        /// <summary>
        /// Read by ConnectETH and ConnectETHTask to decide whether SSH credentials are required.
        /// The search-result handler clears it before a direct connect.
        /// </summary>
        public bool SecureConnection
        {
            get => _secureConnection;
            set
            {
                if (_secureConnection != value)
                {
                    _secureConnection = value;

                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// The three focus flags are only stored and notified. No method in this class reads them.
        /// </summary>
        public bool COMIsFocused
        {
            get => _comIsFocused;
            set
            {
                if (_comIsFocused != value)
                {
                    _comIsFocused = value;

                    NotifyOfPropertyChange();
                }
            }
        }
        public bool USBIsFocused
        {
            get => _usbIsFocused;
            set
            {
                if (_usbIsFocused != value)
                {
                    _usbIsFocused = value;

                    NotifyOfPropertyChange();
                }
            }
        }
        public bool ETHIsFocused
        {
            get => _ethIsFocused;
            set
            {
                if (_ethIsFocused != value)
                {
                    _ethIsFocused = value;

                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Assigning a non-null configuration starts its OnActivate on a background task, with
        /// IsBusy set for the duration. Assigning null, as the disconnect handler does, starts
        /// nothing.
        /// </summary>
        public LinuxConfigurationClass LinuxModuleConfiguration
        {
            get => _linuxModuleConfiguration;
            set
            {
                if (_linuxModuleConfiguration != value)
                {
                    _linuxModuleConfiguration = value;

                    NotifyOfPropertyChange();

                    if (_linuxModuleConfiguration != null)
                    {
                        // The task is not awaited, so the setter returns at once. IsBusy is
                        // changed from a pool thread.
                        Task.Run(async () =>
                        {
                            IsBusy = true;

                            await _linuxModuleConfiguration.OnActivate();

                            IsBusy = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// -1 means no entry is selected. RefreshLinuxModuleCommunicationConfigurationTask uses it
        /// as a reset value while the list is rebuilt.
        /// </summary>
        private int _linuxModuleConfigurationSelectedIndex = -1;

        public int LinuxModuleConfigurationSelectedIndex
        {
            get => _linuxModuleConfigurationSelectedIndex;
            set
            {
                if (_linuxModuleConfigurationSelectedIndex != value)
                {
                    _linuxModuleConfigurationSelectedIndex = value;

                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// The glow-state setters have no equality check and notify on every assignment, even when
        /// the same state is set again.
        /// </summary>
        public GlowBehavior.GlowState ConnectCOMGlowState
        {
            get => _connectCOMGlowState;
            set
            {
                _connectCOMGlowState = value;

                NotifyOfPropertyChange();
            }
        }
        public GlowBehavior.GlowState DisconnectCOMGlowState
        {
            get => _disconnectCOMGlowState;
            set
            {
                _disconnectCOMGlowState = value;

                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState ConnectUSBGlowState
        {
            get => _connectUSBGlowState;
            set
            {
                _connectUSBGlowState = value;

                NotifyOfPropertyChange();
            }
        }
        public GlowBehavior.GlowState DisconnectUSBGlowState
        {
            get => _disconnectUSBGlowState;
            set
            {
                _disconnectUSBGlowState = value;

                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState ConnectETHGlowState
        {
            get => _connectETHGlowState;
            set
            {
                _connectETHGlowState = value;

                NotifyOfPropertyChange();
            }
        }
        public GlowBehavior.GlowState DisconnectETHGlowState
        {
            get => _disconnectETHGlowState;
            set
            {
                _disconnectETHGlowState = value;

                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState SearchForReaderGlowState
        {
            get => _searchForReaderGlowState;
            set
            {
                _searchForReaderGlowState = value;

                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState RefreshLinuxModuleCommunicationConfigurationGlowState
        {
            get => _refreshLinuxModuleCommunicationConfigurationGlowState;
            set
            {
                _refreshLinuxModuleCommunicationConfigurationGlowState = value;

                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// COM connect needs no live connection, no attempt in progress, and all three serial
        /// settings chosen.
        /// </summary>
        public bool CanConnectCOM => !GlobalReader.IsConnected && !_tryToConnect && _baudRate != null && _comPort != null && _flowControl != null;
        /// <summary>
        /// Returns at once. The connect runs on a pool thread, and its outcome is visible only
        /// through status messages, the glow state and the window title.
        /// </summary>
        public void ConnectCOM() => Task.Run(ConnectCOMTask);

        /// <summary>
        /// Marks the attempt and records COM as the connection type before anything is sent. The
        /// CanDisconnect* guards use that type to decide which disconnect button is enabled.
        /// </summary>
        private async Task ConnectCOMTask()
        {
            TryToConnect = true;

            ApplicationSettings.ConnectionType = EnumConnectionType.COM;

            // Reads the values persisted by the setters. If any of them is null nothing is sent,
            // and only the TryToConnect pair toggles.
            if (ApplicationSettings.ComPort != null && ApplicationSettings.FlowControl != null && ApplicationSettings.BaudRate != null)
            {
                // Stop bits and parity stay at the library defaults. Only the port number, flow
                // control and baud rate come from the user's choices.
                var communicationConfigData = new tCommunicationConfigData
                {
                    enCommunicationType = tCommunicationType.RS232,
                    stRS232 =
                    {
                        enUartStopBits     = tUartStopBits.Default,
                        enUartParity       = tUartParity.Default,
                        ubPort             = ApplicationSettings.ComPort.Value,
                        enUartFlowControl  = (tUartFlowControl)ApplicationSettings.FlowControl.Value,
                        udwBaudRate        = (uint)ApplicationSettings.BaudRate.Value
                    }
                };

                var error = 0;
                // The blocking library call runs on its own pool task. The error variable is
                // filled by reference and later turned into a Win32 message text for the failure
                // report.
                var connectResult = await Task.Run(() => GlobalReader.Reader.ConnectReaderEx(communicationConfigData, ref error)).ConfigureAwait(false);
                if (connectResult == tReaderErrorCode.NOERROR)
                {
                    // The window title becomes the COM label followed by the port number, for
                    // example "COM 3", published as a CaliburnMessageClass.
                    await _eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(CaliburnMessageType.UpdateWindowTitle, $"{Properties.Resources.COM} {ApplicationSettings.ComPort.Value}")).ConfigureAwait(false);
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Connected + " via " + Properties.Resources.COM, EnumMessageType.Info)).ConfigureAwait(false);

                    ConnectCOMGlowState = GlowBehavior.GlowState.OK;

                    // TryToConnect stays true until the whole post-connect probing has finished,
                    // so connect buttons remain disabled throughout it.
                    await DoAfterConnectTask().ConfigureAwait(false);
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Connect + " via " + Properties.Resources.COM + " (" + TranslateReaderErrorCode.Translate(connectResult) + ": " + new Win32Exception(error).Message + ")",
                       EnumMessageType.Error)).ConfigureAwait(false);

                    ConnectCOMGlowState = GlowBehavior.GlowState.Error;

                    // Makes sure the connection flag is off after a failed attempt, so CanConnect*
                    // and CanSearchForReader can become true again.
                    GlobalReader.IsConnected = false;
                }
            }

            TryToConnect = false;
        }

        /// <summary>
        /// Enabled only while connected by COM. ConnectionType is set by the connect task and
        /// cleared by Disconnect.
        /// </summary>
        public bool CanDisconnectCOM => GlobalReader.IsConnected && !_tryToDisconnect && ApplicationSettings.ConnectionType == EnumConnectionType.COM;
        /// <summary>
        /// The glow is set to OK or Error depending on whether Disconnect reported success.
        /// </summary>
        public async void DisconnectCOM() => DisconnectCOMGlowState = await Disconnect() ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;

        /// <summary>
        /// USB connect only needs a selected device number, besides no connection and no attempt in
        /// progress.
        /// </summary>
        public bool CanConnectUSB => !GlobalReader.IsConnected && !_tryToConnect && _usbDevice.HasValue;

        public void ConnectUSB() => Task.Run(ConnectUSBTask);

        /// <summary>
        /// Same flow as the COM task. The device number comes from
        /// ApplicationSettings.ReaderUSBNumber and also appears in the window title.
        /// </summary>
        private async Task ConnectUSBTask()
        {
            TryToConnect = true;

            ApplicationSettings.ConnectionType = EnumConnectionType.USB;

            if (ApplicationSettings.ReaderUSBNumber.HasValue)
            {
                var communicationConfigData = new tCommunicationConfigData
                {
                    enCommunicationType = tCommunicationType.USB,
                    stUSB =
                    {
                        udwDeviceNumber = ApplicationSettings.ReaderUSBNumber.Value
                    }
                };

                var error = 0;
                var connectResult = await Task.Run(() => GlobalReader.Reader.ConnectReaderEx(communicationConfigData, ref error)).ConfigureAwait(false);
                if (connectResult == tReaderErrorCode.NOERROR)
                {
                    await _eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(CaliburnMessageType.UpdateWindowTitle, $"{Properties.Resources.USB} {ApplicationSettings.ReaderUSBNumber.Value}")).ConfigureAwait(false);
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Connected + " via " + Properties.Resources.USB, EnumMessageType.Info)).ConfigureAwait(false);

                    ConnectUSBGlowState = GlowBehavior.GlowState.OK;

                    await DoAfterConnectTask().ConfigureAwait(false);
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Connect + " via " + Properties.Resources.USB + " (" + TranslateReaderErrorCode.Translate(connectResult) + ": " + new Win32Exception(error).Message + ")",
                        EnumMessageType.Error)).ConfigureAwait(false);

                    ConnectUSBGlowState = GlowBehavior.GlowState.Error;

                    GlobalReader.IsConnected = false;
                }
            }

            TryToConnect = false;
        }

        public bool CanDisconnectUSB => GlobalReader.IsConnected && !_tryToDisconnect && ApplicationSettings.ConnectionType == EnumConnectionType.USB;
        public async void DisconnectUSB() => DisconnectUSBGlowState = await Disconnect() ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;

        /// <summary>
        /// Allowed when the active address mode is valid. For example, IP mode with a parsable
        /// address is enough, and with both modes off the guard is false.
        /// </summary>
        public bool CanConnectETH => !GlobalReader.IsConnected && !_tryToConnect && ((_connectWithIPAddress && !_ipAddrAsStringHasError) || (_connectWithHostname && !_hostnameHasError));

        /// <summary>
        /// When a secure connection is asked for, the SSH dialog result supplies the user and
        /// password or key file before the connect task starts.
        /// </summary>
        public async void ConnectETH()
        {
            string sshUser = null;
            string sshPasswordOrFile = null;

            if (_secureConnection)
            {
                var deviceData = IoC.Get<WindowSecureConnectionViewModel>();

                (sshUser, sshPasswordOrFile) = await _dialogManager.ShowDialogAsync(deviceData).ConfigureAwait(false);
            }

            // The task is started without being awaited, so this method returns before the connect
            // completes.
            Task.Run(() => ConnectETHTask(tCommunicationType.Ethernet, sshUser, sshPasswordOrFile));
        }

        /// <summary>
        /// Shared by the connect button and the search-result direct connect, which passes no
        /// credentials.
        /// </summary>
        private async Task ConnectETHTask(tCommunicationType communicationType, string sshUser, string sshPasswordOrFile)
        {
            var doSecureConnection = false;

            TryToConnect = true;

            ApplicationSettings.ConnectionType = EnumConnectionType.ETH;

            // A secure connection counts as requested only when the dialog returned both a user
            // and a password or file.
            if (sshUser != null && sshPasswordOrFile != null)
            {
                doSecureConnection = true;
            }

            // If a secure connection was asked for but credentials are incomplete, nothing is sent
            // and only the TryToConnect pair toggles.
            if (!_secureConnection || doSecureConnection)
            {
                // The network name is the saved IP text in IP mode and the saved hostname
                // otherwise. The port comes from _ethPort, and the keep-alive value 2000 is passed
                // as is.
                var communicationConfigData = new tCommunicationConfigData
                {
                    enCommunicationType = communicationType,
                    stEthernet =
                    {
                        uwPort            = _ethPort,
                        udwKeepAliveTime  = 2000,
                        sSSHUser          = sshUser,
                        sSSHAuth          = sshPasswordOrFile,
                        sNetworkName      = _connectWithIPAddress ? ApplicationSettings.IPAddr : ApplicationSettings.Hostname
                    }
                };

                var error = 0;

                var connectResult = await Task.Run(() => GlobalReader.Reader.ConnectReaderEx(communicationConfigData, ref error)).ConfigureAwait(false);
                if (connectResult == tReaderErrorCode.NOERROR)
                {
                    // After a successful connect the used address moves to the front of its
                    // history list. Index 0 stays put, -1 is inserted at the front, and any other
                    // index is moved. For example, [A, B, C] with C gives [C, A, B].
                    if (_connectWithIPAddress)
                    {
                        var index = ApplicationSettings.IPAddresses.IndexOf(ApplicationSettings.IPAddr);
                        if (index <= 0)
                        {
                            if (index == -1)
                            {
                                // The history collections are changed through Execute.OnUIThread
                                // because this code runs on a pool thread.
                                Execute.OnUIThread(() =>
                                {
                                    ApplicationSettings.IPAddresses.Insert(0, ApplicationSettings.IPAddr);
                                });
                            }
                        }
                        else
                        {
                            Execute.OnUIThread(() =>
                            {
                                ApplicationSettings.IPAddresses.Move(index, 0);
                            });
                        }
                    }
                    else
                    {
                        var index = ApplicationSettings.Hostnames.IndexOf(ApplicationSettings.Hostname);
                        if (index <= 0)
                        {
                            if (index == -1)
                            {
                                Execute.OnUIThread(() =>
                                {
                                    ApplicationSettings.Hostnames.Insert(0, ApplicationSettings.Hostname);
                                });
                            }
                        }
                        else
                        {
                            Execute.OnUIThread(() =>
                            {
                                ApplicationSettings.Hostnames.Move(index, 0);
                            });
                        }
                    }

                    // The secure-connection state and user name are kept in GlobalReader for other
                    // parts of the application.
                    GlobalReader.IsSecureConnected = doSecureConnection;
                    GlobalReader.SecureConnectedUsername = sshUser;

                    ConnectETHGlowState = GlowBehavior.GlowState.OK;

                    // The title shows "Ethernet" plus the address or hostname. The secure suffix
                    // is added when SecureConnection is set.
                    await _eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(CaliburnMessageType.UpdateWindowTitle,
                                    $@"{Properties.Resources.Ethernet} {(_connectWithIPAddress ? ApplicationSettings.IPAddr : ApplicationSettings.Hostname)}{(_secureConnection ? " (" + Properties.Resources.SecureConnection + ")" : null)}")).ConfigureAwait(false);
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Connected + " via " + Properties.Resources.Ethernet, EnumMessageType.Info)).ConfigureAwait(false);

                    await DoAfterConnectTask().ConfigureAwait(false);
                }
                else
                {
                    ConnectETHGlowState = GlowBehavior.GlowState.Error;

                    GlobalReader.IsConnected = false;

                    // The Win32 text is appended only when the library reported a positive error
                    // code. Otherwise only the translated reader error is shown.
                    if (error > 0)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Connect + " via " + Properties.Resources.Ethernet + " (" + TranslateReaderErrorCode.Translate(connectResult) + ": " + new Win32Exception(error).Message + ")",
                            EnumMessageType.Error)).ConfigureAwait(false);
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Connect + " via " + Properties.Resources.Ethernet + " (" + TranslateReaderErrorCode.Translate(connectResult) + ")",
                            EnumMessageType.Error)).ConfigureAwait(false);
                    }
                }
            }

            // Reached on every path, including the skipped case without credentials, so the
            // connect buttons are always re-enabled.
            TryToConnect = false;
        }

        public bool CanDisconnectETH => GlobalReader.IsConnected && !_tryToDisconnect && ApplicationSettings.ConnectionType == EnumConnectionType.ETH;
        public async void DisconnectETH() => DisconnectETHGlowState = await Disconnect() ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;

        /// <summary>
        /// A null text is copied as an empty string, see SetClipboardText.
        /// </summary>
        public void CopyIPAddress() => SetClipboardText(IPAddrAsString);
        /// <summary>
        /// Empties the saved address history. The hostname variant below does the same for
        /// hostnames.
        /// </summary>
        public void ClearIPAddresses() => ApplicationSettings.IPAddresses.Clear();

        public void CopyHostname() => SetClipboardText(Hostname);
        public void ClearHostnames() => ApplicationSettings.Hostnames.Clear();

        /// <summary>
        /// Fire and forget. The duration is passed unchanged to ReaderFunctions.ActivateBuzzerTask,
        /// and its result is not observed here.
        /// </summary>
        public void ActivateBuzzer(ushort duration)
        {
            Task.Run(() => ReaderFunctions.ActivateBuzzerTask(duration));
        }

        /// <summary>
        /// Searching is offered only while no reader is connected and no attempt is running,
        /// because a found reader may start a connect.
        /// </summary>
        public bool CanSearchForReader => !GlobalReader.IsConnected && !_tryToConnect;
        public void SearchForReader()
        {
            // Publishes the search flyout view model itself as the message. Results come back
            // through HandleAsync(SearchForReaderResultClass).
            _eventAggregator.PublishOnCurrentThreadAsync(IoC.Get<FlyoutSearchForReaderViewModel>());
        }

        /// <summary>
        /// Raising the notification is enough because ComPorts rebuilds its list on every read.
        /// </summary>
        public void RefreshComPorts()
        {
            NotifyOfPropertyChange(() => ComPorts);
        }

        /// <summary>
        /// IsBusy brackets the refresh. After ConfigureAwait(false) the reset runs on a pool
        /// thread.
        /// </summary>
        public async void RefreshLinuxModuleCommunicationConfiguration()
        {
            IsBusy = true;

            await RefreshLinuxModuleCommunicationConfigurationTask().ConfigureAwait(false);

            IsBusy = false;
        }

        /// <summary>
        /// Same conditions as a connect, because the switch opens the COM port directly.
        /// </summary>
        public bool CanSwitchTorvozoToKBRP => !GlobalReader.IsConnected && !_tryToConnect;

        /// <summary>
        /// TryToConnect is held for the whole switch, so connect buttons and search stay disabled
        /// while the serial port is in use.
        /// </summary>
        public async void SwitchTorvozoToKBRP()
        {
            TryToConnect = true;

            await SwitchTorvozoToKBRPTask();

            TryToConnect = false;
        }

        /// <summary>
        /// Returns true only when the library reports NOERROR. Only then is the connection flag
        /// cleared, the type set to None, the title cleared and LinuxModuleHasChanged published. On
        /// failure these stay unchanged and an error line is published.
        /// </summary>
        private async Task<bool> Disconnect()
        {
            TryToDisconnect = true;

            bool success;
            // The blocking disconnect call runs on a pool task. TryToDisconnect disables the
            // disconnect buttons meanwhile.
            var disconnectResult = await Task.Run(() => GlobalReader.Reader.DisconnectReader()).ConfigureAwait(false);
            if (disconnectResult == tReaderErrorCode.NOERROR)
            {
                GlobalReader.IsConnected = false;
                ApplicationSettings.ConnectionType = EnumConnectionType.None;
                // A null payload in the UpdateWindowTitle message is the value sent when no reader
                // is connected.
                await _eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(CaliburnMessageType.UpdateWindowTitle, null)).ConfigureAwait(false);
                await _eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(CaliburnMessageType.LinuxModuleHasChanged, null)).ConfigureAwait(false);

                success = true;
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Disconnect + " (" + TranslateReaderErrorCode.Translate(disconnectResult) + ")",
                    EnumMessageType.Error)).ConfigureAwait(false);

                success = false;
            }

            TryToDisconnect = false;

            return success;
        }

        /// <summary>
        /// Runs the post-connect probe sequence with IsBusy set. IsConnected is switched on first,
        /// and each later step checks it again, so the sequence stops doing work once something,
        /// such as Disconnect, clears it.
        /// </summary>
        private async Task DoAfterConnectTask()
        {
            IsBusy = true;

            // Get Device Type Number

            GlobalReader.IsConnected = true;

            // The result of setting normal mode is not checked. The sequence continues whatever
            // the reader answered.
            await ReaderFunctions.SetModeTask(tCommandFunctionMode.normal).ConfigureAwait(false);

            // A failed or timed-out query only produces an error line. GlobalReader's type fields
            // then keep their previous values.
            if (GlobalReader.IsConnected)
            {
                var returnData = await ReaderFunctions.GetDeviceTypeNumberTask().ConfigureAwait(false);
                if (returnData.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!returnData.Timeout)
                    {
                        var deviceTypeString = returnData.ResultData.TypeNumber;
                        // Everything from the first hyphen onward is dropped. For example,
                        // "AB-12-X" gives "AB".
                        var deviceTypeStringCleaned = Regex.Replace(deviceTypeString, @"-.*", string.Empty);

                        // An exact type match wins, and the cleaned form is the fallback. An
                        // unknown type gets the Unknown description, and both LED flags are
                        // assumed true.
                        var readerType = ReaderTypeClass.ReaderTypes.FirstOrDefault(c => c.TypeNumber == deviceTypeString) ??
                                         ReaderTypeClass.ReaderTypes.FirstOrDefault(c => c.TypeNumber == deviceTypeStringCleaned);

                        GlobalReader.ReaderTypeNumber = deviceTypeString;
                        GlobalReader.ReaderTypeNumberClean = deviceTypeStringCleaned;
                        GlobalReader.ReaderTypeDescription = readerType?.Description ?? Resources.Unknown;
                        GlobalReader.HasBasicLED = readerType?.HasBasicLED ?? true;
                        GlobalReader.HasHighEndLED = readerType?.HasHighEndLED ?? true;

                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetDeviceTypeNumber: " + Resources.Successful + ": " + GlobalReader.ReaderTypeNumber + " (" + GlobalReader.ReaderTypeDescription + ")", EnumMessageType.Info)).ConfigureAwait(false);
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetDeviceTypeNumber: " + Resources.Timeout, EnumMessageType.Error)).ConfigureAwait(false);
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetDeviceTypeNumber: " + TranslateReaderErrorCode.Translate(returnData.ReaderErrorCode), EnumMessageType.Error)).ConfigureAwait(false);
                }
            }

            // Get firmware version

            if (GlobalReader.IsConnected)
            {
                var returnData = await ReaderFunctions.GetSwVersionTask().ConfigureAwait(false);
                if (returnData.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!returnData.Timeout)
                    {
                        // The four version parts are stored before the status line and the
                        // UpdateEventClass, which both read the stored value.
                        GlobalReader.FirmwareVersion.Set(returnData.ResultData.HVer, returnData.ResultData.LVer, returnData.ResultData.SubVer, returnData.ResultData.BuildNumber);
                        
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetSwVersion: " + Resources.Successful + ": " + GlobalReader.FirmwareVersion.AsString, EnumMessageType.Info)).ConfigureAwait(false);
                        await _eventAggregator.PublishOnCurrentThreadAsync(new UpdateEventClass(GlobalReader.ReaderTypeNumber, "Firmware", GlobalReader.FirmwareVersion)).ConfigureAwait(false);

                        // Firmware below the LessV30000 threshold makes the Gen2 warning flyout
                        // appear, published like the other flyouts.
                        if (GlobalReader.FirmwareVersion.LessV30000)
                        {
                            var warningGen2ViewModel = IoC.Get<FlyoutGen2WarningViewModel>();

                            await _eventAggregator.PublishOnCurrentThreadAsync(warningGen2ViewModel).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetSwVersion: " + Resources.Timeout, EnumMessageType.Error)).ConfigureAwait(false);
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetSwVersion: " + TranslateReaderErrorCode.Translate(returnData.ReaderErrorCode), EnumMessageType.Error)).ConfigureAwait(false);
                }
            }

            // Get ini host product name

            await GlobalReader.RefreshINIDataTask().ConfigureAwait(false);

            // Check for Linux module

            if (GlobalReader.IsConnected)
            {
                // One token source times out both waits below after
                // ApplicationSettings.CommandTimeout and is disposed when this block ends.
                using var cancellationTokenSource = new CancellationTokenSource(ApplicationSettings.CommandTimeout);

                // Waits for a signal on the configurator channel, then takes the queued reply from
                // its list.
                async Task<RRU4DotNetEventHandler.ClassKBRPTInterProcComm> WaitForRRU4Configurator()
                {
                    await RRU4DotNetEventHandler.EventKBRPTInterProcCommRRU4Configurator.WaitAsync(cancellationTokenSource.Token);

                    return RRU4DotNetEventHandler.ListKBRPTInterProcCommRRU4Configurator.Take();
                }

                // Same for the default channel. A reply on either channel ends the wait.
                async Task<RRU4DotNetEventHandler.ClassKBRPTInterProcComm> WaitForDefault()
                {
                    await RRU4DotNetEventHandler.EventKBRPTInterProcCommDefault.WaitAsync(cancellationTokenSource.Token);

                    return RRU4DotNetEventHandler.ListKBRPTInterProcCommDefault.Take();
                }

                // Both waits are started before the request is sent, so they are already waiting
                // when the reply arrives.
                var tasks = new[] { WaitForRRU4Configurator(), WaitForDefault() };

                // Sends a two-byte payload of zeros to the RRU4Configurator IPC client. Whether a
                // Linux module answers decides HasLinuxModule.
                var returnDataAError = await Task.Run(() => GlobalReader.Reader.KBRPTInterProcComm((ushort)ReaderFunctions.EnumIPCClients.RRU4Configurator, new byte[] { 0x00, 0x00 }));
                if (returnDataAError == tReaderErrorCode.NOERROR)
                {
                    // Whichever wait ends first is taken. A timeout ends it as canceled, and then
                    // HasLinuxModule keeps its previous value.
                    var taskAResult = await Task.WhenAny(tasks);
                    if (taskAResult.Status == TaskStatus.RanToCompletion)
                    {
                        // Cancels the other, still pending wait so it doesn't keep running.
                        cancellationTokenSource.Cancel();

                        var classKBRPTInterProcComm = await taskAResult;
                        if (classKBRPTInterProcComm != null)
                        {
                            // A module counts as present only if the reply carries NOERROR.
                            // LinuxModuleHasChanged is published either way once a reply arrived.
                            GlobalReader.HasLinuxModule = classKBRPTInterProcComm.ResultFlag == tResultFlag.NOERROR;

                            await _eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(CaliburnMessageType.LinuxModuleHasChanged, null));
                        }
                    }
                }
                else
                {
                    // When the request couldn't be sent, both waits are cancelled at once instead
                    // of running until the timeout.
                    cancellationTokenSource.Cancel();
                }
            }

            // Get firmware version of Linux module

            if (GlobalReader.IsConnected && GlobalReader.HasLinuxModule)
            {
                // The reply is ASCII text. All four checks (reader error, timeout, result flag,
                // non-empty data) must pass before parsing.
                var returnData = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetLinuxVersion).ConfigureAwait(false);
                if (returnData.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!returnData.Timeout)
                    {
                        if (returnData.ResultFlag == tResultFlag.NOERROR)
                        {
                            if (returnData.ResultData != null && returnData.ResultData.Length != 0)
                            {
                                var regexMatch = Regex.Match(Encoding.ASCII.GetString(returnData.ResultData), @"(?<High>\d+).(?<Low>\d+).(?<Sub>\d+).(?<Build>\d+)");
                                if (regexMatch.Success)
                                {
                                    // TryParse results are ignored, so a part that overflows its
                                    // type stays 0 instead of failing the version.
                                    ushort.TryParse(regexMatch.Groups["High"].Value, out var high);
                                    ushort.TryParse(regexMatch.Groups["Low"].Value, out var low);
                                    ushort.TryParse(regexMatch.Groups["Sub"].Value, out var sub);
                                    uint.TryParse(regexMatch.Groups["Build"].Value, out var build);

                                    GlobalReader.LinuxModuleFirmwareVersion.Set(high, low, sub, build);

                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetLinuxVersion: " + Resources.Successful + ": " + GlobalReader.LinuxModuleFirmwareVersion.AsString, EnumMessageType.Info)).ConfigureAwait(false);
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new UpdateEventClass(GlobalReader.ReaderTypeNumber, "Linux", GlobalReader.LinuxModuleFirmwareVersion)).ConfigureAwait(false);
                                }
                                else
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetLinuxVersion: " + Resources.InvalidData, EnumMessageType.Error)).ConfigureAwait(false);
                                }
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetLinuxVersion: " + Resources.NoData, EnumMessageType.Error)).ConfigureAwait(false);
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetLinuxVersion: " + TranslateResultFlag.Translate(returnData.ResultFlag), EnumMessageType.Error)).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetLinuxVersion: " + Resources.Timeout, EnumMessageType.Error)).ConfigureAwait(false);
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetLinuxVersion: " + TranslateReaderErrorCode.Translate(returnData.ReaderErrorCode), EnumMessageType.Error)).ConfigureAwait(false);
                }
            }

            // Get linux kernel version

            if (GlobalReader.IsConnected && GlobalReader.HasLinuxModule)
            {
                var returnData = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetKernelVersion).ConfigureAwait(false);
                if (returnData.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!returnData.Timeout)
                    {
                        if (returnData.ResultFlag == tResultFlag.NOERROR)
                        {
                            if (returnData.ResultData != null && returnData.ResultData.Length != 0)
                            {
                                // Kernel versions have three parts. The build is stored as null.
                                var regexMatch = Regex.Match(Encoding.ASCII.GetString(returnData.ResultData), @"(?<High>\d+).(?<Low>\d+).(?<Sub>\d+)");
                                if (regexMatch.Success)
                                {
                                    ushort.TryParse(regexMatch.Groups["High"].Value, out var high);
                                    ushort.TryParse(regexMatch.Groups["Low"].Value, out var low);
                                    ushort.TryParse(regexMatch.Groups["Sub"].Value, out var sub);

                                    GlobalReader.LinuxKernelVersion.Set(high, low, sub, null, true);

                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetKernelVersion: " + Resources.Successful + ": " + GlobalReader.LinuxKernelVersion.AsString, EnumMessageType.Info)).ConfigureAwait(false);
                                }
                                else
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetKernelVersion: " + Resources.InvalidData, EnumMessageType.Error)).ConfigureAwait(false);
                                }
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetKernelVersion: " + Resources.NoData, EnumMessageType.Error)).ConfigureAwait(false);
                            }
                        } 
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetKernelVersion: " + TranslateResultFlag.Translate(returnData.ResultFlag), EnumMessageType.Error)).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetKernelVersion: " + Resources.Timeout, EnumMessageType.Error)).ConfigureAwait(false);
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetKernelVersion: " + TranslateReaderErrorCode.Translate(returnData.ReaderErrorCode), EnumMessageType.Error)).ConfigureAwait(false);
                }
            }

            // Get Linux module app versions

            if (GlobalReader.IsConnected && GlobalReader.HasLinuxModule)
            {
                // The reply is a run of zero-terminated UTF-8 strings in groups of three: id, name
                // and version. Each group is published as an UpdateEventClass. Any failed check
                // skips the whole list silently.
                var taskResultGetAllApps = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetAllApps);
                if (taskResultGetAllApps.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetAllApps.Timeout && taskResultGetAllApps.ResultFlag == tResultFlag.NOERROR && taskResultGetAllApps.ResultData != null && taskResultGetAllApps.ResultData.Length != 0)
                {
                    var indexOfUUID = 0;

                    var taskResultGetAllAppsDataLength = taskResultGetAllApps.ResultData.Length;

                    // The loop ends when the remaining count drops to zero or below, or when any
                    // of the three terminators is missing.
                    while (taskResultGetAllAppsDataLength > 0)
                    {
                        // Each index points just past a zero byte. IndexOf returns -1 when there
                        // is none, which becomes 0 here and stops parsing.
                        var indexOfUUIDNextZero = Array.IndexOf(taskResultGetAllApps.ResultData, (byte)0, indexOfUUID) + 1;
                        if (indexOfUUIDNextZero == 0)
                        {
                            break;
                        }

                        var indexOfName = Array.IndexOf(taskResultGetAllApps.ResultData, (byte)0, indexOfUUIDNextZero) + 1;
                        if (indexOfName == 0)
                        {
                            break;
                        }

                        var indexOfNext = Array.IndexOf(taskResultGetAllApps.ResultData, (byte)0, indexOfName) + 1;
                        if (indexOfNext == 0)
                        {
                            break;
                        }

                        // Worked example: "ab\0c\0d\0" gives next-zero 3, name 5 and next 7. The
                        // lengths 2, 1 and 1 yield "ab", "c" and "d".
                        var uuid = Encoding.UTF8.GetString(taskResultGetAllApps.ResultData, indexOfUUID, indexOfUUIDNextZero - indexOfUUID - 1);
                        var name = Encoding.UTF8.GetString(taskResultGetAllApps.ResultData, indexOfUUIDNextZero, indexOfName - indexOfUUIDNextZero - 1);
                        var version = Encoding.UTF8.GetString(taskResultGetAllApps.ResultData, indexOfName, indexOfNext - indexOfName - 1);

                        await _eventAggregator.PublishOnCurrentThreadAsync(new UpdateEventClass(uuid, name, new VersionClass(version)));

                        // With that example the remaining count drops by 8 and the next group
                        // starts at index 8, one byte after the third terminator.
                        taskResultGetAllAppsDataLength -= indexOfNext - indexOfUUID + 1;
                        indexOfUUID = indexOfNext + 1;
                    }
                }
            }

            // The network configuration list is loaded as part of connecting only when a Linux
            // module was detected.
            if (GlobalReader.IsConnected && GlobalReader.HasLinuxModule)
            {
                await RefreshLinuxModuleCommunicationConfigurationTask().ConfigureAwait(false);
            }

            // Get EVSANEX firmware version

            if (GlobalReader.IsConnected)
            {
                // The EVSANEX is considered present when port 1 answers without error or timeout
                // and the flag is anything but NONSPECIFIC.
                var returnData = await ReaderFunctions.EVSANEXGetPortInfoTask(1).ConfigureAwait(false);

                GlobalReader.HasEVSANEX = returnData.ReaderErrorCode == tReaderErrorCode.NOERROR && !returnData.Timeout && (returnData.ResultData.ResultFlag != tResultFlag.NONSPECIFIC);

                if (GlobalReader.HasEVSANEX)
                {
                    var returnDataSwVersion = await ReaderFunctions.EVSANEXGetSwVersionTask().ConfigureAwait(false);
                    if (returnDataSwVersion.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (!returnDataSwVersion.Timeout)
                        {
                            if (returnDataSwVersion.ResultData.ResultFlag == tResultFlag.NOERROR)
                            {
                                GlobalReader.EVSANEXFirmwareVersion.Set(returnDataSwVersion.ResultData.HVer, returnDataSwVersion.ResultData.LVer, returnDataSwVersion.ResultData.SubVer, returnDataSwVersion.ResultData.Build);

                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("EVSANEXGetSwVersion: " + Resources.Successful + ": " + GlobalReader.EVSANEXFirmwareVersion.AsString, EnumMessageType.Info)).ConfigureAwait(false);
                            }
                            else
                            {
                                // A non-NOERROR flag is shown in development mode as an error.
                                // Otherwise it is shown as info only when the flag isn't
                                // NONSPECIFIC, and NONSPECIFIC is then silently dropped.
                                if (GlobalDevelopment.DevelopmentTrue || (returnDataSwVersion.ResultData.ResultFlag != tResultFlag.NONSPECIFIC))
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("EVSANEXGetSwVersion: " + TranslateResultFlag.Translate(returnDataSwVersion.ResultData.ResultFlag), GlobalDevelopment.DevelopmentTrue ? EnumMessageType.Error : EnumMessageType.Info)).ConfigureAwait(false);
                                }
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("EVSANEXGetSwVersion: " + Resources.Timeout, EnumMessageType.Error)).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetSwVersion: " + TranslateReaderErrorCode.Translate(returnDataSwVersion.ReaderErrorCode), EnumMessageType.Error)).ConfigureAwait(false);
                    }
                }
            }

            // Set reader inputs and outputs

            if (GlobalReader.IsConnected)
            {
                // Four GPIO input and four output descriptors are built, each tied to its config
                // ids.
                var gpioInput = new List<GPIOInputClass>
                {
                    new GPIOInputClass(0, tConfigId.CID_SENSORSTAND_VALUE, tConfigId.CID_SENSORSTAND_VALUE_0),
                    new GPIOInputClass(1, tConfigId.CID_SENSORSTAND_VALUE_1, tConfigId.CID_SENSORSTAND_VALUE_1_0),
                    new GPIOInputClass(2, tConfigId.CID_SENSORSTAND_VALUE_2, tConfigId.CID_SENSORSTAND_VALUE_2_0),
                    new GPIOInputClass(3, tConfigId.CID_SENSORSTAND_VALUE_3, tConfigId.CID_SENSORSTAND_VALUE_3_0)
                };

                var gpioOutput = new List<GPIOOutputClass>
                {
                    new GPIOOutputClass(0, tConfigId.CID_SENSORSTAND, tConfigId.CID_GPIO0_SELECT, tConfigId.CID_GPIO0_FUNCTION, tConfigId.CID_GPIO0_VALUE_TIME, tConfigId.CID_SENSORSTAND_0),
                    new GPIOOutputClass(1, tConfigId.CID_SENSORSTAND_1, tConfigId.CID_GPIO1_SELECT, tConfigId.CID_GPIO1_FUNCTION, tConfigId.CID_GPIO1_VALUE_TIME, tConfigId.CID_SENSORSTAND_1_0),
                    new GPIOOutputClass(2, tConfigId.CID_SENSORSTAND_2, tConfigId.CID_GPIO2_SELECT, tConfigId.CID_GPIO2_FUNCTION, tConfigId.CID_GPIO2_VALUE_TIME, tConfigId.CID_SENSORSTAND_2_0),
                    new GPIOOutputClass(3, tConfigId.CID_SENSORSTAND_3, tConfigId.CID_GPIO3_SELECT, tConfigId.CID_GPIO3_FUNCTION, tConfigId.CID_GPIO3_VALUE_TIME, tConfigId.CID_SENSORSTAND_3_0)
                };

                // Only the first NumberOfGPIs inputs and NumberOfGPOs outputs are kept. For
                // example, 2 inputs means RemoveRange(2, 2) leaves entries 0 and 1.
                gpioInput.RemoveRange(GlobalReader.NumberOfGPIs, gpioInput.Count - GlobalReader.NumberOfGPIs);
                gpioOutput.RemoveRange(GlobalReader.NumberOfGPOs, gpioOutput.Count - GlobalReader.NumberOfGPOs);

                GlobalReader.Inputs = gpioInput;
                GlobalReader.Outputs = gpioOutput;
            }

            if (GlobalReader.IsConnected)
            {
                var taskResultGetAllAppsDataLength = 0;

                // Queries select filters 0 through 31 and counts those that are on, reusing the
                // variable named above as the counter. The first failed, timed-out or non-NOERROR
                // reply ends the scan, so later filters aren't counted.
                for (byte selectFilter = 0; selectFilter < 32 && GlobalReader.IsConnected; selectFilter++)
                {
                    var returnData = await ReaderFunctions.GetSelectFilterOnOffTask(selectFilter).ConfigureAwait(false);
                    if (returnData.ReaderErrorCode != tReaderErrorCode.NOERROR || returnData.Timeout || returnData.ResultData.ResultFlag != tResultFlag.NOERROR)
                    {
                        break;
                    }

                    if (returnData.ResultData.OnOffFlag == tOnOffFlag.on)
                    {
                        taskResultGetAllAppsDataLength++;
                    }
                }

                if (GlobalReader.IsConnected)
                {
                    // Zero active filters is reported as info. Any active filter is reported as a
                    // warning with the count.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Properties.Resources.ActiveSelectFilter}: {taskResultGetAllAppsDataLength}", taskResultGetAllAppsDataLength == 0 ? EnumMessageType.Info : EnumMessageType.Warning)).ConfigureAwait(false);
                }
            }

            // Get reader error status

            if (GlobalReader.IsConnected)
            {
                var taskResultGetErrorStatus = await ReaderFunctions.GetErrorStatusTask().ConfigureAwait(false);
                if (taskResultGetErrorStatus.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetErrorStatus.Timeout && taskResultGetErrorStatus.ResultData.ErrorStatus > 0)
                {
                    // Each set bit of ErrorStatus gives one status line. For example, a status of
                    // 5 reports bits 0 and 2.
                    for (var errorBit = 0; errorBit < 32; errorBit++)
                    {
                        if ((taskResultGetErrorStatus.ResultData.ErrorStatus & (1 << errorBit)) > 0)
                        {
                            // A bit must be defined in EnumReaderMessage and have a ReaderMessages
                            // entry to get its text. Otherwise the bit number is shown after the
                            // unknown-error text.
                            if (Enum.IsDefined(typeof(EnumReaderMessage), errorBit))
                            {
                                var readerMessage = ReaderMessageClass.ReaderMessages.FirstOrDefault(c => (int)c.Value == errorBit);
                                if (readerMessage != null)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Properties.Resources.ReaderErrorStatus}: {readerMessage.Key}", EnumMessageType.Error)).ConfigureAwait(false);
                                }
                                else
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Properties.Resources.ReaderErrorStatus}: {Properties.Resources.UnknownError}: {errorBit}", EnumMessageType.Error)).ConfigureAwait(false);
                                }
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Properties.Resources.ReaderErrorStatus}: {Properties.Resources.UnknownError}: {errorBit}", EnumMessageType.Error)).ConfigureAwait(false);
                            }
                        }
                    }
                }
            }

            // Get communication standard

            if (GlobalReader.IsConnected)
            {
                var taskResultGetCommunicationStandard = await ReaderFunctions.GetCommunicationStandardTask();
                if (taskResultGetCommunicationStandard.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!taskResultGetCommunicationStandard.Timeout)
                    {
                        var communicationStandard = taskResultGetCommunicationStandard.ResultData.CommunicationStandard;
                        // NoCommunicationStandard is published when the reader reports either of
                        // these two standards. Any other standard produces no message.
                        if (communicationStandard == tCommunicationStandard.EN_18000_3_M3 || communicationStandard == tCommunicationStandard.EPC_Gen2)
                        {
                            await _eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(CaliburnMessageType.NoCommunicationStandard, null));
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetCommunicationStandard: " + Resources.Timeout, EnumMessageType.Error)).ConfigureAwait(false);
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetCommunicationStandard: " + TranslateReaderErrorCode.Translate(taskResultGetCommunicationStandard.ReaderErrorCode), EnumMessageType.Error)).ConfigureAwait(false);
                }
            }

            // Reached after every step, whether the steps ran or were skipped, so the busy
            // indicator always clears.
            IsBusy = false;
        }

        /// <summary>
        /// Requests the Hostname and Network sections, turns each Network child into a
        /// LinuxConfigurationClass after a leading General entry, and publishes the list through
        /// GlobalReader. The previous selection index is restored where possible.
        /// </summary>
        private async Task RefreshLinuxModuleCommunicationConfigurationTask()
        {
            var previousSelectedIndex = _linuxModuleConfigurationSelectedIndex;
            var linuxModuleConfigurations = new List<LinuxConfigurationClass>();

            // Clearing the selection first keeps a stale index from pointing into the list while
            // it is replaced.
            LinuxModuleConfigurationSelectedIndex = -1;

            byte[] getConfigBuffer;
            using (var memoryStream = new MemoryStream())
            {
                // The request is an RRU4Configuration element with empty Hostname and Network
                // children, written with the application's reader XML settings.
                using (var xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, "RRU4Configuration", null).ConfigureAwait(false);

                    await xmlWriter.WriteElementStringAsync(null, "Hostname", null, null).ConfigureAwait(false);
                    await xmlWriter.WriteElementStringAsync(null, "Network", null, null).ConfigureAwait(false);

                    await xmlWriter.WriteEndElementAsync().ConfigureAwait(false);
                    await xmlWriter.WriteEndDocumentAsync().ConfigureAwait(false);
                    await xmlWriter.FlushAsync().ConfigureAwait(false);
                }

                await memoryStream.FlushAsync().ConfigureAwait(false);

                getConfigBuffer = memoryStream.ToArray();
            }

            // The request bytes go to the configurator with the GetConfig command, and the reply
            // is parsed as XML.
            var returnData = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetConfig, getConfigBuffer).ConfigureAwait(false);
            if (returnData.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!returnData.Timeout)
                {
                    if (returnData.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (returnData.ResultData != null && returnData.ResultData.Length != 0)
                        {
                            try
                            {
                                // The expected XML is:
                                // <RRU4Configuration>
                                //      <Hostname></Hostname>
                                //      <Network>
                                //          <eth0>
                                //              <DHCPForIPv4>false</DHCPForIPv4>
                                //              <IPv4Address>192.168.1.108</IPv4Address>
                                //              <IPv4NetworkMask>255.255.255.0</IPv4NetworkMask>
                                //              <IPv4Gateway>192.168.1.1</IPv4Gateway>
                                //              <AdminStatus>true</AdminStatus>
                                //              <OperationalStatus>true</OperationalStatus>
                                //              <HardwareAddress>11:11:11:11:11:11</HardwareAddress>
                                //          </eth0>
                                //      </Network>
                                // </RRU4Configuration>

                                var xmlDocument = new XmlDocument();

                                using (var memoryStream = new MemoryStream(returnData.ResultData))
                                {
                                    // A malformed reply throws here. The catch below reports the
                                    // exception message, and the list stays empty.
                                    xmlDocument.Load(memoryStream);

                                    // A General entry is always added first once the XML has
                                    // loaded, even when the reply has no Network section.
                                    var linuxConfigurationGeneral = IoC.Get<LinuxConfigurationClass>();
                                    linuxConfigurationGeneral.LinuxInterfaceType = LinuxConfigurationClass.EnumLinuxInterfaceType.General;
                                    linuxConfigurationGeneral.Interface = Resources.General;
                                    linuxModuleConfigurations.Add(linuxConfigurationGeneral);

                                    // A missing RRU4Configuration or Network element makes the
                                    // chain null, so only the General entry remains.
                                    var networkNodes = xmlDocument.SelectSingleNode("RRU4Configuration")?.SelectSingleNode("Network")?.ChildNodes;
                                    if (networkNodes != null)
                                    {
                                        foreach (XmlNode networkInterfaceNode in networkNodes)
                                        {
                                            var linuxConfiguration = IoC.Get<LinuxConfigurationClass>();

                                            linuxConfiguration.Interface = networkInterfaceNode.Name;

                                            if (linuxConfiguration.Interface != null)
                                            {
                                                // The first matching substring decides the type,
                                                // checked case-insensitively in the order eth, wlan,
                                                // hci, gsm. "eth0" gives ETH and "wlan0" gives WLAN.
                                                // A name matching none keeps the type the new
                                                // instance already had.
                                                linuxConfiguration.LinuxInterfaceType = linuxConfiguration.Interface.ToLower() switch
                                                {
                                                    var id when id.Contains("eth".ToLower()) => LinuxConfigurationClass.EnumLinuxInterfaceType.ETH,
                                                    var id when id.Contains("wlan".ToLower()) => LinuxConfigurationClass.EnumLinuxInterfaceType.WLAN,
                                                    var id when id.Contains("hci".ToLower()) => LinuxConfigurationClass.EnumLinuxInterfaceType.Bluetooth,
                                                    var id when id.Contains("gsm".ToLower()) => LinuxConfigurationClass.EnumLinuxInterfaceType.GSM,
                                                    _ => linuxConfiguration.LinuxInterfaceType
                                                };
                                            }

                                            linuxModuleConfigurations.Add(linuxConfiguration);
                                        }
                                    }
                                }

                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetConfig: " + Resources.Successful, EnumMessageType.Info)).ConfigureAwait(false);

                                RefreshLinuxModuleCommunicationConfigurationGlowState = GlowBehavior.GlowState.OK;
                            }
                            catch (Exception ex)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetConfig: " + ex.Message, EnumMessageType.Error)).ConfigureAwait(false);

                                RefreshLinuxModuleCommunicationConfigurationGlowState = GlowBehavior.GlowState.Error;
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetConfig: " + Resources.NoData, EnumMessageType.Error)).ConfigureAwait(false);

                            RefreshLinuxModuleCommunicationConfigurationGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetConfig: " + TranslateResultFlag.Translate(returnData.ResultFlag), EnumMessageType.Error)).ConfigureAwait(false);

                        RefreshLinuxModuleCommunicationConfigurationGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetConfig: " + Resources.Timeout, EnumMessageType.Error)).ConfigureAwait(false);

                    RefreshLinuxModuleCommunicationConfigurationGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("RRU4Configurator: GetConfig: " + TranslateReaderErrorCode.Translate(returnData.ReaderErrorCode), EnumMessageType.Error)).ConfigureAwait(false);

                RefreshLinuxModuleCommunicationConfigurationGlowState = GlowBehavior.GlowState.Error;
            }

            // The published collection is replaced on every path, so a failed request leaves an
            // empty list rather than the old one.
            GlobalReader.LinuxModuleConfigurations = new BindableCollection<LinuxConfigurationClass>(linuxModuleConfigurations);

            // The old index is kept only if it still fits. For example, index 3 with only 2
            // entries becomes 0, and -1 also becomes 0, even for an empty list.
            if (previousSelectedIndex == -1 || linuxModuleConfigurations.Count <= previousSelectedIndex)
            {
                previousSelectedIndex = 0;
            }

            LinuxModuleConfigurationSelectedIndex = previousSelectedIndex;
        }

        /// <summary>
        /// Does nothing unless a COM port and baud rate are saved. Flow control isn't needed here.
        /// </summary>
        private async Task SwitchTorvozoToKBRPTask()
        {
            if (ApplicationSettings.ComPort != null && ApplicationSettings.BaudRate != null)
            {
                try
                {
                    // The port is opened with the saved name and baud rate and a fixed 8 data
                    // bits, no parity and one stop bit. It is disposed when the try block ends.
                    using var serialPort = new SerialPort(ApplicationSettings.ComPort.Key, (int)ApplicationSettings.BaudRate.Value, Parity.None, 8, StopBits.One);

                    // Open blocks, so it runs on a pool task. Failures to open surface as
                    // exceptions caught below.
                    await Task.Run(serialPort.Open).ConfigureAwait(false);

                    if (serialPort.IsOpen)
                    {
                        // A fixed byte sequence written as is. No part of it comes from the
                        // settings.
                        var commands = new byte[] { 0x1F, 0x30, 0x30, 0x30, 0x31, 0xFF, 0x33, 0x46, 0x04 };

                        await serialPort.BaseStream.WriteAsync(commands, 0, commands.Length).ConfigureAwait(false);
                        await serialPort.BaseStream.FlushAsync().ConfigureAwait(false);

                        // Success can't be confirmed here, because nothing is read back from the
                        // port after writing.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("Torvozo -> KBRP: Maybe successful, try it", EnumMessageType.Going)).ConfigureAwait(false);
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("Torvozo -> KBRP: Can't open port", EnumMessageType.Error)).ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"Torvozo -> KBRP: {ex.Message}", EnumMessageType.Error)).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Tries up to ten times, waiting 100 ms after each failure. At worst it blocks the caller
        /// for about one second. Only when all attempts fail is the last exception message
        /// published.
        /// </summary>
        private void SetClipboardText(string text)
        {
            var success = false;
            string exceptionMessage = null;

            text ??= string.Empty;

            // The loop ends at the first successful SetText. Each failed attempt overwrites the
            // saved message with the newest exception text.
            for (var i = 0; i < 10 && !success; i++)
            {
                try
                {
                    Clipboard.SetText(text);

                    success = true;
                }
                catch (Exception ex)
                {
                    exceptionMessage = ex.Message;

                    Thread.Sleep(100);
                }
            }

            if (exceptionMessage != null && !success)
            {
                _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(exceptionMessage, EnumMessageType.Error));
            }
        }

        /// <summary>
        /// A connect notice refreshes every command guard. A disconnect notice also clears the
        /// firmware versions, the GPIO lists and the Linux configuration state, resets IsBusy and
        /// publishes the Disconnected status line. Other message types are ignored.
        /// </summary>
        public async Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                case CaliburnMessageType.ReaderConnected:
                    NotifyOfPropertyChange(() => CanConnectCOM);
                    NotifyOfPropertyChange(() => CanSwitchTorvozoToKBRP);
                    NotifyOfPropertyChange(() => CanDisconnectCOM);
                    NotifyOfPropertyChange(() => CanConnectUSB);
                    NotifyOfPropertyChange(() => CanDisconnectUSB);
                    NotifyOfPropertyChange(() => CanConnectETH);
                    NotifyOfPropertyChange(() => CanDisconnectETH);
                    NotifyOfPropertyChange(() => CanSearchForReader);
                    break;

                case CaliburnMessageType.ReaderDisconnected:
                    NotifyOfPropertyChange(() => CanConnectCOM);
                    NotifyOfPropertyChange(() => CanDisconnectCOM);
                    NotifyOfPropertyChange(() => CanConnectUSB);
                    NotifyOfPropertyChange(() => CanDisconnectUSB);
                    NotifyOfPropertyChange(() => CanConnectETH);
                    NotifyOfPropertyChange(() => CanDisconnectETH);
                    NotifyOfPropertyChange(() => CanSearchForReader);

                    GlobalReader.FirmwareVersion.Clear();
                    GlobalReader.EVSANEXFirmwareVersion.Clear();
                    GlobalReader.LinuxModuleFirmwareVersion.Clear();
                    GlobalReader.LinuxKernelVersion.Clear();
                    GlobalReader.Inputs = null;
                    GlobalReader.Outputs = null;

                    IsLinuxModuleCommunicationConfigurationExpanded = false;
                    // Setting null here doesn't start any OnActivate, because the setter only does
                    // that for a non-null configuration.
                    LinuxModuleConfiguration = null;
                    LinuxModuleConfigurationSelectedIndex = -1;

                    IsBusy = false;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Disconnected, EnumMessageType.Info), cancellationToken);

                    break;
            }
        }

        /// <summary>
        /// Fills the Ethernet fields from a search result and, when the result asks for a direct
        /// connect and the guards allow it, starts a plain Ethernet connect without credentials.
        /// </summary>
        public Task HandleAsync(SearchForReaderResultClass searchForReaderResult, CancellationToken cancellationToken)
        {
            // IP mode is switched on before the address is assigned, so the IPAddrAsString setter
            // validates in IP mode and sets the error flag and ETHPort that the check below relies
            // on.
            ConnectWithIPAddress = true;

            IPAddrAsString = searchForReaderResult.IPAddress;
            Hostname = searchForReaderResult.Name;

            SearchForReaderGlowState = GlowBehavior.GlowState.OK;

            // Connects only when the reader isn't connected, no attempt is running, and the found
            // address passed validation.
            if (searchForReaderResult.DirectConnect && !GlobalReader.IsConnected && !_tryToConnect && !_ipAddrAsStringHasError)
            {
                SecureConnection = false;

                // SecureConnection is cleared first, so ConnectETHTask doesn't skip the connect
                // for lack of SSH credentials.
                Task.Run(() => ConnectETHTask(tCommunicationType.Ethernet, null, null), cancellationToken);
            }

            return Task.CompletedTask;
        }
    }
}
