/*
 * Holds the state of one connected reader as bindable properties and refreshes that state from the
 * reader. RefreshINIDataTask runs its queries in a fixed order. First a custom command returns
 * hardware data as INI text. Then the license key INI can cut the port count and add communication
 * standards and features. A second custom command can only remove standards and features, and the
 * profile list comes last before every property is assigned. Setting IsConnected to false wipes
 * most of this state, and HandleAsync reruns the refresh whenever an internal license-key-changed
 * message arrives. Only one instance may ever be constructed.
 */
using Caliburn.Micro;
using RRU4DotNet;
using ReaderStartV3.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static ReaderStartV3.Caliburn.CaliburnMessageClass;
using static ReaderStartV3.Classes.AntennaPortClass;
using static ReaderStartV3.Classes.AllowedFeatureClass;
using static ReaderStartV3.Classes.CommunicationProfileClass;
using static ReaderStartV3.Classes.CommunicationStandardClass;
using static ReaderStartV3.Classes.GPIOInputClass;
using static ReaderStartV3.Classes.GPIOOutputClass;
using static ReaderStartV3.Classes.FrequencyRangeClass;
using static ReaderStartV3.Classes.INIParser;
using static ReaderStartV3.Helper.TranslateReaderErrorCode;
using static ReaderStartV3.Helper.TranslateResultFlag;
using static ReaderFunctionsClass.ReaderFunctions;
using static RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler;
using static System.String;

