/*
 * Holds the user's settings as properties with defaults and keeps them in an XML file whose
 * elements are named after the properties. The constructor first points UpdateRootURL at the
 * Updates folder beside the settings file and then calls Load, so a stored value replaces that
 * default. Load keeps each default whose element is missing or does not parse. Save writes every
 * value back, and UnlockPasswordEntered, which is never stored, tells other view models through
 * the event aggregator when it changes.
 */
using Caliburn.Micro;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace ReaderStartV3.Globals
{
    /// <summary>
    /// The user's settings, kept in the file GlobalStrings.Paths.ApplicationSettings
    /// </summary>
    public class ApplicationSettings : PropertyChangedBase
    {
        #region Dependencies

        private readonly IEventAggregator _eventAggregator;

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to the current UI culture; Load replaces it only when the file holds an
        /// integer.
        /// </summary>
        public int LCID { get; set; } = CultureInfo.CurrentUICulture.LCID;

        public EnumConnectionType ConnectionType { get; set; }
        public ComPortClass ComPort { get; set; }
        /// <summary>
        /// The entry of BaudRateClass.BaudRates for 115200 Bps; Load keeps it when the stored
        /// number matches no entry.
        /// </summary>
        public BaudRateClass BaudRate { get; set; } = BaudRateClass.BaudRates.FirstOrDefault(c => c.Value == BaudRateClass.EnumBaudRates.BaudRate115200Bps);
        public FlowControlClass FlowControl { get; set; } = FlowControlClass.FlowControlNone;
        public uint? ReaderUSBNumber { get; set; }
        public string IPAddr { get; set; }
        public string Hostname { get; set; }
        public ObservableCollection<string> IPAddresses { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> Hostnames { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> HighlightRRUs { get; } = new ObservableCollection<string>();
        public int CommandTimeout { get; set; } = 5000;

        public string SecureConnectionKeyFile { get; set; }
        public ObservableCollection<string> SecureConnectionKeyFiles { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> FirmwareUpdateFiles { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> FirmwareUpdateLinuxModuleFiles { get; } = new ObservableCollection<string>();

        public string PathToLogFile { get; set; }
        public string MasterKey { get; set; }
        public bool AutoTagReadOnTabChange { get; set; }
        public bool ShowNoTagAsWarning { get; set; }

        /// <summary>
        /// Where the update index and the update files are (UpdateClass.RootURL): the folder Updates beside the settings file unless
        /// the settings file names another
        /// </summary>
        public string UpdateRootURL
        {
            // Passes straight through to the static UpdateClass.RootURL, so setting it here also
            // moves where UpdateCheckClass loads the update index from.
            get => UpdateClass.RootURL;
            set => UpdateClass.RootURL = value;
        }

        private double _brSplitViewHeight = 200;
        /// <summary>
        /// Only the number is kept: the getter always returns an absolute pixel length, and the
        /// setter drops the unit, so a star length of 2* is stored as 2.
        /// </summary>
        public GridLength BRSplitViewHeight
        {
            get => new GridLength(_brSplitViewHeight);
            set => _brSplitViewHeight = value.Value;
        }

        public double Left { get; set; } = 100;
        public double Top { get; set; } = 100;
        public double Width { get; set; } = 1024;
        public double Height { get; set; } = 768;

        private int _windowState;
        /// <summary>
        /// Held as an int so Load and Save deal in plain integers; Maximized is stored as 2.
        /// </summary>
        public WindowState WindowState
        {
            get => (WindowState)_windowState;
            set => _windowState = (int)value;
        }

        private bool _unlockPasswordEntered;
        /// <summary>
        /// Unlocks the expert tabs. Held for this session only, never stored in the settings file.
        /// </summary>
        public bool UnlockPasswordEntered
        {
            get => _unlockPasswordEntered;
            set
            {
                // Returning on an equal value stops a repeated set from sending the notification
                // and the message again.
                if (_unlockPasswordEntered == value) return;
                _unlockPasswordEntered = value;
                NotifyOfPropertyChange();
                // Published without awaiting, so the setter returns before the subscribers have
                // handled the message.
                _eventAggregator.PublishOnCurrentThreadAsync(new CaliburnMessageClass(Caliburn.EnumMessageType.UnlockPasswordEntered));
            }
        }

        #endregion

        #region Constructor

        public ApplicationSettings(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // The trailing separator makes the file URI end in a slash, so appending a file name
            // such as UpdateCheckClass.IndexFile gives a path inside the Updates folder. This runs
            // before Load so that a stored UpdateRootURL can replace it.
            UpdateRootURL = new Uri(Path.Combine(GlobalStrings.Paths.Root, "Updates") + Path.DirectorySeparatorChar).AbsoluteUri;
            Load();
        }

        #endregion

        #region Load and save

        private void Load()
        {
            XElement root;
            try
            {
                root = XDocument.Load(GlobalStrings.Paths.ApplicationSettings).Root;
            }
            catch (Exception)
            {
                return;
            }
            if (root == null) return;

            // Each helper returns null for a missing element. Number and Integer parse with the
            // invariant culture, matching what Save writes, so a width of 1024.5 reads back the
            // same under any UI culture.
            string Text(string name) => root.Element(name)?.Value;
            int? Integer(string name) => int.TryParse(Text(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : (int?)null;
            double? Number(string name) => double.TryParse(Text(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : (double?)null;
            // Appends to the collections. They are still empty here because Load runs only once,
            // from the constructor.
            void List(string name, ObservableCollection<string> list)
            {
                foreach (var element in root.Element(name)?.Elements("Item") ?? Enumerable.Empty<XElement>()) list.Add(element.Value);
            }

            LCID = Integer(nameof(LCID)) ?? LCID;
            ConnectionType = Enum.TryParse(Text(nameof(ConnectionType)), out EnumConnectionType connectionType) ? connectionType : ConnectionType;
            // Only the port number is stored; 3 is rebuilt as the port named "COM3".
            if (byte.TryParse(Text(nameof(ComPort)), out var comPort)) ComPort = new ComPortClass($"COM{comPort}", comPort);
            // Matched by the enum's integer value, which Save writes through the int cast.
            BaudRate = BaudRateClass.BaudRates.FirstOrDefault(c => (int)c.Value == Integer(nameof(BaudRate))) ?? BaudRate;
            // Matched by the enum's name, the text Save produces when it writes FlowControl.Value.
            FlowControl = FlowControlClass.FlowControls.FirstOrDefault(c => c.Value.ToString() == Text(nameof(FlowControl))) ?? FlowControl;
            ReaderUSBNumber = uint.TryParse(Text(nameof(ReaderUSBNumber)), out var usbNumber) ? usbNumber : (uint?)null;
            // Save writes a null string as an empty element, so a null IPAddr or Hostname comes
            // back from the file as an empty string.
            IPAddr = Text(nameof(IPAddr));
            Hostname = Text(nameof(Hostname));
            List(nameof(IPAddresses), IPAddresses);
            List(nameof(Hostnames), Hostnames);
            List(nameof(HighlightRRUs), HighlightRRUs);
            CommandTimeout = Integer(nameof(CommandTimeout)) ?? CommandTimeout;
            SecureConnectionKeyFile = Text(nameof(SecureConnectionKeyFile));
            List(nameof(SecureConnectionKeyFiles), SecureConnectionKeyFiles);
            List(nameof(FirmwareUpdateFiles), FirmwareUpdateFiles);
            List(nameof(FirmwareUpdateLinuxModuleFiles), FirmwareUpdateLinuxModuleFiles);
            PathToLogFile = Text(nameof(PathToLogFile));
            MasterKey = Text(nameof(MasterKey));
            // Save writes booleans as "true" or "false", so the comparison ignores case to match
            // them against bool.TrueString, "True". Anything else, including a missing element,
            // gives false.
            AutoTagReadOnTabChange = string.Equals(Text(nameof(AutoTagReadOnTabChange)), bool.TrueString, StringComparison.OrdinalIgnoreCase);
            ShowNoTagAsWarning = string.Equals(Text(nameof(ShowNoTagAsWarning)), bool.TrueString, StringComparison.OrdinalIgnoreCase);
            UpdateRootURL = Text(nameof(UpdateRootURL)) ?? UpdateRootURL;
            // Set through the field because the property only deals in GridLength.
            _brSplitViewHeight = Number(nameof(BRSplitViewHeight)) ?? _brSplitViewHeight;
            Left = Number(nameof(Left)) ?? Left;
            Top = Number(nameof(Top)) ?? Top;
            Width = Number(nameof(Width)) ?? Width;
            Height = Number(nameof(Height)) ?? Height;
            _windowState = Integer(nameof(WindowState)) ?? _windowState;
        }

        /// <summary>
        /// Writes the settings to the user's settings file
        /// </summary>
        public void Save()
        {
            // Each entry becomes an Item child, the shape that List in Load reads back.
            XElement List(string name, ObservableCollection<string> list) => new XElement(name, list.Select(c => new XElement("Item", c)));

            // Element names come from nameof, so renaming a property makes Load miss any value
            // stored under the old name.
            var root = new XElement(nameof(ApplicationSettings),
                new XElement(nameof(LCID), LCID),
                new XElement(nameof(ConnectionType), ConnectionType),
                new XElement(nameof(ComPort), ComPort?.Value),
                new XElement(nameof(BaudRate), (int?)BaudRate?.Value),
                new XElement(nameof(FlowControl), FlowControl?.Value),
                new XElement(nameof(ReaderUSBNumber), ReaderUSBNumber),
                new XElement(nameof(IPAddr), IPAddr),
                new XElement(nameof(Hostname), Hostname),
                List(nameof(IPAddresses), IPAddresses),
                List(nameof(Hostnames), Hostnames),
                List(nameof(HighlightRRUs), HighlightRRUs),
                new XElement(nameof(CommandTimeout), CommandTimeout),
                new XElement(nameof(SecureConnectionKeyFile), SecureConnectionKeyFile),
                List(nameof(SecureConnectionKeyFiles), SecureConnectionKeyFiles),
                List(nameof(FirmwareUpdateFiles), FirmwareUpdateFiles),
                List(nameof(FirmwareUpdateLinuxModuleFiles), FirmwareUpdateLinuxModuleFiles),
                new XElement(nameof(PathToLogFile), PathToLogFile),
                new XElement(nameof(MasterKey), MasterKey),
                new XElement(nameof(AutoTagReadOnTabChange), AutoTagReadOnTabChange),
                new XElement(nameof(ShowNoTagAsWarning), ShowNoTagAsWarning),
                new XElement(nameof(UpdateRootURL), UpdateRootURL),
                new XElement(nameof(BRSplitViewHeight), _brSplitViewHeight.ToString(CultureInfo.InvariantCulture)),
                new XElement(nameof(Left), Left.ToString(CultureInfo.InvariantCulture)),
                new XElement(nameof(Top), Top.ToString(CultureInfo.InvariantCulture)),
                new XElement(nameof(Width), Width.ToString(CultureInfo.InvariantCulture)),
                new XElement(nameof(Height), Height.ToString(CultureInfo.InvariantCulture)),
                new XElement(nameof(WindowState), _windowState));

            // The folder may not exist yet on the first save; creating it does nothing when it
            // already exists.
            Directory.CreateDirectory(GlobalStrings.Paths.Root);
            // Replaces the whole file. Exceptions from writing reach the caller.
            root.Save(GlobalStrings.Paths.ApplicationSettings);
        }

        #endregion
    }
}
