/*
 * Reads and writes the network settings of one interface on a connected device, with results bound
 * to the UI. Each operation builds a small XML request in memory and sends it through
 * ReaderFunctions.RRU4ConfiguratorTask with a GetConfig, SetConfig, GetInterfaceStatus or
 * SetInterfaceStatus command. Replies are parsed into configuration and status objects that
 * replace the previous ones. Interface is shared by nearly every request: it is written as an XML
 * element name and used again as the XPath step when reading the reply, so it must be set first.
 * Public entry points set IsBusy around one or more private tasks, and most set operations re-read
 * the same data afterwards.
 */
using Caliburn.Micro;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Enums;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.ViewModels;
using RRU4DotNet;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// MEF exports the class under its own type, and the NonShared policy gives every import a
    /// fresh instance, so each interface page holds its own Interface, configuration objects and
    /// glow states.
    /// </summary>
    [Export(typeof(LinuxConfigurationClass))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class LinuxConfigurationClass : PropertyChangedBase
    {
        /// <summary>
        /// LinuxInterfaceType holds one of these values, and OnActivate switches on it to decide
        /// which configuration and status reads run when the page opens; Unknown is the initial
        /// value and triggers no reads.
        /// </summary>
        public enum EnumLinuxInterfaceType {Unknown, General, ETH, WLAN, GSM, Bluetooth}

        #region Dependencies

        /// <summary>
        /// The event aggregator is used to publish a StatusDataClass for the outcome of every
        /// request, with Info for success and Error for each failure branch; the constructor also
        /// subscribes this instance to it on the UI thread.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Shows the modal dialogs used here: the yes/no warning before an IPv4 or IPv6 change, and
        /// the add/edit/delete access point window whose boolean result decides whether the local
        /// list is changed.
        /// </summary>
        private readonly IDialogManager _dialogManager;

        public IGlobalReader GlobalReader { get; }
        public ApplicationSettings ApplicationSettings { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Has no setter and returns true in every case, so any binding to it leaves the bound
        /// controls enabled regardless of IsBusy.
        /// </summary>
        public bool IsEnabled => true;

        private bool _isBusy = false;
        /// <summary>
        /// Set to true by each public action before its awaited tasks and back to false after them;
        /// the equality check means repeated assignments of the same value raise no extra change
        /// notification.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set {  if (_isBusy != value) {  _isBusy = value; NotifyOfPropertyChange(nameof(IsBusy));  } }
        }

        private EnumLinuxInterfaceType _linuxInterfaceType = EnumLinuxInterfaceType.Unknown;
        /// <summary>
        /// Chooses the load sequence in OnActivate; it is kept in a field that OnActivate reads
        /// directly, so it must be set before activation for the right reads to run.
        /// </summary>
        public EnumLinuxInterfaceType LinuxInterfaceType
        {
            get => _linuxInterfaceType;
            set
            {
                if (_linuxInterfaceType != value)
                {
                    _linuxInterfaceType = value;
                    NotifyOfPropertyChange(nameof(LinuxInterfaceType));
                }
            }
        }

        private string _interface;
        /// <summary>
        /// The interface name is used verbatim as an XML element name in requests and as an XPath
        /// step when parsing replies, so it has to be a valid XML name. XmlIgnore keeps it out of
        /// any XmlSerializer output of this class, unlike the configuration objects below.
        /// </summary>
        [XmlIgnore]
        public string Interface
        {
            get => _interface;
            set
            {
                if (_interface != value)
                {
                    _interface = value;
                    NotifyOfPropertyChange(nameof(Interface));
                }
            }
        }

        private bool _hasETH0;
        /// <summary>
        /// Set by ParseGeneralConfigurationFromXML when the reply contains
        /// RRU4Configuration/Network/eth0/IPv4. SetGeneralConfigurationTask writes the
        /// Network/eth0/IPv4/KeepAliveTime block only while this is true, so a device without that
        /// node is sent only the hostname.
        /// </summary>
        public bool HasETH0
        {
            get => _hasETH0;
            set
            {
                if (_hasETH0 != value)
                {
                    _hasETH0 = value;
                    NotifyOfPropertyChange(nameof(HasETH0));
                }
            }
        }

        private LinuxConfigurationGeneralClass _linuxConfigurationGeneral;
        /// <summary>
        /// Replaced as a whole by ParseGeneralConfigurationFromXML on every parse, even a failed
        /// one. The setter has no equality check, so every assignment notifies the UI.
        /// </summary>
        public LinuxConfigurationGeneralClass LinuxConfigurationGeneral
        {
            get => _linuxConfigurationGeneral;
            set
            {
                _linuxConfigurationGeneral = value;
                NotifyOfPropertyChange(nameof(LinuxConfigurationGeneral));
            }
        }

        private LinuxConfigurationIPv4Class _linuxConfigurationIPv4;
        /// <summary>
        /// Holds the edited IPv4 values for the current Interface. SetIPv4ConfigurationTask reads
        /// its DHCP, address, mask and gateway directly, so it has to be loaded by
        /// GetIPv4ConfigurationTask before a set is sent.
        /// </summary>
        public LinuxConfigurationIPv4Class LinuxConfigurationIPv4
        {
            get => _linuxConfigurationIPv4;
            set
            {
                _linuxConfigurationIPv4 = value;
                NotifyOfPropertyChange(nameof(LinuxConfigurationIPv4));
            }
        }

        private LinuxConfigurationIPv4StatusClass _linuxConfigurationIPv4Status;
        /// <summary>
        /// Status for the wired interface, filled by ETHGetStatusTask with the reported IPv4
        /// address; marked XmlIgnore so it is excluded from XML serialization of this class.
        /// </summary>
        [XmlIgnore]
        public LinuxConfigurationIPv4StatusClass LinuxConfigurationIPv4Status
        {
            get => _linuxConfigurationIPv4Status;
            set
            {
                _linuxConfigurationIPv4Status = value;
                NotifyOfPropertyChange(nameof(LinuxConfigurationIPv4Status));
            }
        }

        private LinuxConfigurationIPv6Class _linuxConfigurationIPv6;
        public LinuxConfigurationIPv6Class LinuxConfigurationIPv6
        {
            get => _linuxConfigurationIPv6;
            set
            {
                _linuxConfigurationIPv6 = value;
                NotifyOfPropertyChange(nameof(LinuxConfigurationIPv6));
            }
        }

        private LinuxConfigurationWiFiClass _linuxConfigurationWiFi;
        /// <summary>
        /// Besides storing the object, the setter moves the PropertyChanged subscription from the
        /// old object to the new one and re-announces the four guard properties that depend on the
        /// access point list and its selection.
        /// </summary>
        public LinuxConfigurationWiFiClass LinuxConfigurationWiFi
        {
            get => _linuxConfigurationWiFi;
            set
            {
                // Unsubscribing from the object being replaced means a discarded configuration can
                // no longer raise guard-property notifications; only the current object drives the
                // buttons.
                if(_linuxConfigurationWiFi != null) _linuxConfigurationWiFi.PropertyChanged -= _linuxConfigurationWiFi_PropertyChanged;

                _linuxConfigurationWiFi = value;

                if(_linuxConfigurationWiFi != null) _linuxConfigurationWiFi.PropertyChanged += _linuxConfigurationWiFi_PropertyChanged;

                NotifyOfPropertyChange(nameof(LinuxConfigurationWiFi));
                // Caliburn re-evaluates Can-prefixed guard properties when they are notified, so
                // the up, down, edit and delete actions are enabled or disabled again for the new
                // object's list and selection.
                NotifyOfPropertyChange(() => CanAccessPointUp);
                NotifyOfPropertyChange(() => CanAccessPointDown);
                NotifyOfPropertyChange(() => CanWLANEditAccessPoint);
                NotifyOfPropertyChange(() => CanWLANDeleteAccessPoint);
            }
        }

        private LinuxConfigurationWiFiStatusClass _linuxConfigurationWiFiStatus;
        [XmlIgnore]
        public LinuxConfigurationWiFiStatusClass LinuxConfigurationWiFiStatus
        {
            get => _linuxConfigurationWiFiStatus;
            set
            {
                _linuxConfigurationWiFiStatus = value;
                NotifyOfPropertyChange(nameof(LinuxConfigurationWiFiStatus));


            }
        }



        private LinuxConfigurationBluetoothClass _linuxConfigurationBluetooth;
        /// <summary>
        /// Filled by ParseBluetoothConfigurationFromXML; SetBluetoothConfigurationTask reads
        /// AutoStart, Visibility and PIN from this object directly, so a configuration read must
        /// come before a set.
        /// </summary>
        public LinuxConfigurationBluetoothClass LinuxConfigurationBluetooth
        {
            get => _linuxConfigurationBluetooth;
            set
            {
                _linuxConfigurationBluetooth = value;
                NotifyOfPropertyChange(nameof(LinuxConfigurationBluetooth));
            }
        }

        private LinuxConfigurationBluetoothStatusClass _linuxConfigurationBluetoothStatus;
        /// <summary>
        /// Replaced after every GetBluetoothStatusTask run; it carries the reported status text and
        /// the list of remote devices found in the reply.
        /// </summary>
        [XmlIgnore]
        public LinuxConfigurationBluetoothStatusClass LinuxConfigurationBluetoothStatus
        {
            get => _linuxConfigurationBluetoothStatus;
            set
            {
                _linuxConfigurationBluetoothStatus = value;
                NotifyOfPropertyChange(nameof(LinuxConfigurationBluetoothStatus));
            }
        }

        #endregion


        #region GlowState
        /// <summary>
        /// Every glow-state property in this region follows the same pattern: it starts at None and
        /// is set to OK or Error by the matching task, or to Warning after local edits. The setters
        /// have no equality check, so assigning the same state again still raises PropertyChanged.
        /// </summary>
        private Effects.GlowBehavior.GlowState _getGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState GetGeneralConfigurationGlowState
        {
            get => _getGeneralConfigurationGlowState;
            set
            {
                _getGeneralConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(GetGeneralConfigurationGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _setGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState SetGeneralConfigurationGlowState
        {
            get => _setGeneralConfigurationGlowState;
            set
            {
                _setGeneralConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(SetGeneralConfigurationGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _getIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState GetIPv4ConfigurationGlowState
        {
            get => _getIPv4ConfigurationGlowState;
            set
            {
                _getIPv4ConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(GetIPv4ConfigurationGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _setIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState SetIPv4ConfigurationGlowState
        {
            get => _setIPv4ConfigurationGlowState;
            set
            {
                _setIPv4ConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(SetIPv4ConfigurationGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _getIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState GetIPv6ConfigurationGlowState
        {
            get => _getIPv6ConfigurationGlowState;
            set
            {
                _getIPv6ConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(GetIPv6ConfigurationGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _setIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState SetIPv6ConfigurationGlowState
        {
            get => _setIPv6ConfigurationGlowState;
            set
            {
                _setIPv6ConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(SetIPv6ConfigurationGlowState));
            }
        }

        /// <summary>
        /// Set by ETHGetStatusTask, which OnActivate also runs for the ETH interface type, so this
        /// state changes when the page opens as well as when the button is used.
        /// </summary>
        private Effects.GlowBehavior.GlowState _ethGetStatusGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState ETHGetStatusGlowState
        {
            get => _ethGetStatusGlowState;
            set
            {
                _ethGetStatusGlowState = value;
                NotifyOfPropertyChange(nameof(ETHGetStatusGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _wlanGetStatusGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState WLANGetStatusGlowState
        {
            get => _wlanGetStatusGlowState;
            set
            {
                _wlanGetStatusGlowState = value;
                NotifyOfPropertyChange(nameof(WLANGetStatusGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _wlanGetConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState WLANGetConfigurationGlowState
        {
            get => _wlanGetConfigurationGlowState;
            set
            {
                _wlanGetConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(WLANGetConfigurationGlowState));
            }
        }

        /// <summary>
        /// Goes to Warning after an access point is added, edited, deleted or moved in the local
        /// list, because those changes exist only in memory; WLANSetConfigurationTask later
        /// replaces it with OK or Error depending on the device's reply.
        /// </summary>
        private Effects.GlowBehavior.GlowState _wlanSetConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState WLANSetConfigurationGlowState
        {
            get => _wlanSetConfigurationGlowState;
            set
            {
                _wlanSetConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(WLANSetConfigurationGlowState));
            }
        }

        /// <summary>
        /// Written by WLANGoOnlineTask only when called with on = true; the offline counterpart
        /// below is written when on = false, so the two buttons show separate results.
        /// </summary>
        private Effects.GlowBehavior.GlowState _wlanGoOnlineGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState WLANGoOnlineGlowState
        {
            get => _wlanGoOnlineGlowState;
            set
            {
                _wlanGoOnlineGlowState = value;
                NotifyOfPropertyChange(nameof(WLANGoOnlineGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _wlanGoOfflineGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState WLANGoOfflineGlowState
        {
            get => _wlanGoOfflineGlowState;
            set
            {
                _wlanGoOfflineGlowState = value;
                NotifyOfPropertyChange(nameof(WLANGoOfflineGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _bluetoothGetStatusGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState GetBluetoothStatusGlowState
        {
            get => _bluetoothGetStatusGlowState;
            set
            {
                _bluetoothGetStatusGlowState = value;
                NotifyOfPropertyChange(nameof(GetBluetoothStatusGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _bluetoothGetConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState BluetoothGetConfigurationGlowState
        {
            get => _bluetoothGetConfigurationGlowState;
            set
            {
                _bluetoothGetConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(BluetoothGetConfigurationGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _bluetoothSetConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState BluetoothSetConfigurationGlowState
        {
            get => _bluetoothSetConfigurationGlowState;
            set
            {
                _bluetoothSetConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(BluetoothSetConfigurationGlowState));
            }
        }

        /// <summary>
        /// Written by SetBluetoothOnOffTask for on = true; SetBluetoothOffGlowState receives the
        /// result when on = false.
        /// </summary>
        private Effects.GlowBehavior.GlowState _bluetoothSetOnGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState SetBluetoothOnGlowState
        {
            get => _bluetoothSetOnGlowState;
            set
            {
                _bluetoothSetOnGlowState = value;
                NotifyOfPropertyChange(nameof(SetBluetoothOnGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _bluetoothSetOffGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState SetBluetoothOffGlowState
        {
            get => _bluetoothSetOffGlowState;
            set
            {
                _bluetoothSetOffGlowState = value;
                NotifyOfPropertyChange(nameof(SetBluetoothOffGlowState));
            }
        }

        #endregion

        /// <summary>
        /// MEF can call this private constructor because of ImportingConstructor. The assignment
        /// inside the parentheses stores the aggregator first, then SubscribeOnUIThread is called
        /// on it with this instance.
        /// </summary>
        [ImportingConstructor]
        private LinuxConfigurationClass
        (
            IEventAggregator eventAggregator,
            IDialogManager dialogManager,
            IGlobalReader globalReader,
            ApplicationSettings applicationSettings
        )
        {
            (_eventAggregator = eventAggregator).SubscribeOnUIThread(this);
            _dialogManager = dialogManager;
            GlobalReader = globalReader;
            ApplicationSettings = applicationSettings;
        }

        /// <summary>
        /// Returns false only when an exception is thrown while reading; missing nodes are not
        /// errors and leave the defaults in place, so a reply with no Hostname still gives true.
        /// The new object and HasETH0 are assigned after the try/catch in every case, so a failed
        /// parse still replaces the previous values.
        /// </summary>
        public bool ParseGeneralConfigurationFromXML(XmlDocument xmlDocument)
        {
            bool result = true;
            bool hasETH0 = false;
            LinuxConfigurationGeneralClass linuxConfigurationGeneral = new LinuxConfigurationGeneralClass();
            try
            {
                // The ?. chain yields null when the root element or Hostname is missing, instead
                // of throwing, so the hostname simply stays unset.
                XmlNode? hostnameNode = xmlDocument.SelectSingleNode(@"RRU4Configuration")?.SelectSingleNode(@"Hostname");

                if (hostnameNode != null)
                {
                    linuxConfigurationGeneral.Hostname = hostnameNode.InnerText;
                }

                // Although named for the keep-alive time, this finds the eth0/IPv4 node itself;
                // its presence alone is what sets hasETH0, whether or not a KeepAliveTime child
                // exists.
                XmlNode? keepAliveTimeNode = xmlDocument.SelectSingleNode(@"RRU4Configuration")?.SelectSingleNode(@"Network")?.SelectSingleNode(@"eth0")?.SelectSingleNode(@"IPv4");

                if (keepAliveTimeNode != null)
                {
                    // TryParse leaves val at 0 when KeepAliveTime is missing, empty or not a valid
                    // unsigned number, for example "-5" or "abc", so those cases are stored as 0
                    // rather than reported.
                    uint.TryParse(keepAliveTimeNode.SelectSingleNode(@"KeepAliveTime")?.InnerText, out uint val);
                    linuxConfigurationGeneral.KeepAliveTime = val;
                    hasETH0 = true;
                }


            }

            catch (Exception ex)
            {
                result = false;
                // The method is synchronous, so the publish Task is discarded with _ instead of
                // awaited; the message may be delivered after the method has already returned
                // false.
                _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
            }

            // Assigning through the properties, not the fields, raises the change notifications
            // that refresh the bound controls.
            HasETH0 = hasETH0;
            LinuxConfigurationGeneral = linuxConfigurationGeneral;

            return result;
        }

        /// <summary>
        /// Asks for the hostname and the eth0 section with GetConfig, then checks the reply step by
        /// step and hands a well-formed reply to ParseGeneralConfigurationFromXML. The outcome is
        /// reported through a status message and GetGeneralConfigurationGlowState.
        /// </summary>
        private async Task GetGeneralConfigurationTask()
        {
            byte[] requestBytes;

            // The request is written to a MemoryStream through an XmlWriter created with the
            // application-wide App.XmlWriterSettingsReader, so its encoding and formatting come
            // from those shared settings.
            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        // Passing null as the value writes an empty element, so this request is
                        // <RRU4Configuration><Hostname/><Network><eth0/></Network></RRU4Configuration>:
                        // empty elements that mirror the nodes the parser reads back.
                        await xmlWriter.WriteElementStringAsync(null, @"Hostname", null, null);

                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteElementStringAsync(null, @"eth0", null, null);
                        }
                        await xmlWriter.WriteEndElementAsync();

                    }
                    await xmlWriter.WriteEndElementAsync();
                    // Ending the document closes any open elements, and the XmlWriter flush pushes
                    // buffered output into the stream before ToArray; without it the byte array
                    // could be incomplete.
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                // ToArray copies the written bytes out so the request stays valid after the using
                // block disposes the stream.
                requestBytes = memoryStream.ToArray();
            }

            // The command value picks the operation; the result carries a reader error code, a
            // timeout flag, a result flag and the reply bytes, and the nested checks below look at
            // them in that order.
            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetConfig, requestBytes);

            // Each of the four failures — reader error code not NOERROR, timeout, result flag not
            // NOERROR, or no reply data — publishes one error message and sets the glow state to
            // Error. Only a reply that passes all four is loaded as XML. Codes are translated into
            // text by the helper classes.
            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        // A null or zero-length reply is reported with the NoData resource text
                        // instead of being passed to the XML loader.
                        if (appResult.ResultData != null && appResult.ResultData.Length > 0)
                        {
                            using (var memoryStream = new MemoryStream(appResult.ResultData))
                            {
                                try
                                {
                                    XmlDocument xmlDocument = new XmlDocument();
                                    // Load throws an XmlException on malformed bytes; the
                                    // surrounding catch turns that into an error message and an
                                    // Error glow state.
                                    xmlDocument.Load(memoryStream);

                                    // The parser publishes its own message on failure, so only
                                    // success is announced here; a false result still sets the
                                    // glow to Error.
                                    if (ParseGeneralConfigurationFromXML(xmlDocument))
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                                        GetGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                                    }
                                    else
                                        GetGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }

                                catch (Exception ex)
                                {
                                    // Catches failures from loading the document and from the
                                    // await inside the try block, and reports the exception text
                                    // under the same GetConfig prefix as the other errors.
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
                                    GetGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.NoData}", EnumMessageType.Error));
                            GetGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        GetGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    GetGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                GetGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }


        }

        /// <summary>
        /// async void so Caliburn can bind it as a button action; IsBusy stays true until the
        /// awaited read and its reporting have finished.
        /// </summary>
        public async void GetGeneralConfiguration()
        {
            IsBusy = true;
            await GetGeneralConfigurationTask();
            IsBusy = false;
        }

        /// <summary>
        /// Sends the hostname and, when HasETH0 is true, the keep-alive time from the currently
        /// loaded general configuration with the SetConfig command. Only the reader error, timeout
        /// and result flag are checked, because a set reply is not parsed.
        /// </summary>
        private async Task SetGeneralConfigurationTask()
        {
            byte[] requestBytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        // With ?. a missing configuration object yields a null value, which writes
                        // an empty Hostname element instead of throwing.
                        await xmlWriter.WriteElementStringAsync(null, @"Hostname", null, _linuxConfigurationGeneral?.Hostname);


                        // The Network/eth0/IPv4 block is written only when the last read found it,
                        // so the shape of the set request matches what the device reported.
                        if (HasETH0)
                        {
                            await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                            {
                                await xmlWriter.WriteStartElementAsync(null, @"eth0", null);
                                {
                                    await xmlWriter.WriteStartElementAsync(null, @"IPv4", null);
                                    {
                                        // The nested ?. returns null when either the configuration
                                        // object or its KeepAliveTime is null, and a null value
                                        // produces an empty KeepAliveTime element.
                                        await xmlWriter.WriteElementStringAsync(null, @"KeepAliveTime", null, _linuxConfigurationGeneral?.KeepAliveTime?.ToString());
                                    }
                                    await xmlWriter.WriteEndElementAsync();
                                }
                                await xmlWriter.WriteEndElementAsync();
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }


                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetConfig, requestBytes);

            // The set reply has no data check: a reply that passes the reader error, timeout and
            // result flag checks counts as success and turns the glow state OK.
            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                        SetGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        SetGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    SetGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                SetGeneralConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Writes the settings and then reads them again, so the displayed hostname and keep-alive
        /// time reflect what the device reports after the change rather than what was typed.
        /// </summary>
        public async void SetGeneralConfiguration()
        {
            IsBusy = true;
            await SetGeneralConfigurationTask();
            await GetGeneralConfigurationTask();
            IsBusy = false;
        }

        /// <summary>
        /// Builds a new IPv4 object from Network/{Interface}/IPv4. When that node is missing the
        /// new, empty object still replaces the old one and the result is true; only an exception
        /// gives false.
        /// </summary>
        public bool ParseIPv4ConfigurationFromXML(XmlDocument xmlDocument)
        {
            bool result = true;
            LinuxConfigurationIPv4Class linuxConfigurationIPv4 = new LinuxConfigurationIPv4Class();
            try
            {
                // Interface is used as the XPath step, so for Interface "eth0" the path resolves
                // to RRU4Configuration/Network/eth0/IPv4.
                XmlNode? IPv4Node = xmlDocument.SelectSingleNode(@"RRU4Configuration")?.SelectSingleNode(@"Network")?.SelectSingleNode(Interface)?.SelectSingleNode(@"IPv4");
                if (IPv4Node != null)
                {
                    // bool.TryParse accepts "True" or "true" in any case; a missing or different
                    // text such as "1" leaves val false, so DHCP is shown as off.
                    _ = bool.TryParse(IPv4Node.SelectSingleNode(@"DHCP")?.InnerText, out bool val);
                    linuxConfigurationIPv4.DHCP = val;

                    // The address fields are kept as the raw text from the reply; a missing child
                    // gives null, with no address validation in this method.
                    linuxConfigurationIPv4.IPAddressAsString = IPv4Node.SelectSingleNode(@"IPAddress")?.InnerText;
                    linuxConfigurationIPv4.SubnetMaskAsString = IPv4Node.SelectSingleNode(@"SubnetMask")?.InnerText;
                    linuxConfigurationIPv4.GatewayAsString = IPv4Node.SelectSingleNode(@"Gateway")?.InnerText;
                }
            }

            catch (Exception ex)
            {
                result = false;
                _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
            }

            LinuxConfigurationIPv4 = linuxConfigurationIPv4;

            return result;
        }

        /// <summary>
        /// Reads AutoStart and the IPv4 fields of Interface with GetConfig and passes a valid reply
        /// to ParseIPv4ConfigurationFromXML. The parser uses only the IPv4 subtree.
        /// </summary>
        private async Task GetIPv4ConfigurationTask()
        {
            byte[] requestBytes;

            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            // The interface element takes its name from Interface, so the same
                            // method serves every interface; the empty DHCP, IPAddress, SubnetMask
                            // and Gateway elements below mirror the fields the parser reads.
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteStartElementAsync(null, @"General", null);
                                {
                                    await xmlWriter.WriteElementStringAsync(null, @"AutoStart", null, null);
                                }
                                await xmlWriter.WriteEndElementAsync();

                                await xmlWriter.WriteStartElementAsync(null, @"IPv4", null);
                                {
                                    await xmlWriter.WriteElementStringAsync(null, @"DHCP", null, null);
                                    await xmlWriter.WriteElementStringAsync(null, @"IPAddress", null, null);
                                    await xmlWriter.WriteElementStringAsync(null, @"SubnetMask", null, null);
                                    await xmlWriter.WriteElementStringAsync(null, @"Gateway", null, null);
                                }
                                await xmlWriter.WriteEndElementAsync();
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetConfig, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (appResult.ResultData != null && appResult.ResultData.Length > 0)
                        {
                            using (var memoryStream = new MemoryStream(appResult.ResultData))
                            {
                                try
                                {
                                    XmlDocument xmlDocument = new XmlDocument();
                                    xmlDocument.Load(memoryStream);

                                    // A true parse result is announced as success and turns
                                    // GetIPv4ConfigurationGlowState OK; a false one sets Error,
                                    // leaving the error text to the parser's own message.
                                    if (ParseIPv4ConfigurationFromXML(xmlDocument))
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                                        GetIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                                    }
                                    else
                                        GetIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }

                                catch (Exception ex)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
                                    GetIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.NoData}", EnumMessageType.Error));
                            GetIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        GetIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    GetIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                GetIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Reads the IPv4 settings without a confirmation dialog, unlike the set path, since
        /// reading changes nothing on the device.
        /// </summary>
        public async void GetIPv4Configuration()
        {
            IsBusy = true;
            await GetIPv4ConfigurationTask();
            IsBusy = false;
        }

        /// <summary>
        /// Sends DHCP, address, mask and gateway for Interface with SetConfig. The values are read
        /// from _linuxConfigurationIPv4 directly, so GetIPv4ConfigurationTask must have filled it
        /// first.
        /// </summary>
        private async Task SetIPv4ConfigurationTask()
        {
            byte[] requestBytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteStartElementAsync(null, @"IPv4", null);
                                {
                                    // bool.ToString writes "True" or "False", which bool.TryParse
                                    // in the parser reads back unchanged.
                                    await xmlWriter.WriteElementStringAsync(null, @"DHCP", null, _linuxConfigurationIPv4.DHCP.ToString());
                                    await xmlWriter.WriteElementStringAsync(null, @"IPAddress", null, _linuxConfigurationIPv4.IPAddressAsString);
                                    await xmlWriter.WriteElementStringAsync(null, @"SubnetMask", null, _linuxConfigurationIPv4.SubnetMaskAsString);
                                    await xmlWriter.WriteElementStringAsync(null, @"Gateway", null, _linuxConfigurationIPv4.GatewayAsString);
                                }
                                await xmlWriter.WriteEndElementAsync();
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetConfig, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                        SetIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        SetIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    SetIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                SetIPv4ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Nothing is sent unless the dialog returns Yes; any other result leaves IsBusy and the
        /// glow state untouched. After a confirmed set the IPv4 values are read again for display.
        /// </summary>
        public async void SetIPv4Configuration()
        {
            // The warning text comes from the LinuxModuleIPChangeWarning resource and the question
            // from Continue plus "?", shown with Yes and No buttons.
            var result = await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Properties.Resources.LinuxModuleIPChangeWarning, Properties.Resources.Continue + @"?", MessageBoxImage.Question, MessageBoxButton.YesNo, false));
            if (result == MessageBoxResult.Yes)
            {
                IsBusy = true;
                await SetIPv4ConfigurationTask();
                await GetIPv4ConfigurationTask();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Fills a new IPv6 object from Network/{Interface}/IPv6. Like the IPv4 parser, missing
        /// nodes leave defaults and still return true, and the object is assigned even after an
        /// exception.
        /// </summary>
        public bool ParseIPv6ConfigurationFromXML(XmlDocument xmlDocument)
        {
            bool result = true;
            LinuxConfigurationIPv6Class linuxConfigurationIPv6 = new LinuxConfigurationIPv6Class();
            try
            {
                XmlNode? IPv6Node = xmlDocument.SelectSingleNode(@"RRU4Configuration")?.SelectSingleNode(@"Network")?.SelectSingleNode(Interface)?.SelectSingleNode(@"IPv6");
                if (IPv6Node != null)
                {
                    _ = bool.TryParse(IPv6Node.SelectSingleNode(@"DHCP")?.InnerText, out bool val);
                    linuxConfigurationIPv6.DHCP = val;

                    linuxConfigurationIPv6.IPAddressAsString = IPv6Node.SelectSingleNode(@"IPAddress")?.InnerText;
                    // The prefix length is parsed as a byte, so "64" gives 64 while "300", "-1" or
                    // a missing element give 0.
                    _ = byte.TryParse(IPv6Node.SelectSingleNode(@"SubnetPrefixLength")?.InnerText, out byte prefixLength);
                    linuxConfigurationIPv6.SubnetPrefixLength = prefixLength;
                    linuxConfigurationIPv6.GatewayAsString = IPv6Node.SelectSingleNode(@"Gateway")?.InnerText;
                }
            }

            catch (Exception ex)
            {
                result = false;
                _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
            }

            LinuxConfigurationIPv6 = linuxConfigurationIPv6;

            return result;
        }

        /// <summary>
        /// Requests General/AutoStart plus IPAddress, SubnetPrefixLength and Gateway of the IPv6
        /// section and parses a valid reply with ParseIPv6ConfigurationFromXML. A DHCP node, if the
        /// reply has one, is still read by the parser.
        /// </summary>
        private async Task GetIPv6ConfigurationTask()
        {
            byte[] requestBytes;

            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteStartElementAsync(null, @"General", null);
                                {
                                    await xmlWriter.WriteElementStringAsync(null, @"AutoStart", null, null);
                                }
                                await xmlWriter.WriteEndElementAsync();

                                await xmlWriter.WriteStartElementAsync(null, @"IPv6", null);
                                {
                                    await xmlWriter.WriteElementStringAsync(null, @"IPAddress", null, null);
                                    await xmlWriter.WriteElementStringAsync(null, @"SubnetPrefixLength", null, null);
                                    await xmlWriter.WriteElementStringAsync(null, @"Gateway", null, null);
                                }
                                await xmlWriter.WriteEndElementAsync();
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetConfig, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (appResult.ResultData != null && appResult.ResultData.Length > 0)
                        {
                            using (var memoryStream = new MemoryStream(appResult.ResultData))
                            {
                                try
                                {
                                    XmlDocument xmlDocument = new XmlDocument();
                                    xmlDocument.Load(memoryStream);

                                    if (ParseIPv6ConfigurationFromXML(xmlDocument))
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                                        GetIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                                    }
                                    else
                                        GetIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }

                                catch (Exception ex)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
                                    GetIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.NoData}", EnumMessageType.Error));
                            GetIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        GetIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    GetIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                GetIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Sends address, prefix length and gateway of the loaded IPv6 configuration for Interface
        /// with SetConfig; like the IPv4 set, it reads the object directly and needs a prior read.
        /// </summary>
        private async Task SetIPv6ConfigurationTask()
        {
            byte[] requestBytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteStartElementAsync(null, @"IPv6", null);
                                {
                                    await xmlWriter.WriteElementStringAsync(null, @"IPAddress", null, _linuxConfigurationIPv6.IPAddressAsString);
                                    // GetValueOrDefault turns a null prefix length into 0, so the
                                    // element text is "0" rather than empty; a value of 64 is
                                    // written as "64".
                                    await xmlWriter.WriteElementStringAsync(null, @"SubnetPrefixLength", null, _linuxConfigurationIPv6.SubnetPrefixLength.GetValueOrDefault().ToString());
                                    await xmlWriter.WriteElementStringAsync(null, @"Gateway", null, _linuxConfigurationIPv6.GatewayAsString);
                                }
                                await xmlWriter.WriteEndElementAsync();
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetConfig, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                        SetIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        SetIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    SetIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                SetIPv6ConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Runs only the IPv6 read; OnActivate runs the same task for the ETH and WLAN types.
        /// </summary>
        public async void GetIPv6Configuration()
        {
            IsBusy = true;
            await GetIPv6ConfigurationTask();
            IsBusy = false;
        }

        /// <summary>
        /// Uses the same IP-change confirmation as the IPv4 path and, after Yes, writes the IPv6
        /// settings and reads them back.
        /// </summary>
        public async void SetIPv6Configuration()
        {
            var result = await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Properties.Resources.LinuxModuleIPChangeWarning, Properties.Resources.Continue + @"?", MessageBoxImage.Question, MessageBoxButton.YesNo, false));
            if (result == MessageBoxResult.Yes)
            {
                IsBusy = true;
                await SetIPv6ConfigurationTask();
                await GetIPv6ConfigurationTask();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Requests the live state of Interface with GetInterfaceStatus and copies status text,
        /// IPv4 address, access point details and the online flag into a new status object. That
        /// object replaces LinuxConfigurationWiFiStatus at the end whatever the outcome.
        /// </summary>
        private async Task WLANGetStatusTask()
        {
            // Created before the request so every exit path below, successful or not, still has an
            // object to assign at the end.
            LinuxConfigurationWiFiStatusClass linuxConfigurationWiFiStatus = new LinuxConfigurationWiFiStatusClass();

            byte[] requestBytes;

            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                // The request is just the interface element with a Status
                                // attribute of "True"; there are no child elements, unlike the
                                // configuration reads.
                                await xmlWriter.WriteAttributeStringAsync(null, @"Status", null, true.ToString());
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetInterfaceStatus, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (appResult.ResultData != null && appResult.ResultData.Length > 0)
                        {
                            using (var memoryStream = new MemoryStream(appResult.ResultData))
                            {
                                try
                                {
                                    XmlDocument xmlDocument = new XmlDocument();
                                    xmlDocument.Load(memoryStream);

                                    // When the reply lacks the interface node, every field keeps
                                    // its default, yet the run is still reported as successful
                                    // below.
                                    XmlNode? network = xmlDocument.SelectSingleNode(@"RRU4Configuration")?.SelectSingleNode(@"Network")?.SelectSingleNode(Interface);
                                    if (network != null)
                                    {
                                        linuxConfigurationWiFiStatus.Status = network.SelectSingleNode(@"Status")?.InnerText;
                                        linuxConfigurationWiFiStatus.IPAddress = network.SelectSingleNode(@"IPv4")?.SelectSingleNode(@"IPAddress")?.InnerText;

                                        // SelectSingleNode returns the first matching AccessPoint,
                                        // so with several entries in the reply the SSID, MAC,
                                        // frequency and quality all come from the first one.
                                        linuxConfigurationWiFiStatus.SSID = network.SelectSingleNode(@"AccessPoints")?.SelectSingleNode(@"AccessPoint")?.SelectSingleNode(@"SSID")?.InnerText;
                                        linuxConfigurationWiFiStatus.MAC = network.SelectSingleNode(@"AccessPoints")?.SelectSingleNode(@"AccessPoint")?.SelectSingleNode(@"MAC")?.InnerText;
                                        // Frequency and quality are parsed as int; missing or
                                        // non-numeric text gives 0, so "2437" becomes 2437 while
                                        // "" becomes 0.
                                        _ = int.TryParse(network.SelectSingleNode(@"AccessPoints")?.SelectSingleNode(@"AccessPoint")?.SelectSingleNode(@"Frequency")?.InnerText, out int intFrequency);
                                        linuxConfigurationWiFiStatus.Frequency = intFrequency;
                                        _ = int.TryParse(network.SelectSingleNode(@"AccessPoints")?.SelectSingleNode(@"AccessPoint")?.SelectSingleNode(@"Quality")?.InnerText, out int intQuality);
                                        linuxConfigurationWiFiStatus.Quality = intQuality;

                                        // IsOnline is false unless the reply holds text that
                                        // bool.TryParse accepts as true.
                                        _ = bool.TryParse(network.SelectSingleNode(@"IsOnline")?.InnerText, out bool isOnline);
                                        linuxConfigurationWiFiStatus.IsOnline = isOnline;

                                    }

                                    // Success is announced whenever the document loads without an
                                    // exception, whether or not the interface node was found.
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                                    WLANGetStatusGlowState = Effects.GlowBehavior.GlowState.OK;
                                }

                                catch (Exception ex)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {ex.Message}", EnumMessageType.Error));
                                    WLANGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.NoData}", EnumMessageType.Error));
                            WLANGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        WLANGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    WLANGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                WLANGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
            }

            // Assigning on every path, including error paths, replaces the shown status with the
            // fresh object, so old values disappear after a failed refresh.
            LinuxConfigurationWiFiStatus = linuxConfigurationWiFiStatus;

        }

        /// <summary>
        /// Used directly as a refresh action; WLANGoOnline and WLANGoOffline call the same task
        /// after changing the interface state.
        /// </summary>
        public async void WLANGetStatus()
        {
            IsBusy = true;
            await WLANGetStatusTask();
            IsBusy = false;
        }

        /// <summary>
        /// Adding needs no selection, so there is no guard property; the shared helper creates the
        /// new entry.
        /// </summary>
        public async void WLANAddAccessPoint()
        {
            await WLANAddEditDeleteAccessPoint(EnumAddEditDelete.Add);
        }

        /// <summary>
        /// Edit and delete are enabled only while an access point is selected; the WiFi setter and
        /// the PropertyChanged handler re-announce this guard when that selection may have changed.
        /// </summary>
        public bool CanWLANEditAccessPoint => _linuxConfigurationWiFi?.AccessPoint != null;
        public async void WLANEditAccessPoint()
        {
            await WLANAddEditDeleteAccessPoint(EnumAddEditDelete.Edit);
        }

        public bool CanWLANDeleteAccessPoint => _linuxConfigurationWiFi?.AccessPoint != null;
        public async void WLANDeleteAccessPoint()
        {
            await WLANAddEditDeleteAccessPoint(EnumAddEditDelete.Delete);
        }

        /// <summary>
        /// Opens the access point dialog for one of three modes and, on a true result, applies the
        /// change to the local list only. Nothing is sent to the device here: the change is marked
        /// with a Warning glow on WLANSetConfigurationGlowState until the configuration is written.
        /// </summary>
        private async Task WLANAddEditDeleteAccessPoint(EnumAddEditDelete addEditDelete)
        {
            LinuxConfigurationWiFiAccessPointClass? linuxConfigurationWiFiAccessPoint;
            switch (addEditDelete)
            {
                case EnumAddEditDelete.Add:
                    // A new entry starts with ClearTextPassword true, so WLANSetConfigurationTask
                    // sends its password wrapped in double quotes.
                    linuxConfigurationWiFiAccessPoint = new LinuxConfigurationWiFiAccessPointClass() { ClearTextPassword = true };
                    break;
                case EnumAddEditDelete.Edit:
                    // Editing works on a copy, so a cancelled dialog leaves the selected entry in
                    // the list untouched; with no selection the copy is null and no dialog opens.
                    linuxConfigurationWiFiAccessPoint = _linuxConfigurationWiFi?.AccessPoint?.Copy();
                    break;
                case EnumAddEditDelete.Delete:
                    // Delete passes the selected instance itself, because Remove later needs the
                    // very object held in the list.
                    linuxConfigurationWiFiAccessPoint = _linuxConfigurationWiFi?.AccessPoint;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(addEditDelete), addEditDelete, null);
            }

            if (linuxConfigurationWiFiAccessPoint != null)
            {
                // The dialog view model comes from the IoC container and is set up with this
                // instance, the entry and the mode before it is shown.
                var windowAddEditAccessPointViewModel = IoC.Get<WindowAddEditAccessPointViewModel>();
                windowAddEditAccessPointViewModel.SetDependencies(this, linuxConfigurationWiFiAccessPoint, addEditDelete);
                var result = await _dialogManager.ShowDialogAsync(windowAddEditAccessPointViewModel);
                // The dialog result is a bool; false, such as a cancel, skips every list change
                // and leaves the glow state alone.
                if (result)
                {
                    switch (addEditDelete)
                    {
                        case EnumAddEditDelete.Add:
                            // Assigning through the property, not the field, means a newly created
                            // WiFi object also gets its PropertyChanged subscription and the guard
                            // notifications.
                            LinuxConfigurationWiFi ??= new LinuxConfigurationWiFiClass();
                            _linuxConfigurationWiFi.AccessPoints ??= new BindableCollection<LinuxConfigurationWiFiAccessPointClass>();
                            _linuxConfigurationWiFi.AccessPoints.Add(linuxConfigurationWiFiAccessPoint);
                            break;
                        case EnumAddEditDelete.Edit:
                            // The edited copy takes the slot of the selected original; for a
                            // selection at index 2 the copy is stored at index 2. The selection is
                            // then pointed at the copy, since the original is no longer in the
                            // list.
                            _linuxConfigurationWiFi.AccessPoints[_linuxConfigurationWiFi.AccessPoints.IndexOf(_linuxConfigurationWiFi.AccessPoint)] = linuxConfigurationWiFiAccessPoint;
                            _linuxConfigurationWiFi.AccessPoint = linuxConfigurationWiFiAccessPoint;
                            break;
                        case EnumAddEditDelete.Delete:
                            // After removal the selection is cleared, which leaves nothing for
                            // edit, delete, up or down to act on.
                            _linuxConfigurationWiFi.AccessPoints.Remove(linuxConfigurationWiFiAccessPoint);
                            _linuxConfigurationWiFi.AccessPoint = null;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(addEditDelete), addEditDelete, null);
                    }

                    WLANSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Warning;
                }
            }
        }

        /// <summary>
        /// Builds a new WiFi configuration from Network/{Interface}: AutoStart from General and one
        /// entry per AccessPoint node, in the order of the reply. The result is false only when an
        /// exception occurs; the object is assigned through the property in all cases.
        /// </summary>
        public bool ParseWLANConfigurationFromXML(XmlDocument xmlDocument)
        {
            bool result = true;
            LinuxConfigurationWiFiClass linuxConfigurationWiFi = new LinuxConfigurationWiFiClass();
            try
            {
                XmlNode? wifiNode = xmlDocument.SelectSingleNode(@"RRU4Configuration")?.SelectSingleNode(@"Network")?.SelectSingleNode(Interface);
                if (wifiNode != null)
                {
                    XmlNode? generalNode = wifiNode.SelectSingleNode(@"General");
                    if (generalNode != null)
                    {
                        // AutoStart is set only when the General node exists; otherwise it keeps
                        // the value a new instance starts with.
                        _ = bool.TryParse(generalNode.SelectSingleNode(@"AutoStart")?.InnerText, out bool val);
                        linuxConfigurationWiFi.AutoStart = val;
                    }

                    // SelectNodes gives a non-null, possibly empty list when AccessPoints exists
                    // and null only when it is missing, so an empty AccessPoints element produces
                    // an empty collection.
                    XmlNodeList? accessPointNodes = wifiNode.SelectSingleNode(@"AccessPoints")?.SelectNodes(@"AccessPoint");
                    if (accessPointNodes != null)
                    {
                        BindableCollection<LinuxConfigurationWiFiAccessPointClass> accessPoints = new BindableCollection<LinuxConfigurationWiFiAccessPointClass>();
                        foreach (XmlNode accessPointNode in accessPointNodes)
                        {
                            LinuxConfigurationWiFiAccessPointClass accessPoint = new LinuxConfigurationWiFiAccessPointClass()
                            {
                                SSID = accessPointNode.SelectSingleNode(@"SSID")?.InnerText
                            };

                            string? password = accessPointNode.SelectSingleNode(@"Password")?.InnerText;
                            // A missing Password node marks the entry as clear text, so a password
                            // entered later is sent quoted. A present, unquoted password is kept
                            // as-is and ClearTextPassword stays at the value a new instance starts
                            // with.
                            if (password != null)
                            {
                                // Text both starting and ending with a double quote is treated as
                                // a clear-text password; the same quoting is added back when
                                // WLANSetConfigurationTask writes it.
                                if (password.StartsWith("\"") && password.EndsWith("\""))
                                {
                                    // Trim('"') removes every leading and trailing quote, so
                                    // "\"abc\"" becomes abc, and a lone "\"" matches both tests
                                    // and becomes an empty string.
                                    accessPoint.Password = password.Trim('"');
                                    accessPoint.ClearTextPassword = true;
                                }
                                else
                                    accessPoint.Password = password;
                            }
                            else
                                accessPoint.ClearTextPassword = true;

                            accessPoints.Add(accessPoint);
                        }

                        linuxConfigurationWiFi.AccessPoints = accessPoints;
                    }
                }
            }

            catch (Exception ex)
            {
                result = false;
                _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
            }

            // Going through the property re-hooks PropertyChanged on the new object and
            // re-announces the access point guard properties.
            LinuxConfigurationWiFi = linuxConfigurationWiFi;

            return result;
        }

        /// <summary>
        /// Requests AutoStart and the access point list for Interface with GetConfig and passes a
        /// valid reply to ParseWLANConfigurationFromXML, which replaces LinuxConfigurationWiFi.
        /// </summary>
        private async Task WLANGetConfigurationTask()
        {
            byte[] requestBytes;

            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteStartElementAsync(null, @"General", null);
                                {
                                    await xmlWriter.WriteElementStringAsync(null, @"AutoStart", null, null);
                                }
                                await xmlWriter.WriteEndElementAsync();

                                await xmlWriter.WriteStartElementAsync(null, @"AccessPoints", null);
                                {
                                    // The AccessPoints element carries a Password attribute of
                                    // "True" instead of child elements; the parser then reads a
                                    // Password child under each AccessPoint it receives.
                                    await xmlWriter.WriteAttributeStringAsync(null, @"Password", null, true.ToString());
                                }
                                await xmlWriter.WriteEndElementAsync();
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetConfig, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (appResult.ResultData != null && appResult.ResultData.Length > 0)
                        {
                            using (var memoryStream = new MemoryStream(appResult.ResultData))
                            {
                                try
                                {
                                    XmlDocument xmlDocument = new XmlDocument();
                                    xmlDocument.Load(memoryStream);

                                    if (ParseWLANConfigurationFromXML(xmlDocument))
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                                        WLANGetConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                                    }
                                    else
                                        WLANGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }

                                catch (Exception ex)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
                                    WLANGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.NoData}", EnumMessageType.Error));
                            WLANGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        WLANGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    WLANGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                WLANGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Writes AutoStart and the full access point list in its current order with SetConfig, so
        /// additions, edits, deletions and moves made locally reach the device only here. It reads
        /// _linuxConfigurationWiFi and its AccessPoints directly, so a configuration must have been
        /// loaded or created first.
        /// </summary>
        private async Task WLANSetConfigurationTask()
        {
            byte[] requestBytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteStartElementAsync(null, @"General", null);
                                {
                                    // AutoStart is written with bool.ToString, giving "True" or
                                    // "False" in the form the parser accepts.
                                    await xmlWriter.WriteElementStringAsync(null, @"AutoStart", null, _linuxConfigurationWiFi.AutoStart.ToString());
                                }
                                await xmlWriter.WriteEndElementAsync();

                                await xmlWriter.WriteStartElementAsync(null, @"AccessPoints", null);
                                {
                                    // Entries are written in collection order, so reordering with
                                    // AccessPointUp and AccessPointDown changes the order of the
                                    // AccessPoint elements sent to the device.
                                    foreach (LinuxConfigurationWiFiAccessPointClass accessPoint in _linuxConfigurationWiFi.AccessPoints)
                                    {
                                        await xmlWriter.WriteStartElementAsync(null, @"AccessPoint", null);
                                        {
                                            await xmlWriter.WriteElementStringAsync(null, @"SSID", null, accessPoint.SSID);
                                            // Concatenating null adds nothing, so a clear-text
                                            // password abc is written as "abc" with quotes, and
                                            // otherwise as abc unchanged; a null password gives
                                            // the text made of the two quotes only, or an empty
                                            // element.
                                            await xmlWriter.WriteElementStringAsync(null, @"Password", null, (accessPoint.ClearTextPassword ? "\"" : null) + accessPoint.Password + (accessPoint.ClearTextPassword ? "\"" : null));
                                        }
                                        await xmlWriter.WriteEndElementAsync();
                                    }
                                }
                                await xmlWriter.WriteEndElementAsync();
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetConfig, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                        WLANSetConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        WLANSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    WLANSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                WLANSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        public async void WLANGetConfiguration()
        {
            IsBusy = true;
            await WLANGetConfigurationTask();
            IsBusy = false;
        }

        /// <summary>
        /// Writes the WiFi configuration and reads it back, so the list shown afterwards is the one
        /// parsed from the device's reply.
        /// </summary>
        public async void WLANSetConfiguration()
        {
            IsBusy = true;
            await WLANSetConfigurationTask();
            await WLANGetConfigurationTask();
            IsBusy = false;
        }

        /// <summary>
        /// Reads AutoStart, Visibility and PIN for the Bluetooth interface through
        /// GetBluetoothConfigurationTask.
        /// </summary>
        public async void BluetoothGetConfiguration()
        {
            IsBusy = true;
            await GetBluetoothConfigurationTask();
            IsBusy = false;
        }

        /// <summary>
        /// Writes the Bluetooth settings and then reads them again for display, the same
        /// set-then-get order as the other set actions.
        /// </summary>
        public async void BluetoothSetConfiguration()
        {
            IsBusy = true;
            await SetBluetoothConfigurationTask();
            await GetBluetoothConfigurationTask();
            IsBusy = false;
        }

        /// <summary>
        /// True when a selection exists in the list and is not already first. With the list A, B,
        /// C, selecting B gives index 1 and true, selecting A gives 0 and false, and a selection
        /// not in the list gives -1 and false.
        /// </summary>
        public bool CanAccessPointUp
        {
            get
            {
                // The property pattern checks that the WiFi object, its list and its selection are
                // all non-null; && short-circuits, so IndexOf is evaluated only after that check
                // passes.
                LinuxConfigurationWiFiClass? linuxConfigurationWiFi = _linuxConfigurationWiFi;
                // Access Point
                return linuxConfigurationWiFi is { AccessPoints: not null, AccessPoint: not null } && _linuxConfigurationWiFi.AccessPoints.IndexOf(_linuxConfigurationWiFi.AccessPoint) > 0;
            }
        }
        /// <summary>
        /// Swaps the selected entry with the one above it; for A, B, C with B selected, Move(1, 0)
        /// gives B, A, C and B stays selected.
        /// </summary>
        public void AccessPointUp()
        {
            LinuxConfigurationWiFiClass? linuxConfigurationWiFi = _linuxConfigurationWiFi;
            // Access Point
            if (linuxConfigurationWiFi is { AccessPoints: not null, AccessPoint: not null })
            {
                int oldIndex = _linuxConfigurationWiFi.AccessPoints.IndexOf(_linuxConfigurationWiFi.AccessPoint);
                int newIndex = oldIndex - 1;
                if (oldIndex > 0)
                {
                    // BindableCollection.Move raises a single move notification, so a bound list
                    // reorders in place instead of removing and re-adding the item.
                    _linuxConfigurationWiFi.AccessPoints.Move(oldIndex, newIndex);

                    WLANSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Warning;
                    // The selection object is unchanged, so no PropertyChanged comes from the WiFi
                    // object; both guards are notified here because the selected item's position
                    // has changed.
                    NotifyOfPropertyChange(() => CanAccessPointUp);
                    NotifyOfPropertyChange(() => CanAccessPointDown);
                }
            }
        }

        /// <summary>
        /// True when the selection is found in the list and is not last. For A, B, C (Count 3), B
        /// at index 1 passes 1 &lt; 2, C at index 2 fails, and -1 fails the &gt;= 0 test.
        /// </summary>
        public bool CanAccessPointDown
        {
            get 
            {
                LinuxConfigurationWiFiClass? linuxConfigurationWiFi = _linuxConfigurationWiFi;
                // Access Point
                return linuxConfigurationWiFi is { AccessPoints: not null, AccessPoint: not null } && _linuxConfigurationWiFi.AccessPoints.IndexOf(_linuxConfigurationWiFi.AccessPoint) >= 0 && _linuxConfigurationWiFi.AccessPoints.IndexOf(_linuxConfigurationWiFi.AccessPoint) < (_linuxConfigurationWiFi.AccessPoints.Count - 1);
            }
        }
        /// <summary>
        /// Mirror of AccessPointUp: moves the selected entry one position later, marks the list as
        /// changed with a Warning glow and refreshes both guards.
        /// </summary>
        public void AccessPointDown()
        {
            LinuxConfigurationWiFiClass? linuxConfigurationWiFi = _linuxConfigurationWiFi;
            // Access Point
            if (linuxConfigurationWiFi is { AccessPoints: not null, AccessPoint: not null })
            {
                int oldIndex = _linuxConfigurationWiFi.AccessPoints.IndexOf(_linuxConfigurationWiFi.AccessPoint);
                int newIndex = oldIndex + 1;
                // Repeats the guard's own bounds, so a call made while the guard is false, for
                // example on the last entry, changes nothing.
                if (oldIndex >= 0 && oldIndex < _linuxConfigurationWiFi.AccessPoints.Count - 1)
                {
                    _linuxConfigurationWiFi.AccessPoints.Move(oldIndex, newIndex);

                    WLANSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Warning;
                    NotifyOfPropertyChange(() => CanAccessPointUp);
                    NotifyOfPropertyChange(() => CanAccessPointDown);
                }
            }
        }

        /// <summary>
        /// Relays a selection change on the WiFi object to the four guard properties so Caliburn
        /// re-evaluates the up, down, edit and delete buttons.
        /// </summary>
        private void _linuxConfigurationWiFi_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof on the property evaluates to the string "AccessPoint", so only changes to the
            // selection pass this check; other property changes are ignored.
            if (e.PropertyName == nameof(LinuxConfigurationWiFi.AccessPoint))
            {
                NotifyOfPropertyChange(() => CanAccessPointUp);
                NotifyOfPropertyChange(() => CanAccessPointDown);
                NotifyOfPropertyChange(() => CanWLANEditAccessPoint);
                NotifyOfPropertyChange(() => CanWLANDeleteAccessPoint);
            }
        }

        /// <summary>
        /// Switches Interface on or off with SetInterfaceStatus; the on flag picks which of the two
        /// glow states receives the result.
        /// </summary>
        private async Task WLANGoOnlineTask(bool on)
        {
            byte[] requestBytes;

            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                // bool.ToString sends On="True" or On="False" as an attribute of
                                // the interface element.
                                await xmlWriter.WriteAttributeStringAsync(null, @"On", null, on.ToString());
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetInterfaceStatus, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                        // With on true the online glow state gets the result, otherwise the
                        // offline one; the other of the two is left unchanged in every branch.
                        if (on)
                            WLANGoOnlineGlowState = Effects.GlowBehavior.GlowState.OK;
                        else WLANGoOfflineGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        if (on)
                            WLANGoOnlineGlowState = Effects.GlowBehavior.GlowState.Error;
                        else WLANGoOfflineGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    if (on)
                        WLANGoOnlineGlowState = Effects.GlowBehavior.GlowState.Error;
                    else WLANGoOfflineGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                if (on)
                    WLANGoOnlineGlowState = Effects.GlowBehavior.GlowState.Error;
                else WLANGoOfflineGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// The state change is followed by a status read, so the shown online flag and address come
        /// from the device after the switch.
        /// </summary>
        public async void WLANGoOnline()
        {
            IsBusy = true;
            await WLANGoOnlineTask(true);
            await WLANGetStatusTask();
            IsBusy = false;
        }

        public async void WLANGoOffline()
        {
            IsBusy = true;
            await WLANGoOnlineTask(false);
            await WLANGetStatusTask();
            IsBusy = false;
        }

        /// <summary>
        /// Requests the state of the Bluetooth interface with GetInterfaceStatus and copies the
        /// status text and remote devices into a new object, which replaces
        /// LinuxConfigurationBluetoothStatus at the end whatever the outcome.
        /// </summary>
        private async Task GetBluetoothStatusTask()
        {
            LinuxConfigurationBluetoothStatusClass linuxConfigurationBluetoothStatus = new LinuxConfigurationBluetoothStatusClass();

            byte[] requestBytes;

            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            // A null value writes just an empty element named after Interface,
                            // with no attributes or children.
                            await xmlWriter.WriteElementStringAsync(null, Interface, null, null);
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetInterfaceStatus, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (appResult.ResultData != null && appResult.ResultData.Length > 0)
                        {
                            using (var memoryStream = new MemoryStream(appResult.ResultData))
                            {
                                try
                                {
                                    XmlDocument xmlDocument = new XmlDocument();
                                    xmlDocument.Load(memoryStream);

                                    XmlNode? bluetooth = xmlDocument.SelectSingleNode(@"RRU4Configuration")?.SelectSingleNode(@"Network")?.SelectSingleNode(Interface);
                                    if (bluetooth != null)
                                    {
                                        linuxConfigurationBluetoothStatus.Status = bluetooth.SelectSingleNode(@"Status")?.InnerText;

                                        // RemoteDevices is optional: when it is missing, the
                                        // RemoteDevices property of the new object is left at its
                                        // initial value instead of being set to a list.
                                        XmlNodeList? remoteDeviceNodeList = bluetooth.SelectSingleNode(@"RemoteDevices")?.SelectNodes(@"RemoteDevice");
                                        if (remoteDeviceNodeList != null)
                                        {
                                            // Each RemoteDevice node becomes one entry built from
                                            // its Name and MAC text, with null for a missing
                                            // child; two RemoteDevice nodes give a list of two, in
                                            // reply order.
                                            linuxConfigurationBluetoothStatus.RemoteDevices = new System.Collections.Generic.List<LinuxConfigurationBluetoothRemoteDeviceClass>(remoteDeviceNodeList.Cast<XmlNode>().Select(remoteDeviceNode => new LinuxConfigurationBluetoothRemoteDeviceClass(remoteDeviceNode.SelectSingleNode(@"Name")?.InnerText, remoteDeviceNode.SelectSingleNode(@"MAC")?.InnerText)));
                                        }
                                    }

                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                                    GetBluetoothStatusGlowState = Effects.GlowBehavior.GlowState.OK;
                                }

                                catch (Exception ex)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {ex.Message}", EnumMessageType.Error));
                                    GetBluetoothStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.NoData}", EnumMessageType.Error));
                            GetBluetoothStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        GetBluetoothStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    GetBluetoothStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                GetBluetoothStatusGlowState = Effects.GlowBehavior.GlowState.Error;
            }

            // Assigned after every run, so a failed status read clears the device list previously
            // shown.
            LinuxConfigurationBluetoothStatus = linuxConfigurationBluetoothStatus;
        }

        /// <summary>
        /// Fills a new Bluetooth configuration from Network/{Interface}: AutoStart from General
        /// when present, Visibility and PIN from direct children. The object is assigned after the
        /// try/catch, so even a failed parse replaces the old one.
        /// </summary>
        public bool ParseBluetoothConfigurationFromXML(XmlDocument xmlDocument)
        {
            bool result = true;
            LinuxConfigurationBluetoothClass linuxConfigurationBluetooth = new LinuxConfigurationBluetoothClass();
            try
            {
                XmlNode? bluetoothNode = xmlDocument.SelectSingleNode(@"RRU4Configuration")?.SelectSingleNode(@"Network")?.SelectSingleNode(Interface);
                if (bluetoothNode != null)
                {
                    XmlNode? generalNode = bluetoothNode.SelectSingleNode(@"General");
                    if (generalNode != null)
                    {
                        _ = bool.TryParse(generalNode.SelectSingleNode(@"AutoStart")?.InnerText, out bool val);
                        linuxConfigurationBluetooth.AutoStart = val;
                    }

                    // Visibility is false when missing or not a recognised boolean text.
                    _ = bool.TryParse(bluetoothNode.SelectSingleNode(@"Visibility")?.InnerText, out bool visibility);
                    linuxConfigurationBluetooth.Visibility = visibility;

                    linuxConfigurationBluetooth.PIN = bluetoothNode.SelectSingleNode(@"PIN")?.InnerText;
                }
            }

            catch (Exception ex)
            {
                result = false;
                _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
            }

            LinuxConfigurationBluetooth = linuxConfigurationBluetooth;

            return result;
        }

        /// <summary>
        /// Requests AutoStart, Visibility and the PIN of the Bluetooth interface with GetConfig and
        /// passes a valid reply to ParseBluetoothConfigurationFromXML.
        /// </summary>
        private async Task GetBluetoothConfigurationTask()
        {
            byte[] requestBytes;

            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteStartElementAsync(null, @"General", null);
                                {
                                    await xmlWriter.WriteElementStringAsync(null, @"AutoStart", null, null);
                                }
                                await xmlWriter.WriteEndElementAsync();

                                await xmlWriter.WriteElementStringAsync(null, @"Visibility", null, null);

                                await xmlWriter.WriteStartElementAsync(null, @"PIN", null);
                                {
                                    // The PIN element carries a PIN attribute of "True" instead of
                                    // a value; the parser reads the PIN element's inner text from
                                    // the reply.
                                    await xmlWriter.WriteAttributeStringAsync(null, @"PIN", null, true.ToString());
                                }
                                await xmlWriter.WriteEndElementAsync();
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetConfig, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (appResult.ResultData != null && appResult.ResultData.Length > 0)
                        {
                            using (var memoryStream = new MemoryStream(appResult.ResultData))
                            {
                                try
                                {
                                    XmlDocument xmlDocument = new XmlDocument();
                                    xmlDocument.Load(memoryStream);

                                    if (ParseBluetoothConfigurationFromXML(xmlDocument))
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                                        BluetoothGetConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                                    }
                                    else
                                        BluetoothGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }

                                catch (Exception ex)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
                                    BluetoothGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.NoData}", EnumMessageType.Error));
                            BluetoothGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        BluetoothGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    BluetoothGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                BluetoothGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Sends AutoStart, Visibility and PIN from the loaded Bluetooth configuration with
        /// SetConfig; the object is read directly, so a configuration read must come first.
        /// </summary>
        private async Task SetBluetoothConfigurationTask()
        {
            byte[] requestBytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteStartElementAsync(null, @"General", null);
                                {
                                    await xmlWriter.WriteElementStringAsync(null, @"AutoStart", null, _linuxConfigurationBluetooth.AutoStart.ToString());
                                }
                                await xmlWriter.WriteEndElementAsync();

                                // Visibility and AutoStart go out as "True" or "False", matching
                                // what the parser accepts; PIN is written as stored, and null
                                // gives an empty element.
                                await xmlWriter.WriteElementStringAsync(null, @"Visibility", null, _linuxConfigurationBluetooth.Visibility.ToString());

                                await xmlWriter.WriteElementStringAsync(null, @"PIN", null, _linuxConfigurationBluetooth.PIN);
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetConfig, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                        BluetoothSetConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        BluetoothSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    BluetoothSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                BluetoothSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Same request shape as WLANGoOnlineTask: an On attribute on the interface element sent
        /// with SetInterfaceStatus, with the result going to the on or off glow state.
        /// </summary>
        private async Task SetBluetoothOnOffTask(bool on)
        {
            byte[] requestBytes;

            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteAttributeStringAsync(null, @"On", null, on.ToString());
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetInterfaceStatus, requestBytes);
            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                        if (on)
                            SetBluetoothOnGlowState = Effects.GlowBehavior.GlowState.OK;
                        else SetBluetoothOffGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        if (on)
                            SetBluetoothOnGlowState = Effects.GlowBehavior.GlowState.Error;
                        else SetBluetoothOffGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    if (on)
                        SetBluetoothOnGlowState = Effects.GlowBehavior.GlowState.Error;
                    else SetBluetoothOffGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                if (on)
                    SetBluetoothOnGlowState = Effects.GlowBehavior.GlowState.Error;
                else SetBluetoothOffGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        public async void GetBluetoothStatus()
        {
            IsBusy = true;
            await GetBluetoothStatusTask();
            IsBusy = false;
        }

        /// <summary>
        /// Turns Bluetooth on and then refreshes its status; SetBluetoothOff follows the same order
        /// with on = false.
        /// </summary>
        public async void SetBluetoothOn()
        {
            IsBusy = true;
            await SetBluetoothOnOffTask(true);
            await GetBluetoothStatusTask();
            IsBusy = false;
        }

        public async void SetBluetoothOff()
        {
            IsBusy = true;
            await SetBluetoothOnOffTask(false);
            await GetBluetoothStatusTask();
            IsBusy = false;
        }

        /// <summary>
        /// Filled by ParseGSMConfigurationFromXML; GSMSetConfigurationTask reads AutoStart, PIN,
        /// APN, username and password from it directly.
        /// </summary>
        private LinuxConfigurationGSMClass _linuxConfigurationGSM;
        public LinuxConfigurationGSMClass LinuxConfigurationGSM
        {
            get => _linuxConfigurationGSM;
            set
            {
                _linuxConfigurationGSM = value;
                NotifyOfPropertyChange(nameof(LinuxConfigurationGSM));
            }
        }

        /// <summary>
        /// Replaced at the end of every GSMGetStatusTask run, so a failed refresh clears the
        /// previously shown modem and cell values.
        /// </summary>
        private LinuxConfigurationGSMStatusClass _linuxConfigurationGSMStatus;
        [XmlIgnore]
        public LinuxConfigurationGSMStatusClass LinuxConfigurationGSMStatus
        {
            get => _linuxConfigurationGSMStatus;
            set
            {
                _linuxConfigurationGSMStatus = value;
                NotifyOfPropertyChange(nameof(LinuxConfigurationGSMStatus));
            }
        }

        /// <summary>
        /// The GSM glow states behave like those above: OK or Error from the matching task, and no
        /// equality check in the setters.
        /// </summary>
        private Effects.GlowBehavior.GlowState _gsmGetStatusGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState GSMGetStatusGlowState
        {
            get => _gsmGetStatusGlowState;
            set
            {
                _gsmGetStatusGlowState = value;
                NotifyOfPropertyChange(nameof(GSMGetStatusGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _gsmGetConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState GSMGetConfigurationGlowState
        {
            get => _gsmGetConfigurationGlowState;
            set
            {
                _gsmGetConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(GSMGetConfigurationGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _gsmSetConfigurationGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState GSMSetConfigurationGlowState
        {
            get => _gsmSetConfigurationGlowState;
            set
            {
                _gsmSetConfigurationGlowState = value;
                NotifyOfPropertyChange(nameof(GSMSetConfigurationGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _gsmGoOnlineGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState GSMGoOnlineGlowState
        {
            get => _gsmGoOnlineGlowState;
            set
            {
                _gsmGoOnlineGlowState = value;
                NotifyOfPropertyChange(nameof(GSMGoOnlineGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _gsmGoOfflineGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState GSMGoOfflineGlowState
        {
            get => _gsmGoOfflineGlowState;
            set
            {
                _gsmGoOfflineGlowState = value;
                NotifyOfPropertyChange(nameof(GSMGoOfflineGlowState));
            }
        }

        /// <summary>
        /// Requests the state of Interface with GetInterfaceStatus and copies modem, temperature,
        /// online flag and cell details into a new status object, which replaces
        /// LinuxConfigurationGSMStatus after the request whatever the outcome.
        /// </summary>
        private async Task GSMGetStatusTask()
        {
            LinuxConfigurationGSMStatusClass linuxConfigurationGSMStatus = new LinuxConfigurationGSMStatusClass();

            byte[] requestBytes;

            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteElementStringAsync(null, Interface, null, null);
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetInterfaceStatus, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (appResult.ResultData != null && appResult.ResultData.Length > 0)
                        {
                            using (var memoryStream = new MemoryStream(appResult.ResultData))
                            {
                                try
                                {
                                    XmlDocument xmlDocument = new XmlDocument();
                                    xmlDocument.Load(memoryStream);

                                    // Unlike the WiFi and Bluetooth status parsers there is no
                                    // null check here; every read below uses ?., so a missing
                                    // interface node leaves the strings null and the numbers 0.
                                    XmlNode? gsm = xmlDocument.SelectSingleNode(@"RRU4Configuration")?.SelectSingleNode(@"Network")?.SelectSingleNode(Interface);

                                    linuxConfigurationGSMStatus.Status = gsm?.SelectSingleNode(@"Status")?.InnerText;
                                    linuxConfigurationGSMStatus.Operator = gsm?.SelectSingleNode(@"Operator")?.InnerText;
                                    linuxConfigurationGSMStatus.FirmwareVersion = gsm?.SelectSingleNode(@"FirmwareVersion")?.InnerText;
                                    linuxConfigurationGSMStatus.IMEI = gsm?.SelectSingleNode(@"IMEI")?.InnerText;
                                    linuxConfigurationGSMStatus.PhoneNumber = gsm?.SelectSingleNode(@"PhoneNumber")?.InnerText;
                                    // InvariantCulture makes "41.5" parse as 41.5 on any PC,
                                    // including locales that use a comma as the decimal separator;
                                    // unparsable text gives 0.
                                    _ = double.TryParse(gsm?.SelectSingleNode(@"ModuleTemperature")?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double temp);
                                    linuxConfigurationGSMStatus.ModuleTemperature = temp;
                                    _ = bool.TryParse(gsm?.SelectSingleNode(@"IsOnline")?.InnerText, out bool isOnline);
                                    linuxConfigurationGSMStatus.IsOnline = isOnline;

                                    // Cell is optional; without it the type, channel, signal,
                                    // quality and cell identifiers stay null or 0.
                                    XmlNode? cell = gsm?.SelectSingleNode(@"Cell");
                                    linuxConfigurationGSMStatus.Type = cell?.SelectSingleNode(@"Type")?.InnerText;
                                    linuxConfigurationGSMStatus.ChannelNumber = cell?.SelectSingleNode(@"ChannelNumber")?.InnerText;
                                    // The first of RSSI, RSCP and RSRP found in that order wins,
                                    // and its element name becomes the label. A cell containing
                                    // both RSCP and RSRP shows label "RSCP" with the RSCP text;
                                    // when none is present both label and value are null.
                                    if (cell?.SelectSingleNode(@"RSSI") != null)
                                    {
                                        linuxConfigurationGSMStatus.RSSIRSCPRSRPLabel = cell.SelectSingleNode(@"RSSI")?.Name;
                                        linuxConfigurationGSMStatus.RSSIRSCPRSRPValue = cell.SelectSingleNode(@"RSSI")?.InnerText;
                                    }
                                    else if (cell?.SelectSingleNode(@"RSCP") != null)
                                    {
                                        linuxConfigurationGSMStatus.RSSIRSCPRSRPLabel = cell.SelectSingleNode(@"RSCP")?.Name;
                                        linuxConfigurationGSMStatus.RSSIRSCPRSRPValue = cell.SelectSingleNode(@"RSCP")?.InnerText;
                                    }
                                    else if (cell?.SelectSingleNode(@"RSRP") != null)
                                    {
                                        linuxConfigurationGSMStatus.RSSIRSCPRSRPLabel = cell.SelectSingleNode(@"RSRP")?.Name;
                                        linuxConfigurationGSMStatus.RSSIRSCPRSRPValue = cell.SelectSingleNode(@"RSRP")?.InnerText;
                                    }
                                    else
                                    {
                                        linuxConfigurationGSMStatus.RSSIRSCPRSRPLabel = null;
                                        linuxConfigurationGSMStatus.RSSIRSCPRSRPValue = null;
                                    }


                                    // Quality is parsed as a byte, so "75" gives 75 while "300",
                                    // "-1" or a missing node give 0.
                                    _ = byte.TryParse(cell?.SelectSingleNode(@"Quality")?.InnerText, out byte intQuality);
                                    linuxConfigurationGSMStatus.Quality = intQuality;

                                    linuxConfigurationGSMStatus.MCC = cell?.SelectSingleNode(@"MCC")?.InnerText;
                                    linuxConfigurationGSMStatus.MNC = cell?.SelectSingleNode(@"MNC")?.InnerText;
                                    linuxConfigurationGSMStatus.LAC = cell?.SelectSingleNode(@"LAC")?.InnerText;
                                    linuxConfigurationGSMStatus.ID = cell?.SelectSingleNode(@"ID")?.InnerText;

                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                                    GSMGetStatusGlowState = Effects.GlowBehavior.GlowState.OK;
                                }

                                catch (Exception ex)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {ex.Message}", EnumMessageType.Error));
                                    GSMGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.NoData}", EnumMessageType.Error));
                            GSMGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        GSMGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    GSMGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                GSMGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
            }

            LinuxConfigurationGSMStatus = linuxConfigurationGSMStatus;
        }

        /// <summary>
        /// Reads AutoStart, PIN and the first DialConfig under Network/{Interface}. Missing parts
        /// leave defaults and still return true; the new object is assigned after the try/catch in
        /// every case.
        /// </summary>
        public bool ParseGSMConfigurationFromXML(XmlDocument xmlDocument)
        {
            bool result = true;
            LinuxConfigurationGSMClass linuxConfigurationGSM = new LinuxConfigurationGSMClass();
            try
            {
                XmlNode? networkNode = xmlDocument.SelectSingleNode(@"RRU4Configuration")?.SelectSingleNode(@"Network")?.SelectSingleNode(Interface);
                if (networkNode != null)
                {

                    // AutoStart is read through ?., so a missing General node yields false here
                    // rather than leaving the field untouched.
                    _ = bool.TryParse(networkNode.SelectSingleNode(@"General")?.SelectSingleNode(@"AutoStart")?.InnerText, out bool val);
                    linuxConfigurationGSM.AutoStart = val;

                    linuxConfigurationGSM.PIN = networkNode.SelectSingleNode(@"PIN")?.InnerText;

                    // SelectSingleNode takes only the first DialConfig; APN, username and password
                    // are set only when that node exists.
                    XmlNode? dialConfigsNode = networkNode.SelectSingleNode(@"DialConfigs")?.SelectSingleNode(@"DialConfig");
                    if (dialConfigsNode != null)
                    {
                        linuxConfigurationGSM.APN = dialConfigsNode.SelectSingleNode(@"APN")?.InnerText;
                        linuxConfigurationGSM.Username = dialConfigsNode.SelectSingleNode(@"Username")?.InnerText;
                        linuxConfigurationGSM.Password = dialConfigsNode.SelectSingleNode(@"Password")?.InnerText;
                    }
                }
            }

            catch (Exception ex)
            {
                result = false;
                _ = _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
            }

            LinuxConfigurationGSM = linuxConfigurationGSM;

            return result;
        }

        /// <summary>
        /// Requests AutoStart, the PIN and the dial settings of Interface with GetConfig and passes
        /// a valid reply to ParseGSMConfigurationFromXML.
        /// </summary>
        private async Task GSMGetConfigurationTask()
        {
            byte[] requestBytes;

            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteStartElementAsync(null, @"General", null);
                                {
                                    await xmlWriter.WriteElementStringAsync(null, @"AutoStart", null, null);
                                }
                                await xmlWriter.WriteEndElementAsync();

                                await xmlWriter.WriteStartElementAsync(null, @"PIN", null);
                                {
                                    await xmlWriter.WriteAttributeStringAsync(null, @"PIN", null, true.ToString());
                                }
                                await xmlWriter.WriteEndElementAsync();

                                // DialConfigs is sent with Username and Password attributes of
                                // "True" instead of child elements, while the parser reads
                                // Username and Password children of the first DialConfig in the
                                // reply.
                                await xmlWriter.WriteStartElementAsync(null, @"DialConfigs", null);
                                {
                                    await xmlWriter.WriteAttributeStringAsync(null, @"Username", null, true.ToString());
                                    await xmlWriter.WriteAttributeStringAsync(null, @"Password", null, true.ToString());
                                }
                                await xmlWriter.WriteEndElementAsync();
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetConfig, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (appResult.ResultData != null && appResult.ResultData.Length > 0)
                        {
                            using (var memoryStream = new MemoryStream(appResult.ResultData))
                            {
                                try
                                {
                                    XmlDocument xmlDocument = new XmlDocument();
                                    xmlDocument.Load(memoryStream);

                                    if (ParseGSMConfigurationFromXML(xmlDocument))
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                                        GSMGetConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                                    }
                                    else
                                        GSMGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }

                                catch (Exception ex)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {ex.Message}", EnumMessageType.Error));
                                    GSMGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.NoData}", EnumMessageType.Error));
                            GSMGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        GSMGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    GSMGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                GSMGetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Sends AutoStart, PIN and a single DialConfig built from the loaded GSM configuration
        /// with SetConfig; the object is read directly, so a configuration read must come first.
        /// </summary>
        private async Task GSMSetConfigurationTask()
        {
            byte[] requestBytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteStartElementAsync(null, @"General", null);
                                {
                                    await xmlWriter.WriteElementStringAsync(null, @"AutoStart", null, _linuxConfigurationGSM.AutoStart.ToString());
                                }
                                await xmlWriter.WriteEndElementAsync();

                                await xmlWriter.WriteElementStringAsync(null, @"PIN", null, _linuxConfigurationGSM.PIN);

                                await xmlWriter.WriteStartElementAsync(null, @"DialConfigs", null);
                                {
                                    // Exactly one DialConfig is written, matching the parser,
                                    // which reads only the first DialConfig.
                                    await xmlWriter.WriteStartElementAsync(null, @"DialConfig", null);
                                    {
                                        await xmlWriter.WriteElementStringAsync(null, @"APN", null, _linuxConfigurationGSM.APN);
                                        await xmlWriter.WriteElementStringAsync(null, @"Username", null, _linuxConfigurationGSM.Username);
                                        await xmlWriter.WriteElementStringAsync(null, @"Password", null, _linuxConfigurationGSM.Password);
                                    }
                                    await xmlWriter.WriteEndElementAsync();
                                }
                                await xmlWriter.WriteEndElementAsync();
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetConfig, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                        GSMSetConfigurationGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        GSMSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    GSMSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetConfig({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                GSMSetConfigurationGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Switches the GSM interface with SetInterfaceStatus through an On attribute and records
        /// the result in the online or offline glow state depending on on.
        /// </summary>
        private async Task GSMGoOnlineTask(bool on)
        {
            byte[] requestBytes;

            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteStartElementAsync(null, Interface, null);
                            {
                                await xmlWriter.WriteAttributeStringAsync(null, @"On", null, on.ToString());
                            }
                            await xmlWriter.WriteEndElementAsync();
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetInterfaceStatus, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                        if (on)
                            GSMGoOnlineGlowState = Effects.GlowBehavior.GlowState.OK;
                        else GSMGoOfflineGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        if (on)
                            GSMGoOnlineGlowState = Effects.GlowBehavior.GlowState.Error;
                        else GSMGoOfflineGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    if (on)
                        GSMGoOnlineGlowState = Effects.GlowBehavior.GlowState.Error;
                    else GSMGoOfflineGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: SetInterfaceStatus({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                if (on)
                    GSMGoOnlineGlowState = Effects.GlowBehavior.GlowState.Error;
                else GSMGoOfflineGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }

        public async void GSMGetStatus()
        {
            IsBusy = true;
            await GSMGetStatusTask();
            IsBusy = false;
        }

        public async void GSMGetConfiguration()
        {
            IsBusy = true;
            await GSMGetConfigurationTask();
            IsBusy = false;
        }

        /// <summary>
        /// Writes the GSM configuration and reads it back so the shown values come from the
        /// device's reply.
        /// </summary>
        public async void GSMSetConfiguration()
        {
            IsBusy = true;
            await GSMSetConfigurationTask();
            await GSMGetConfigurationTask();
            IsBusy = false;
        }

        /// <summary>
        /// The status read after switching refreshes the shown online flag and cell details;
        /// GSMGoOffline does the same with on = false.
        /// </summary>
        public async void GSMGoOnline()
        {
            IsBusy = true;
            await GSMGoOnlineTask(true);
            await GSMGetStatusTask();
            IsBusy = false;
        }

        public async void GSMGoOffline()
        {
            IsBusy = true;
            await GSMGoOnlineTask(false);
            await GSMGetStatusTask();
            IsBusy = false;
        }

        #region Caliburn Actions
        /// <summary>
        /// Returns Task rather than void so the caller can await the whole load sequence. Tasks for
        /// the chosen type run one after another, each awaited before the next request is sent.
        /// </summary>
        public async Task OnActivate()
        {
            IsBusy = true;

            // The switch reads the field directly; the value must be set before activation, or the
            // default Unknown case loads nothing.
            switch (_linuxInterfaceType)
            {
                case EnumLinuxInterfaceType.General:
                    await GetGeneralConfigurationTask();
                    break;
                // For ETH, IPv4 and IPv6 configuration are read and then the interface status,
                // which fills LinuxConfigurationIPv4Status.
                case EnumLinuxInterfaceType.ETH:
                    await GetIPv4ConfigurationTask();
                    await GetIPv6ConfigurationTask();
                    await ETHGetStatusTask();
                    break;
                // WLAN shares the IPv4 and IPv6 reads with ETH and adds the WiFi configuration and
                // status reads, so opening a WLAN page sends four requests.
                case EnumLinuxInterfaceType.WLAN:
                    await GetIPv4ConfigurationTask();
                    await GetIPv6ConfigurationTask();
                    await WLANGetConfigurationTask();
                    await WLANGetStatusTask();
                    break;
                case EnumLinuxInterfaceType.GSM:
                    await GSMGetConfigurationTask();
                    await GSMGetStatusTask();
                    break;
                case EnumLinuxInterfaceType.Bluetooth:
                    await GetBluetoothConfigurationTask();
                    await GetBluetoothStatusTask();
                    break;
                // Unknown and any other value fall through here; IsBusy is still reset afterwards.
                default:
                    break;
            }

            IsBusy = false;

        }
        
        /// <summary>
        /// Opens the edit dialog for the selected row without checking CanWLANEditAccessPoint; with
        /// no selection the copy is null and the helper shows nothing.
        /// </summary>
        public async void RowSelect()
        {
            await WLANAddEditDeleteAccessPoint(EnumAddEditDelete.Edit);
        }

        #endregion

        #region #### LAN-Status #####
        /// <summary>
        /// Refreshes the status of the wired interface; the same task also runs from OnActivate for
        /// the ETH type.
        /// </summary>
        public async void ETHGetStatus()
        {
            IsBusy = true;
            await ETHGetStatusTask();
            IsBusy = false;
        }

        /// <summary>
        /// Requests the state of Interface with GetInterfaceStatus and keeps only the IPv4 address
        /// from the reply, stored in a new IPv4 status object that replaces
        /// LinuxConfigurationIPv4Status after the request.
        /// </summary>
        private async Task ETHGetStatusTask()
        {
            LinuxConfigurationIPv4StatusClass linuxConfigurationIPv4Status = new LinuxConfigurationIPv4StatusClass();

            byte[] requestBytes;


            using (MemoryStream memoryStream = new())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, @"RRU4Configuration", null);
                    {
                        await xmlWriter.WriteStartElementAsync(null, @"Network", null);
                        {
                            await xmlWriter.WriteElementStringAsync(null, Interface, null, null);
                        }
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();
                    await xmlWriter.WriteEndDocumentAsync();
                    await xmlWriter.FlushAsync();
                }
                await memoryStream.FlushAsync();

                requestBytes = memoryStream.ToArray();
            }

            // ---------------------------
            // ---- ReaderFunctionsTask ----
            // ---------------------------

            ReaderFunctions.AppResultClass appResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetInterfaceStatus, requestBytes);

            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (appResult.ResultData != null && appResult.ResultData.Length > 0)
                        {
                            using (var memoryStream = new MemoryStream(appResult.ResultData))
                            {
                                try
                                {
                                    XmlDocument xmlDocument = new XmlDocument();
                                    xmlDocument.Load(memoryStream);

                                    // When the interface node is missing the address stays null,
                                    // and the run is still reported as successful because no
                                    // exception occurred.
                                    XmlNode? network = xmlDocument.SelectSingleNode(@"RRU4Configuration")?.SelectSingleNode(@"Network")?.SelectSingleNode(Interface);
                                    if (network != null)
                                    {
                                        linuxConfigurationIPv4Status.IPAddress = network.SelectSingleNode(@"IPv4")?.SelectSingleNode(@"IPAddress")?.InnerText;
                                    }

                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.Successful}", EnumMessageType.Info));
                                    ETHGetStatusGlowState = Effects.GlowBehavior.GlowState.OK;
                                }

                                catch (Exception ex)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {ex.Message}", EnumMessageType.Error));
                                    ETHGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.NoData}", EnumMessageType.Error));
                            ETHGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Helper.TranslateResultFlag.Translate(appResult.ResultFlag)}", EnumMessageType.Error));
                        ETHGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Properties.Resources.Timeout}", EnumMessageType.Error));
                    ETHGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"RRU4Configurator: GetInterfaceStatus({Interface}): {Helper.TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", EnumMessageType.Error));
                ETHGetStatusGlowState = Effects.GlowBehavior.GlowState.Error;
            }

            // Assigned on every path, so a failed status read clears the previously shown address.
            LinuxConfigurationIPv4Status = linuxConfigurationIPv4Status;

        }
        #endregion #### LAN-Status #####
    }
}