namespace ReaderStartV3.Globals
{
    /// <summary>
    /// Caliburn.Micro property-change base plus a message handler. The constructor subscribes this
    /// object to the event aggregator, so HandleAsync receives every CaliburnMessageClass message
    /// that is published.
    /// </summary>
    internal class GlobalReader : PropertyChangedBase, IGlobalReader, IHandle<ReaderStartV3.Caliburn.CaliburnMessageClass>
    {
        private bool _connected;
        /// <summary>
        /// Connection flag whose setter drives connect and disconnect handling. Assigning the value
        /// it already holds returns at once, so the messages below are published only on a real
        /// change.
        /// </summary>
        public bool IsConnected
        {
            get => _connected;
            set
            {
                if (_connected == value) return;
                _connected = value;
                // Going true only announces ReaderConnected. The reader data itself is filled in
                // by RefreshINIDataTask, not here.
                if (_connected) _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Caliburn.CaliburnMessageClass(ReaderStartV3.Caliburn.EnumMessageType.ReaderConnected));
                else
                {
                    // Going false announces ReaderDisconnected first. It then resets the cached
                    // reader data below, so bindings stop showing the previous reader's values.
                    _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Caliburn.CaliburnMessageClass(ReaderStartV3.Caliburn.EnumMessageType.ReaderDisconnected));
                    // Hardware counts return to 0, so views built from them show no antenna ports
                    // and no GPIO lines.
                    NumberOfAntennaPorts = 0;
                    NumberOfGPIs = 0;
                    NumberOfGPOs = 0;
                    SJCPresent = false;
                    AICPresent = false;
                    TMNPresent = false;
                    // On disconnect PortPowerLimit becomes 0, whereas a refresh that finds no
                    // limit leaves it null.
                    PortPowerLimit = 0;
                    // The version holders are getter-only objects created once, so they are
                    // cleared in place rather than replaced, and anyone holding a reference sees
                    // the cleared state.
                    FirmwareVersion.Clear();
                    EVSANEXFirmwareVersion.Clear();
                    LinuxModuleFirmwareVersion.Clear();
                    // These collections stay null until the first refresh assigns them, hence the
                    // null-conditional Clear. The collection objects are emptied, not swapped for
                    // new ones.
                    LinuxModuleConfigurations?.Clear();
                    AntennaPorts?.Clear();
                    CommunicationProfiles?.Clear();
                    // Identity strings go to Empty rather than null, so text bindings and the
                    // SerialNumberRevision composite show blank text.
                    ReaderTypeNumber = Empty;
                    ReaderTypeDescription = Empty;
                    ReaderSerialNumber = Empty;
                    PCBTypeNumber = Empty;
                    IdentityNumber = 0;
                    Revision = Empty;
                    // _connected is already false at this point, so this assignment hits the
                    // equality guard and returns without re-entering the reset.
                    IsConnected = false;
                    IsSecureConnected = false;
                    SecureConnectedUsername = null;
                    // Module and LED capability flags are cleared together with the connection
                    // data.
                    HasLinuxModule = false;
                    HasEVSANEX = false;
                    HasHighEndLED = false;
                    HasBasicLED = false;
                }
                // The change notification is raised after the reset, so a listener reacting to
                // IsConnected reads the cleared values.
                NotifyOfPropertyChange(nameof(IsConnected));
            }
        }

        private bool _secureConnected;
        /// <summary>
        /// Equality-guarded flag; the disconnect path clears it along with SecureConnectedUsername.
        /// </summary>
        public bool IsSecureConnected
        {
            get => _secureConnected;
            set
            {
                if (_secureConnected == value) return;
                _secureConnected = value;
                NotifyOfPropertyChange(nameof(IsSecureConnected));
            }
        }

        private string _secureConnectedUsername;
        /// <summary>
        /// Set to null on disconnect, unlike the other string fields, which are reset to Empty. The
        /// guard compares string contents, so assigning equal text raises no notification.
        /// </summary>
        public string SecureConnectedUsername
        {
            get => _secureConnectedUsername;
            set
            {
                if (_secureConnectedUsername == value) return;
                _secureConnectedUsername = value;
                NotifyOfPropertyChange(nameof(SecureConnectedUsername));
            }
        }

        /// <summary>
        /// Four shared version holders; consumers keep the same references across connects. During
        /// a refresh, FirmwareVersion is compared against each communication standard's minimum
        /// firmware version.
        /// </summary>
        public ReaderStartV3.Classes.VersionClass FirmwareVersion { get; } = new ReaderStartV3.Classes.VersionClass();
        public ReaderStartV3.Classes.VersionClass EVSANEXFirmwareVersion { get; } = new ReaderStartV3.Classes.VersionClass();
        public ReaderStartV3.Classes.VersionClass LinuxModuleFirmwareVersion { get; } = new ReaderStartV3.Classes.VersionClass();
        public ReaderStartV3.Classes.VersionClass LinuxKernelVersion { get; } = new ReaderStartV3.Classes.VersionClass();

        private int _numberOfAntennaPorts;
        /// <summary>
        /// Port count after the license and second-custom-command overrides, assigned at the end of
        /// RefreshINIDataTask. It can be larger than AntennaPorts.Count, because the refresh only
        /// ever trims the port list and never extends it.
        /// </summary>
        public int NumberOfAntennaPorts
        {
            get => _numberOfAntennaPorts;
            set
            {
                if (_numberOfAntennaPorts == value) return;
                _numberOfAntennaPorts = value;
                NotifyOfPropertyChange(nameof(NumberOfAntennaPorts));
            }
        }

        private int _numberOfGPIs;
        /// <summary>
        /// Number of general-purpose inputs; a refresh sets 4 when the reader omits the value or
        /// the hardware query fails.
        /// </summary>
        public int NumberOfGPIs
        {
            get => _numberOfGPIs;
            set
            {
                if (_numberOfGPIs == value) return;
                _numberOfGPIs = value;
                NotifyOfPropertyChange(nameof(NumberOfGPIs));
            }
        }

        private List<ReaderStartV3.Classes.GPIOInputClass> _inputs;
        /// <summary>
        /// No equality check here, so every assignment raises a notification, even when the same
        /// list instance is assigned again.
        /// </summary>
        public List<ReaderStartV3.Classes.GPIOInputClass> Inputs
        {
            get => _inputs;
            set
            {
                _inputs = value;
                NotifyOfPropertyChange(nameof(Inputs));
            }
        }

        private int _numberOfGPOs;
        /// <summary>
        /// Number of general-purpose outputs; a refresh falls back to 4 exactly like the input
        /// count.
        /// </summary>
        public int NumberOfGPOs
        {
            get => _numberOfGPOs;
            set
            {
                if (_numberOfGPOs == value) return;
                _numberOfGPOs = value;
                NotifyOfPropertyChange(nameof(NumberOfGPOs));
            }
        }

        private List<ReaderStartV3.Classes.GPIOOutputClass> _outputs;
        /// <summary>
        /// Like Inputs, this setter notifies on every assignment, including the same instance.
        /// </summary>
        public List<ReaderStartV3.Classes.GPIOOutputClass> Outputs
        {
            get => _outputs;
            set
            {
                _outputs = value;
                NotifyOfPropertyChange(nameof(Outputs));
            }
        }

        private bool _sjcPresent;
        /// <summary>
        /// True when either SJCPresent or SJCInternalPresent in the RFTuning section of the
        /// hardware INI is above zero.
        /// </summary>
        public bool SJCPresent
        {
            get => _sjcPresent;
            set
            {
                if (_sjcPresent == value) return;
                _sjcPresent = value;
                NotifyOfPropertyChange(nameof(SJCPresent));
            }
        }

        private bool _aicPresent;
        /// <summary>
        /// Read from the RFTuning section; a missing key counts as not present.
        /// </summary>
        public bool AICPresent
        {
            get => _aicPresent;
            set
            {
                if (_aicPresent == value) return;
                _aicPresent = value;
                NotifyOfPropertyChange(nameof(AICPresent));
            }
        }

        private bool _tmnPresent;
        /// <summary>
        /// Read from the RFTuning section with the same missing-means-absent rule as AICPresent.
        /// </summary>
        public bool TMNPresent
        {
            get => _tmnPresent;
            set
            {
                if (_tmnPresent == value) return;
                _tmnPresent = value;
                NotifyOfPropertyChange(nameof(TMNPresent));
            }
        }

        private int _tx40MaxPortPower;
        /// <summary>
        /// Maximum port power taken from the last entry of the Tx40k list in the hardware INI. It
        /// is 0 when the list count or that entry is missing.
        /// </summary>
        public int Tx40MaxPortPower
        {
            get => _tx40MaxPortPower;
            set
            {
                if (_tx40MaxPortPower == value) return;
                _tx40MaxPortPower = value;
                NotifyOfPropertyChange(nameof(Tx40MaxPortPower));
            }
        }

        private int _tx80MaxPortPower;
        /// <summary>
        /// Same rule as Tx40MaxPortPower, applied to the Tx80k list.
        /// </summary>
        public int Tx80MaxPortPower
        {
            get => _tx80MaxPortPower;
            set
            {
                if (_tx80MaxPortPower == value) return;
                _tx80MaxPortPower = value;
                NotifyOfPropertyChange(nameof(Tx80MaxPortPower));
            }
        }

        private int _tx160MaxPortPower;
        /// <summary>
        /// Same rule as Tx40MaxPortPower, applied to the Tx160k list.
        /// </summary>
        public int Tx160MaxPortPower
        {
            get => _tx160MaxPortPower;
            set
            {
                if (_tx160MaxPortPower == value) return;
                _tx160MaxPortPower = value;
                NotifyOfPropertyChange(nameof(Tx160MaxPortPower));
            }
        }

        private string _pcbTypeNumber;
        /// <summary>
        /// Read from the global section. It is null after a refresh in which the hardware query
        /// failed or the key was absent.
        /// </summary>
        public string PCBTypeNumber
        {
            get => _pcbTypeNumber;
            set
            {
                if (_pcbTypeNumber == value) return;
                _pcbTypeNumber = value;
                NotifyOfPropertyChange(nameof(PCBTypeNumber));
            }
        }

        private bool _embeddedComputerPresent;
        /// <summary>
        /// True when the global EmbeddedComputerPresent value is above zero.
        /// </summary>
        public bool EmbeddedComputerPresent
        {
            get => _embeddedComputerPresent;
            set
            {
                if (_embeddedComputerPresent == value) return;
                _embeddedComputerPresent = value;
                NotifyOfPropertyChange(nameof(EmbeddedComputerPresent));
            }
        }

        private int _identityNumber;
        /// <summary>
        /// Read from the IdentityNumber section of the hardware INI, with 0 when it is missing.
        /// </summary>
        public int IdentityNumber
        {
            get => _identityNumber;
            set
            {
                if (_identityNumber == value) return;
                _identityNumber = value;
                NotifyOfPropertyChange(nameof(IdentityNumber));
            }
        }

        private int? _portPowerLimit;
        /// <summary>
        /// Nullable: null after a refresh in which neither the license nor the second custom
        /// command supplied PortPowerLimit. When both supply it, the second command's value wins,
        /// because it is applied later.
        /// </summary>
        public int? PortPowerLimit
        {
            get => _portPowerLimit;
            set
            {
                if (_portPowerLimit == value) return;
                _portPowerLimit = value;
                NotifyOfPropertyChange(nameof(PortPowerLimit));
            }
        }

        private string _readerSerialNumber;
        /// <summary>
        /// The setter also raises SerialNumberRevision, since that text is built from this value
        /// and has no setter of its own.
        /// </summary>
        public string ReaderSerialNumber
        {
            get => _readerSerialNumber;
            set
            {
                if (_readerSerialNumber == value) return;
                _readerSerialNumber = value;
                NotifyOfPropertyChange(nameof(ReaderSerialNumber));
                NotifyOfPropertyChange(() => SerialNumberRevision);
            }
        }

        private string _revision;
        /// <summary>
        /// Like ReaderSerialNumber, a change here also refreshes the SerialNumberRevision binding.
        /// </summary>
        public string Revision
        {
            get => _revision;
            set
            {
                if (_revision == value) return;
                _revision = value;
                NotifyOfPropertyChange(nameof(Revision));
                NotifyOfPropertyChange(() => SerialNumberRevision);
            }
        }

        /// <summary>
        /// Appends the revision in parentheses only when it has visible text. Serial "12345" with
        /// revision "B" gives "12345 (B)", while revision null or "  " gives just "12345".
        /// </summary>
        public string SerialNumberRevision => $"{ReaderSerialNumber}{(IsNullOrWhiteSpace(Revision) ? null : " (" + Revision + ")")}";

        private string _readerTypeNumber;
        public string ReaderTypeNumber
        {
            get => _readerTypeNumber;
            set
            {
                if (_readerTypeNumber == value) return;
                _readerTypeNumber = value;
                NotifyOfPropertyChange(nameof(ReaderTypeNumber));
            }
        }

        private string _readerTypeNumberClean;
        /// <summary>
        /// Equality-guarded string property that notifies only when its text changes.
        /// </summary>
        public string ReaderTypeNumberClean
        {
            get => _readerTypeNumberClean;
            set
            {
                if (_readerTypeNumberClean == value) return;
                _readerTypeNumberClean = value;
                NotifyOfPropertyChange(nameof(ReaderTypeNumberClean));
            }
        }

        private string _readerTypeDescription;
        /// <summary>
        /// Reset to Empty on disconnect together with the type number.
        /// </summary>
        public string ReaderTypeDescription
        {
            get => _readerTypeDescription;
            set
            {
                if (_readerTypeDescription == value) return;
                _readerTypeDescription = value;
                NotifyOfPropertyChange(nameof(ReaderTypeDescription));
            }
        }

        private bool _hasLinuxModule;
        /// <summary>
        /// Reset to false on disconnect, together with the EVSANEX and LED flags below.
        /// </summary>
        public bool HasLinuxModule
        {
            get => _hasLinuxModule;
            set
            {
                if (_hasLinuxModule == value) return;
                _hasLinuxModule = value;
                NotifyOfPropertyChange(nameof(HasLinuxModule));
            }
        }

        private BindableCollection<ReaderStartV3.Classes.LinuxConfigurationClass> _linuxModuleConfigurations;
        /// <summary>
        /// The setter replaces the collection and always notifies; the disconnect path instead
        /// clears the current collection in place.
        /// </summary>
        public BindableCollection<ReaderStartV3.Classes.LinuxConfigurationClass> LinuxModuleConfigurations
        {
            get => _linuxModuleConfigurations;
            set
            {
                _linuxModuleConfigurations = value;
                NotifyOfPropertyChange(nameof(LinuxModuleConfigurations));
            }
        }

        private bool _hasEVSANEX;
        public bool HasEVSANEX
        {
            get => _hasEVSANEX;
            set
            {
                if (_hasEVSANEX == value) return;
                _hasEVSANEX = value;
                NotifyOfPropertyChange(nameof(HasEVSANEX));
            }
        }

        private bool _hasHighEndLED;
        public bool HasHighEndLED
        {
            get => _hasHighEndLED;
            set
            {
                if (_hasHighEndLED == value) return;
                _hasHighEndLED = value;
                NotifyOfPropertyChange(nameof(HasHighEndLED));
            }
        }

        private bool _hasBasicLED;
        public bool HasBasicLED
        {
            get => _hasBasicLED;
            set
            {
                if (_hasBasicLED == value) return;
                _hasBasicLED = value;
                NotifyOfPropertyChange(nameof(HasBasicLED));
            }
        }

        private BindableCollection<ReaderStartV3.Classes.AntennaPortClass> _antennaPorts;
        /// <summary>
        /// Each refresh replaces this with a newly built collection, so bindings follow the
        /// property change rather than item-by-item changes.
        /// </summary>
        public BindableCollection<ReaderStartV3.Classes.AntennaPortClass> AntennaPorts
        {
            get => _antennaPorts;
            set
            {
                _antennaPorts = value;
                NotifyOfPropertyChange(nameof(AntennaPorts));
            }
        }

        private BindableCollection<ReaderStartV3.Classes.CommunicationProfileClass> _communicationProfiles;
        /// <summary>
        /// Built from the reader's profile list during a refresh; it is an empty collection when
        /// that query fails.
        /// </summary>
        public BindableCollection<ReaderStartV3.Classes.CommunicationProfileClass> CommunicationProfiles
        {
            get => _communicationProfiles;
            set
            {
                _communicationProfiles = value;
                NotifyOfPropertyChange(nameof(CommunicationProfiles));
            }
        }

        private BindableCollection<ReaderStartV3.Classes.CommunicationStandardClass> _communicationStandards;
        /// <summary>
        /// After a refresh this is always ordered by each standard's Key.
        /// </summary>
        public BindableCollection<ReaderStartV3.Classes.CommunicationStandardClass> CommunicationStandards
        {
            get => _communicationStandards;
            set
            {
                _communicationStandards = value;
                NotifyOfPropertyChange(nameof(CommunicationStandards));
            }
        }

        private BindableCollection<ReaderStartV3.Classes.AllowedFeatureClass> _allowedFeatures;
        /// <summary>
        /// Features from AvailableAllowedFeatures that the license enabled and the second custom
        /// command did not switch off.
        /// </summary>
        public BindableCollection<ReaderStartV3.Classes.AllowedFeatureClass> AllowedFeatures
        {
            get => _allowedFeatures;
            set
            {
                _allowedFeatures = value;
                NotifyOfPropertyChange(nameof(AllowedFeatures));
            }
        }

        /// <summary>
        /// Counts constructions for the whole process; the second attempt throws, so the class can
        /// only serve as a single shared instance.
        /// </summary>
        private static int _constructorCounter;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Subscribes for UI-thread message delivery, then creates the one reader object. It hands
        /// that object to the two statically imported helpers before any method here can query the
        /// reader.
        /// </summary>
        public GlobalReader(IEventAggregator eventAggregator)
        {
            // The counter is incremented before the check, so even a rejected second attempt
            // leaves it above 1.
            if (++_constructorCounter > 1) throw new NotSupportedException();
            _eventAggregator = eventAggregator;
            _eventAggregator.SubscribeOnUIThread(this);
            Reader = new CRRU4();
            __InitializationOfResultHandler(Reader);
            SetReaderInstance(Reader);
        }

        /// <summary>
        /// Rebuilds all reader data in local variables, then assigns the properties at the end.
        /// Each query counts only when it reports NOERROR and no timeout. A failed query is
        /// skipped, so its locals keep their defaults or the values from earlier queries in this
        /// run.
        /// </summary>
        public async Task RefreshINIDataTask()
        {
            string readerSerialNumber = null;
            string revision = null;
            string pcbTypeNumber = null;
            var embeddedComputerPresent = false;
            var identityNumber = 0;
            var numberOfAntennaPorts = 0;
            // Without hardware data the GPIO counts start at 4, the same fallback used when the
            // keys are missing.
            var numberOfGPIs = 4;
            var numberOfGPOs = 4;
            var sjcPresent = false;
            var aicPresent = false;
            var tmnPresent = false;
            var frequencyRanges = new List<FrequencyRangeClass>();
            var tx40MaxPortPower = 0;
            var tx80MaxPortPower = 0;
            var tx160MaxPortPower = 0;
            int? portPowerLimit = null;
            var antennaPorts = new BindableCollection<AntennaPortClass>();
            var communicationProfiles = new BindableCollection<CommunicationProfileClass>();
            var communicationStandards = new List<CommunicationStandardClass>();
            var allowedFeatures = new BindableCollection<AllowedFeatureClass>();
            // First query: custom command 16161, whose payload is parsed as INI text. An empty
            // payload is treated like a failed call.
            var customCommandResult = await ReaderCustomCommandTask(16161).ConfigureAwait(false);
            if (customCommandResult.ReaderErrorCode == tReaderErrorCode.NOERROR && !customCommandResult.Timeout && customCommandResult.ResultData.Data.Length != 0)
            {
                // The parser is disposed when the block ends, so every value is copied into locals
                // inside it.
                using (var ini = new INIParser(customCommandResult.ResultData.Data))
                {
                    ini.ReadString("global", "ReaderTypeNumber");
                    revision = ini.ReadString("global", "Revision");
                    readerSerialNumber = ini.ReadString("global", "ReaderSerialNumber");
                    pcbTypeNumber = ini.ReadString("global", "PCBTypeNumber");
                    // INI integers come back nullable; ?? 0 turns a missing key into "not present"
                    // before the > 0 test.
                    embeddedComputerPresent = (ini.ReadInteger("global", "EmbeddedComputerPresent") ?? 0) > 0;
                    identityNumber = ini.ReadInteger("IdentityNumber", "IdentityNumber") ?? 0;
                    numberOfAntennaPorts = ini.ReadInteger("AntennaPorts", "NumberOfAntennaPorts") ?? 0;
                    numberOfGPIs = ini.ReadInteger("GPIO", "NumberOfGPIs") ?? 4;
                    numberOfGPOs = ini.ReadInteger("GPIO", "NumberOfGPOs") ?? 4;
                    sjcPresent = (ini.ReadInteger("RFTuning", "SJCPresent") ?? 0) > 0 || (ini.ReadInteger("RFTuning", "SJCInternalPresent") ?? 0) > 0;
                    aicPresent = (ini.ReadInteger("RFTuning", "AICPresent") ?? 0) > 0;
                    tmnPresent = (ini.ReadInteger("RFTuning", "TMNPresent") ?? 0) > 0;
                    // A missing count is null, and i <= null is false, so the loop then runs zero
                    // times and no frequency ranges are recorded.
                    var numberOfFrequencyRanges = ini.ReadInteger("FrequencySupport", "NumberOfFrequencyRanges");
                    for (var i = 1; i <= numberOfFrequencyRanges; i++)
                    {
                        var startFrequency = ini.ReadInteger("FrequencySupport", $"Range{i}StartFrequency");
                        var stopFrequency = ini.ReadInteger("FrequencySupport", $"Range{i}StopFrequency");
                        // A range is kept only when both its start and stop are present. With
                        // NumberOfFrequencyRanges=2 the keys read are Range1StartFrequency,
                        // Range1StopFrequency, Range2StartFrequency and Range2StopFrequency.
                        if (startFrequency != null && stopFrequency != null) frequencyRanges.Add(new ReaderStartV3.Classes.FrequencyRangeClass((int)startFrequency, (int)stopFrequency));
                    }
                    var numberOfTx40KEntries = ini.ReadInteger("Tx40k", "NumberOfListEntries");
                    // Only the last list entry is read: NumberOfListEntries=3 selects the key
                    // Entry3MaxPortPower. A missing entry falls back to 0.
                    if (numberOfTx40KEntries != null) tx40MaxPortPower = ini.ReadInteger("Tx40k", $"Entry{numberOfTx40KEntries}MaxPortPower") ?? 0;
                    var numberOfTx80KEntries = ini.ReadInteger("Tx80k", "NumberOfListEntries");
                    if (numberOfTx80KEntries != null) tx80MaxPortPower = ini.ReadInteger("Tx80k", $"Entry{numberOfTx80KEntries}MaxPortPower") ?? 0;
                    var numberOfTx160KEntries = ini.ReadInteger("Tx160k", "NumberOfListEntries");
                    if (numberOfTx160KEntries != null) tx160MaxPortPower = ini.ReadInteger("Tx160k", $"Entry{numberOfTx160KEntries}MaxPortPower") ?? 0;
                    // Ports are numbered from 1, and each port's optional values come from its own
                    // AntennaPort{i} section. The EVSANEXId value is stored as KRAIID, and missing
                    // values stay null.
                    for (var i = 1; i <= numberOfAntennaPorts; i++)
                    {
                        var evsanexId = ini.ReadInteger($"AntennaPort{i}", "EVSANEXId");
                        var maxPortPower = ini.ReadInteger($"AntennaPort{i}", "MaxPortPower");
                        var cableLoss = ini.ReadInteger($"AntennaPort{i}", "CableLoss");
                        var antennaGain = ini.ReadInteger($"AntennaPort{i}", "AntennaGain");
                        antennaPorts.Add(new AntennaPortClass(i) { KRAIID = evsanexId, MaxPortPower = maxPortPower, CableLoss = cableLoss, AntennaGain = antennaGain });
                    }
                }
            }
            // Second query: the license key, parsed as INI. It narrows the antenna ports and
            // decides which communication standards and allowed features are added.
            var licenseKeyResult = await GetLicenseKeyTask().ConfigureAwait(false);
            if (licenseKeyResult.ReaderErrorCode == tReaderErrorCode.NOERROR && !licenseKeyResult.Timeout)
            {
                using (var iniParser = new INIParser(licenseKeyResult.ResultData.LicenseKey))
                {
                    // The license count replaces the hardware count, and a missing key becomes 0.
                    // Surplus ports are cut from the end. Four hardware ports with a license count
                    // of 2 keep ports 1 and 2, and a missing key empties the list.
                    numberOfAntennaPorts = iniParser.ReadInteger("AntennaPorts", "NumberOfAntennaPorts") ?? 0;
                    while (antennaPorts.Count > numberOfAntennaPorts) antennaPorts.RemoveAt(numberOfAntennaPorts);
                    portPowerLimit = iniParser.ReadInteger("AntennaPorts", "PortPowerLimit");
                    // Each standard is added when its key is above zero. A missing key yields
                    // null, and a lifted comparison with null is false. The order of additions
                    // does not matter, because the final list is sorted by Key.
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringAustralia) > 0) communicationStandards.Add(CommunicationStandardAustralia);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringBrazil) > 0) communicationStandards.Add(CommunicationStandardBrazil);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringChina) > 0) communicationStandards.Add(CommunicationStandardChina);
                    // EN302208 alone is not enough: each ETSI variant is added only if a frequency
                    // range from the first query covers it. If the hardware query failed, the
                    // range list is empty and neither variant appears.
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringEN302208) > 0)
                    {
                        if (frequencyRanges.Any(c => c.IsInRange(CommunicationStandardETSI))) communicationStandards.Add(CommunicationStandardETSI);
                        if (frequencyRanges.Any(c => c.IsInRange(CommunicationStandardETSIUB))) communicationStandards.Add(CommunicationStandardETSIUB);
                    }
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringFCC) > 0) communicationStandards.Add(CommunicationStandardFCC);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringSpecial) > 0) communicationStandards.Add(CommunicationStandardSpecial);
                    // Some license keys stand for two standards, which are added together here and
                    // removed together in the second custom command stage.
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringGuatemala) > 0)
                    {
                        communicationStandards.Add(CommunicationStandardGuatemalaLow);
                        communicationStandards.Add(CommunicationStandardGuatemalaHigh);
                    }
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringIndonesia) > 0)
                    {
                        communicationStandards.Add(CommunicationStandardIndonesia);
                        communicationStandards.Add(CommunicationStandardIndonesiaLowPower);
                    }
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringJapan) > 0) communicationStandards.Add(CommunicationStandardJapan);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringMalaysia) > 0) communicationStandards.Add(CommunicationStandardMalaysia);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringPeru) > 0) communicationStandards.Add(CommunicationStandardPeru);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringSingapore) > 0)
                    {
                        communicationStandards.Add(CommunicationStandardSingaporeHigh);
                        communicationStandards.Add(CommunicationStandardSingaporeLow);
                    }
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringSouthKorea) > 0) communicationStandards.Add(CommunicationStandardSouthKorea);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringThailand) > 0) communicationStandards.Add(CommunicationStandardThailand);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringVietnam) > 0) communicationStandards.Add(CommunicationStandardVietnam);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringPhilippines) > 0) communicationStandards.Add(CommunicationStandardPhilippines);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringElSalvador) > 0) communicationStandards.Add(CommunicationStandardElSalvador);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringParaguay) > 0) communicationStandards.Add(CommunicationStandardParaguay);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringHongKong) > 0) communicationStandards.Add(CommunicationStandardHongKong);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringSouthAfrica) > 0) communicationStandards.Add(CommunicationStandardSouthAfrica);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringMorocco) > 0)
                    {
                        communicationStandards.Add(CommunicationStandardMoroccoLowPower);
                        communicationStandards.Add(CommunicationStandardMoroccoHighPower);
                    }
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringIndia) > 0) communicationStandards.Add(CommunicationStandardIndia);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringArgentina) > 0) communicationStandards.Add(CommunicationStandardArgentina);
                    if (iniParser.ReadInteger(StringCommunicationStandards, StringColombia) > 0) communicationStandards.Add(CommunicationStandardColombia);
                    // Flags every added standard whose minimum firmware is above the current
                    // FirmwareVersion. The comparison uses FirmwareVersion as it stands when the
                    // refresh runs.
                    communicationStandards.Apply(c => c.FirmwareWarning = FirmwareVersion < c.MinFirmwareVersion);
                    // Features come from the fixed AvailableAllowedFeatures list and are looked up
                    // by each feature's own section and key. Only listed features can ever be
                    // enabled.
                    foreach (var availableAllowedFeature in AvailableAllowedFeatures.Where(availableAllowedFeature => iniParser.ReadInteger(availableAllowedFeature.Section, availableAllowedFeature.Key) > 0))
                        allowedFeatures.Add(availableAllowedFeature);
                }
            }
            // Third query: custom command 16167. It is used only when the payload is not empty and
            // its first byte is 0, and the INI text starts after that byte.
            customCommandResult = await ReaderCustomCommandTask(16167).ConfigureAwait(false);
            if (customCommandResult.ReaderErrorCode == tReaderErrorCode.NOERROR && !customCommandResult.Timeout && customCommandResult.ResultData.Data.Length != 0 && customCommandResult.ResultData.Data[0] == 0)
            {
                using (var iniParserCustomCommand = new INIParser(customCommandResult.ResultData.Data.Skip(1).ToArray()))
                {
                    // Default for standards that have no key of their own in this INI: 1 keeps
                    // them, and a Star key overrides it.
                    var cempaStandard = 1;
                    // When present, this count replaces the license count and trims the port list
                    // again. When absent, the license count stays.
                    var numberOfAntennaPortsCempaStandard = iniParserCustomCommand.ReadInteger("AntennaPorts", "NumberOfAntennaPorts");
                    if (numberOfAntennaPortsCempaStandard != null)
                    {
                        numberOfAntennaPorts = (int)numberOfAntennaPortsCempaStandard;
                        while (antennaPorts.Count > numberOfAntennaPorts) antennaPorts.RemoveAt(numberOfAntennaPorts);
                    }
                    var portPowerLimitCempaStandard = iniParserCustomCommand.ReadInteger("AntennaPorts", "PortPowerLimit");
                    // A limit given here overrides the license value; with no key, the license
                    // value stays, including null.
                    if (portPowerLimitCempaStandard != null) portPowerLimit = (int)portPowerLimitCempaStandard;
                    var starCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringStar);
                    // Any Star value other than 0 keeps the default of keeping the unlisted
                    // standards.
                    if (starCempaStandard != null) cempaStandard = (int)starCempaStandard;
                    var australiaCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringAustralia);
                    // The same rule applies to every standard below: an explicit key removes the
                    // standard only when it is 0, and with no key the Star value decides. Example:
                    // Star=0, Japan=1 and no China key keeps Japan, if the license added it, and
                    // removes China. This stage only removes.
                    if (australiaCempaStandard != null) { if (australiaCempaStandard == 0) communicationStandards.Remove(CommunicationStandardAustralia); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardAustralia);
                    var brasilienCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringBrazil);
                    if (brasilienCempaStandard != null) { if (brasilienCempaStandard == 0) communicationStandards.Remove(CommunicationStandardBrazil); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardBrazil);
                    var chinaCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringChina);
                    if (chinaCempaStandard != null) { if (chinaCempaStandard == 0) communicationStandards.Remove(CommunicationStandardChina); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardChina);
                    var en302208CempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringEN302208);
                    // Both ETSI variants follow the single EN302208 key, just as they were added
                    // under it.
                    if (en302208CempaStandard != null) { if (en302208CempaStandard == 0) { communicationStandards.Remove(CommunicationStandardETSI); communicationStandards.Remove(CommunicationStandardETSIUB); } }
                    else if (cempaStandard == 0) { communicationStandards.Remove(CommunicationStandardETSI); communicationStandards.Remove(CommunicationStandardETSIUB); }
                    var fccCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringFCC);
                    if (fccCempaStandard != null) { if (fccCempaStandard == 0) communicationStandards.Remove(CommunicationStandardFCC); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardFCC);
                    var specialCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringSpecial);
                    if (specialCempaStandard != null) { if (specialCempaStandard == 0) communicationStandards.Remove(CommunicationStandardSpecial); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardSpecial);
                    var guatemalaCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringGuatemala);
                    // Both Guatemala entries are removed together, matching how the license added
                    // them.
                    if (guatemalaCempaStandard != null)
                    {
                        if (guatemalaCempaStandard == 0)
                        {
                            communicationStandards.Remove(CommunicationStandardGuatemalaLow);
                            communicationStandards.Remove(CommunicationStandardGuatemalaHigh);
                        }
                    }
                    else if (cempaStandard == 0)
                    {
                        communicationStandards.Remove(CommunicationStandardGuatemalaLow);
                        communicationStandards.Remove(CommunicationStandardGuatemalaHigh);
                    }
                    var indonesiaCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringIndonesia);
                    if (indonesiaCempaStandard != null)
                    {
                        if (indonesiaCempaStandard == 0)
                        {
                            communicationStandards.Remove(CommunicationStandardIndonesia);
                            communicationStandards.Remove(CommunicationStandardIndonesiaLowPower);
                        }
                    }
                    else if (cempaStandard == 0)
                    {
                        communicationStandards.Remove(CommunicationStandardIndonesia);
                        communicationStandards.Remove(CommunicationStandardIndonesiaLowPower);
                    }
                    var japanCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringJapan);
                    if (japanCempaStandard != null) { if (japanCempaStandard == 0) communicationStandards.Remove(CommunicationStandardJapan); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardJapan);
                    var malaysiaCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringMalaysia);
                    if (malaysiaCempaStandard != null) { if (malaysiaCempaStandard == 0) communicationStandards.Remove(CommunicationStandardMalaysia); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardMalaysia);
                    var peruCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringPeru);
                    if (peruCempaStandard != null) { if (peruCempaStandard == 0) communicationStandards.Remove(CommunicationStandardPeru); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardPeru);
                    var singaporeCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringSingapore);
                    if (singaporeCempaStandard != null)
                    {
                        if (singaporeCempaStandard == 0)
                        {
                            communicationStandards.Remove(CommunicationStandardSingaporeHigh);
                            communicationStandards.Remove(CommunicationStandardSingaporeLow);
                        }
                    }
                    else if (cempaStandard == 0)
                    {
                        communicationStandards.Remove(CommunicationStandardSingaporeHigh);
                        communicationStandards.Remove(CommunicationStandardSingaporeLow);
                    }
                    var southKoreaCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringSouthKorea);
                    if (southKoreaCempaStandard != null) { if (southKoreaCempaStandard == 0) communicationStandards.Remove(CommunicationStandardSouthKorea); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardSouthKorea);
                    var thailandCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringThailand);
                    if (thailandCempaStandard != null) { if (thailandCempaStandard == 0) communicationStandards.Remove(CommunicationStandardThailand); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardThailand);
                    var vietnamCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringVietnam);
                    if (vietnamCempaStandard != null) { if (vietnamCempaStandard == 0) communicationStandards.Remove(CommunicationStandardVietnam); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardVietnam);
                    var philippinesCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringPhilippines);
                    if (philippinesCempaStandard != null) { if (philippinesCempaStandard == 0) communicationStandards.Remove(CommunicationStandardPhilippines); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardPhilippines);
                    var elSalvadorCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringElSalvador);
                    if (elSalvadorCempaStandard != null) { if (elSalvadorCempaStandard == 0) communicationStandards.Remove(CommunicationStandardElSalvador); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardElSalvador);
                    var ParaguayCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringParaguay);
                    if (ParaguayCempaStandard != null) { if (ParaguayCempaStandard == 0) communicationStandards.Remove(CommunicationStandardParaguay); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardParaguay);
                    var hongKongCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringHongKong);
                    if (hongKongCempaStandard != null) { if (hongKongCempaStandard == 0) communicationStandards.Remove(CommunicationStandardHongKong); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardHongKong);
                    var southAfricaCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringSouthAfrica);
                    if (southAfricaCempaStandard != null) { if (southAfricaCempaStandard == 0) communicationStandards.Remove(CommunicationStandardSouthAfrica); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardSouthAfrica);
                    var moroccoCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringMorocco);
                    // The two Morocco power variants share one key, so they are removed together.
                    if (moroccoCempaStandard != null)
                    {
                        if (moroccoCempaStandard == 0)
                        {
                            communicationStandards.Remove(CommunicationStandardMoroccoLowPower);
                            communicationStandards.Remove(CommunicationStandardMoroccoHighPower);
                        }
                    }
                    else if (cempaStandard == 0)
                    {
                        communicationStandards.Remove(CommunicationStandardMoroccoLowPower);
                        communicationStandards.Remove(CommunicationStandardMoroccoHighPower);
                    }
                    var indiaCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringIndia);
                    if (indiaCempaStandard != null) { if (indiaCempaStandard == 0) communicationStandards.Remove(CommunicationStandardIndia); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardIndia);
                    var argentinaCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringArgentina);
                    if (argentinaCempaStandard != null) { if (argentinaCempaStandard == 0) communicationStandards.Remove(CommunicationStandardArgentina); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardArgentina);
                    var columbiaCempaStandard = iniParserCustomCommand.ReadInteger(StringCommunicationStandards, StringColombia);
                    if (columbiaCempaStandard != null) { if (columbiaCempaStandard == 0) communicationStandards.Remove(CommunicationStandardColombia); }
                    else if (cempaStandard == 0) communicationStandards.Remove(CommunicationStandardColombia);
                    // A feature is removed only when its key reads exactly 0. A missing key yields
                    // null, which does not equal 0, so the Star default does not apply to
                    // features.
                    foreach (var availableAllowedFeature in AvailableAllowedFeatures.Where(availableAllowedFeature => iniParserCustomCommand.ReadInteger(availableAllowedFeature.Section, availableAllowedFeature.Key) == 0))
                        allowedFeatures.Remove(availableAllowedFeature);
                }
            }
            // Fourth query: the profile list, mapped one to one into CommunicationProfileClass. On
            // failure the empty collection created at the start is kept.
            var profileListResult = await GetProfileListTask().ConfigureAwait(false);
            if (profileListResult.ReaderErrorCode == tReaderErrorCode.NOERROR && !profileListResult.Timeout)
                communicationProfiles = new BindableCollection<ReaderStartV3.Classes.CommunicationProfileClass>(profileListResult.ResultData.ProfileList.Select(c => new ReaderStartV3.Classes.CommunicationProfileClass(c.ubProfile, c.sDescription, true)));
            // Properties are assigned only after every query has finished, so no query result
            // reaches them before the others are known. Each setter still raises its own
            // notification in turn.
            NumberOfAntennaPorts = numberOfAntennaPorts;
            CommunicationProfiles = communicationProfiles;
            ReaderSerialNumber = readerSerialNumber;
            Revision = revision;
            PCBTypeNumber = pcbTypeNumber;
            EmbeddedComputerPresent = embeddedComputerPresent;
            IdentityNumber = identityNumber;
            NumberOfGPIs = numberOfGPIs;
            NumberOfGPOs = numberOfGPOs;
            SJCPresent = sjcPresent;
            AICPresent = aicPresent;
            TMNPresent = tmnPresent;
            Tx40MaxPortPower = tx40MaxPortPower;
            Tx80MaxPortPower = tx80MaxPortPower;
            Tx160MaxPortPower = tx160MaxPortPower;
            PortPowerLimit = portPowerLimit;
            AntennaPorts = antennaPorts;
            // Sorting by Key fixes the display order, whatever order the additions and removals
            // above happened in.
            CommunicationStandards = new BindableCollection<ReaderStartV3.Classes.CommunicationStandardClass>(communicationStandards.OrderBy(c => c.Key));
            AllowedFeatures = allowedFeatures;
        }

        /// <summary>
        /// The single reader object created in the constructor; getter-only, so it stays the same
        /// for the life of this instance.
        /// </summary>
        public CRRU4 Reader { get; }

        /// <summary>
        /// Wraps the reader query in an (ok, value, message) tuple; ok is true only with no reader
        /// error and no timeout. On failure the flag returned is the default
        /// MFE_TAG_LENGTH_ZERO_ALLOWED value, so the flag is meaningful only when ok is true.
        /// </summary>
        public async Task<(bool ok, tExtendedResultFlagMask extendedResultFlag, string message)> GetExtendedResultFlag()
        {
            var ok = false;
            var extendedResultFlag = tExtendedResultFlagMask.RRU_EXTENDED_RESULT_FLAG_MFE_TAG_LENGTH_ZERO_ALLOWED;
            string message;
            var resultInstance = await GetExtendedResultFlagTask().ConfigureAwait(false);
            if (resultInstance.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!resultInstance.Timeout)
                {
                    ok = true;
                    extendedResultFlag = resultInstance.ResultData.ExtendedResultFlag;
                    // Messages start with the method name, followed by the localized outcome text
                    // or the translated reader error code.
                    message = $@"{nameof(GetExtendedResultFlag)}: {Properties.Resources.Successful}";
                }
                else message = $@"{nameof(GetExtendedResultFlag)}: {Properties.Resources.Timeout}";
            }
            else
                message = $@"{nameof(GetExtendedResultFlag)}: {resultInstance.ReaderErrorCode.Translate()}";
            // All three outcomes reach this single return; only the success path changes ok and
            // the flag.
            return (ok, extendedResultFlag, message);
        }

        /// <summary>
        /// Succeeds only when the call has no reader error, no timeout and a NOERROR result flag.
        /// Each failing stage produces its own message, and every message includes the requested
        /// mask.
        /// </summary>
        public async Task<(bool ok, string message)> SetExtendedResultFlag(tExtendedResultFlagMask extendedResultFlagMask)
        {
            var ok = false;
            string message;
            var setExtendedResultFlagResult = await SetExtendedResultFlagTask(extendedResultFlagMask).ConfigureAwait(false);
            if (setExtendedResultFlagResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!setExtendedResultFlagResult.Timeout)
                {
                    // A reply that arrives in time can still be rejected, which the reader reports
                    // through this result flag.
                    if (setExtendedResultFlagResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        ok = true;
                        message = $@"{nameof(SetExtendedResultFlag)}({extendedResultFlagMask}): {Properties.Resources.Successful}";
                    }
                    else message = $@"{nameof(SetExtendedResultFlag)}({extendedResultFlagMask}): {setExtendedResultFlagResult.ResultData.ResultFlag.Translate()}";
                }
                else message = $@"{nameof(SetExtendedResultFlag)}({extendedResultFlagMask}): {Properties.Resources.Timeout}";
            }
            else
                message = $@"{nameof(SetExtendedResultFlag)}({extendedResultFlagMask}): {setExtendedResultFlagResult.ReaderErrorCode.Translate()}";
            // ok stays false unless every check above passed.
            return (ok, message);
        }

        /// <summary>
        /// Reacts only to LicenseKeyChangedInternal; all other message types pass through without
        /// any action.
        /// </summary>
        public async Task HandleAsync(ReaderStartV3.Caliburn.CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            if (caliburnMessage.MessageType == ReaderStartV3.Caliburn.EnumMessageType.LicenseKeyChangedInternal)
            {
                // The refresh is awaited first, so subscribers to the LicenseKeyChanged message
                // read the updated license-dependent data.
                await RefreshINIDataTask().ConfigureAwait(false);
                // The cancellation token is passed only to the publish call, not to the refresh
                // before it.
                await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Caliburn.CaliburnMessageClass(ReaderStartV3.Caliburn.EnumMessageType.LicenseKeyChanged), cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
