/*
 * Plain data models that the views bind to. Each derives from Caliburn.Micro's
 * PropertyChangedBase, and most setters raise a change notification only when the value actually
 * changes. The three access-manager row classes (inputs, read points and read-point antennas)
 * build SQLite statement text from a private, ordered array of column names. Their ColumnsOk
 * methods check that a query result has those names, in that order, before its rows are used. The
 * read-point-antenna statements change shape with a schema version. The Linux network, Bluetooth
 * and WiFi classes hold settings for XML or data-contract serialization. The IPv4 class keeps each
 * address as text, as a parsed value and as an error flag. FrequencyRangeClass tests frequency
 * bounds, and ActionListActionClass turns a raw action byte array into a command name and a hex
 * string.
 */
using System;
using System.Linq;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// One row of the Input table: a named input bound to a GPIO card and an input value. The
    /// static members build the SQL for that table, and the instance is what the UI edits.
    /// </summary>
    public class AccessManagerInputClass : global::Caliburn.Micro.PropertyChangedBase
    {
        /// <summary>
        /// Read-only and set only by the constructor. Delete and Edit use it in their WHERE clause.
        /// Add leaves it out of the INSERT column list, so the stored row's Id is not taken from
        /// this object.
        /// </summary>
        public int Id { get; }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        private AccessManagerGPIOCardClass _card;
        public AccessManagerGPIOCardClass Card
        {
            get => _card;
            set
            {
                if (_card != value)
                {
                    _card = value;
                    NotifyOfPropertyChange(() => Card);
                }
            }
        }

        private Interfaces.IKeyValue _input;
        public Interfaces.IKeyValue Input
        {
            get => _input;
            set
            {
                // Uses object.Equals instead of != because Input is an interface type, and !=
                // would only compare references. Equals runs the instance's own Equals, so an
                // implementation with value equality avoids a needless notification, and two nulls
                // count as equal.
                if (!Equals(_input, value))
                {
                    _input = value;
                    NotifyOfPropertyChange(() => Input);
                }
            }
        }

        /// <summary>
        /// Fixed at construction and not written to any of the SQL built below.
        /// </summary>
        public bool Faulty { get; }

        /// <summary>
        /// Leaves Card and Input null, so Add and Edit return null for this object until both are
        /// assigned.
        /// </summary>
        public AccessManagerInputClass(int id, string name, bool faulty = false) : this(id, name, null, null, faulty) { }
        public AccessManagerInputClass(int id, string name, AccessManagerGPIOCardClass card, Interfaces.IKeyValue input, bool faulty = false)
        {
            Id = id;
            _name = name;
            _card = card;
            _input = input;
            Faulty = faulty;
        }

        /// <summary>
        /// The order is part of the contract. Index 0 is the key used in WHERE and ORDER BY,
        /// indexes 1 to 3 are the data columns, and ColumnsOk compares a result's columns against
        /// these same positions.
        /// </summary>
        private static readonly string[] _columnNames = {"Id", "Name", "GPIOCard", "GPIOInput" };
        /// <summary>
        /// Builds "SELECT Id, Name, GPIOCard, GPIOInput FROM Input ORDER BY Id", so rows arrive
        /// sorted by Id and in the column order that ColumnsOk expects.
        /// </summary>
        public static readonly string Select = "SELECT " + _columnNames[0] + ", " + _columnNames[1] + ", " + _columnNames[2] + ", " + _columnNames[3] + " FROM Input ORDER BY " + _columnNames[0];
        private const string TableName = "Input";
        /// <summary>
        /// Returns null instead of SQL when Card or Input is missing, so callers must check for
        /// null before they execute the result.
        /// </summary>
        internal static string Add(AccessManagerInputClass input)
        {
            if (input.Card == null || input.Input == null) return null;
            return "PRAGMA foreign_keys = ON" + "; INSERT INTO " + TableName + " (" + _columnNames[1] + ", " + _columnNames[2] + ", " + _columnNames[3] + ") VALUES (\"" + input.Name?.Replace("\"", "\"\"") + "\", " + input.Card.CardNumber +
                   ", " + (byte)input.Input.Value + ")";
        }

        internal static string Delete(AccessManagerInputClass input)
        {
            return "PRAGMA foreign_keys = ON" + "; DELETE FROM " + TableName + " WHERE " + _columnNames[0] + " = " + input.Id;
        }

        internal static string Edit(AccessManagerInputClass input)
        {
            // Same null rule and the same name quoting as Add. It updates all three data columns
            // of the row whose Id matches.
            if (input.Card == null || input.Input == null) return null;
            return "UPDATE " + TableName + " SET " + _columnNames[1] + " = \"" + input.Name?.Replace("\"", "\"\"") + "\", " + _columnNames[2] + " = " + input.Card.CardNumber + ", " + _columnNames[3] + " = " + (byte)input.Input.Value + " WHERE " + _columnNames[0] + " = " + input.Id;
        }

        /// <summary>
        /// String == compares ordinally, so names must match exactly, case included. Extra trailing
        /// columns are allowed because only the length's lower bound is checked. For example,
        /// {"Id","Name","GPIOCard","GPIOInput","X"} passes, while {"id",...} or null fails.
        /// </summary>
        public static bool ColumnsOk(string[] columns)
        {
            return columns != null 
                   && columns.Length >= _columnNames.Length 
                   && columns[0] == _columnNames[0]
                   && columns[1] == _columnNames[1]
                   && columns[2] == _columnNames[2]
                   && columns[3] == _columnNames[3];
        }
    }

    /// <summary>
    /// One row of the ReadPoint table: a name plus an integer TimeToRead. It follows the same
    /// SQL-building pattern as the input class.
    /// </summary>
    public class AccessManagerReadPointClass : global::Caliburn.Micro.PropertyChangedBase
    {
        public int Id { get; }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        private int _timeToRead;
        public int TimeToRead
        {
            get => _timeToRead;
            set
            {
                if (_timeToRead != value)
                {
                    _timeToRead = value;
                    NotifyOfPropertyChange(() => TimeToRead);
                }
            }
        }

        public bool Faulty { get; }

        /// <summary>
        /// Creates a read point whose TimeToRead is 0.
        /// </summary>
        public AccessManagerReadPointClass(int id, string name, bool faulty = false) : this(id, name, 0, faulty) { }

        public AccessManagerReadPointClass(int id, string name, int timeToRead, bool faulty = false)
        {
            Id = id;
            _name = name;
            _timeToRead = timeToRead;
            Faulty = faulty;
        }

        private static readonly string[] _columnNames = { "Id", "Name", "TimeToRead" };
        private const string TableName = "ReadPoint";
        internal static string Add(AccessManagerReadPointClass readPoint)
        {
            return "PRAGMA foreign_keys = ON" + "; INSERT INTO " + TableName + " (" + _columnNames[1] + ", " + _columnNames[2] + ") VALUES (\"" + readPoint.Name?.Replace("\"", "\"\"") + "\", " + readPoint.TimeToRead + ")";
        }

        internal static string Delete(AccessManagerReadPointClass readPoint)
        {
            return "PRAGMA foreign_keys = ON" + "; DELETE FROM " + TableName + " WHERE " + _columnNames[0] + " = " + readPoint.Id;
        }

        /// <summary>
        /// Selects the columns in the order of _columnNames, so the result can be checked with
        /// ColumnsOk before its rows are read.
        /// </summary>
        internal static string Select()
        {
            return "SELECT " + _columnNames[0] + ", " + _columnNames[1] + ", " + _columnNames[2] + " FROM ReadPoint ORDER BY " + _columnNames[0];
        }

        internal static string Edit(AccessManagerReadPointClass readPoint)
        {
            // Rewrites Name and TimeToRead for the matching Id, quoting the name the same way Add
            // does.
            return "UPDATE " + TableName + " SET " + _columnNames[1] + " = \"" + readPoint.Name?.Replace("\"", "\"\"") + "\", " + _columnNames[2] + " = " + readPoint.TimeToRead + " WHERE " + _columnNames[0] + " = " + readPoint.Id;
        }

        /// <summary>
        /// Same exact, ordered name check as the input class, applied to the three read-point
        /// columns.
        /// </summary>
        public static bool ColumnsOk(string[] columns)
        {
            return columns != null
                   && columns.Length >= _columnNames.Length
                   && columns[0] == _columnNames[0]
                   && columns[1] == _columnNames[1]
                   && columns[2] == _columnNames[2];
        }
    }

    /// <summary>
    /// Links a read point to an antenna port. AntennaProperty is stored only when the database
    /// schema version is 1 or higher, and every SQL method below branches on that version.
    /// </summary>
    public class AccessManagerReadPointAntennaClass : global::Caliburn.Micro.PropertyChangedBase
    {
        public int Id { get; }
        private AccessManagerReadPointClass _readPoint;
        public AccessManagerReadPointClass ReadPoint
        {
            get => _readPoint;
            set
            {
                if (_readPoint != value)
                {
                    _readPoint = value;
                    NotifyOfPropertyChange(() => ReadPoint);
                }
            }
        }

        private AntennaPortClass _antennaPort;
        public AntennaPortClass AntennaPort
        {
            get => _antennaPort;
            set
            {
                if (_antennaPort != value)
                {
                    _antennaPort = value;
                    NotifyOfPropertyChange(() => AntennaPort);
                }
            }
        }

        private int _antennaProperty;
        public int AntennaProperty
        {
            get => _antennaProperty;
            set
            {
                if (_antennaProperty != value)
                {
                    _antennaProperty = value;
                    NotifyOfPropertyChange(() => AntennaProperty);
                }
            }
        }

        /// <summary>
        /// Leaves ReadPoint and AntennaPort null, so Add and Edit return null until both are set.
        /// </summary>
        public AccessManagerReadPointAntennaClass(int id) : this(id, null, null, 0) { }
        public AccessManagerReadPointAntennaClass(int id, AccessManagerReadPointClass readPoint, AntennaPortClass antennaPort, int antennaProperty)
        {
            Id = id;
            _readPoint = readPoint;
            _antennaPort = antennaPort;
            AntennaProperty = antennaProperty;
        }

        /// <summary>
        /// Index 3 exists only in schema version 1 and later. Older schemas use just the first
        /// three names.
        /// </summary>
        private static readonly string[] _columnNames = { "Id", "IdReadPoint", "Antenna", "AntennaProperty" };
        private const string TableName = "ReadPointAntenna";

        /// <summary>
        /// With ReadPoint.Id 2, Port 1 and AntennaProperty 5, version 1 writes "(IdReadPoint,
        /// Antenna, AntennaProperty) VALUES (2, 1, 5)". Version 0 writes "(IdReadPoint, Antenna)
        /// VALUES (2, 1)", so AntennaProperty is not stored at all.
        /// </summary>
        internal static string Add(AccessManagerReadPointAntennaClass readPointAntenna, int schemaVersion)
        {
            if (readPointAntenna.ReadPoint == null || readPointAntenna.AntennaPort == null) return null;
            if (schemaVersion >= 1)
            {
                return "PRAGMA foreign_keys = ON" + "; INSERT INTO " + TableName + " (" + _columnNames[1] + ", " + _columnNames[2] + ", " + _columnNames[3] + ") VALUES (" + readPointAntenna.ReadPoint.Id +
                       ", " + readPointAntenna.AntennaPort.Port + ", " + readPointAntenna.AntennaProperty + ")";
            }
            return "PRAGMA foreign_keys = ON" + "; INSERT INTO " + TableName + " (" + _columnNames[1] + ", " + _columnNames[2] + ") VALUES (" + readPointAntenna.ReadPoint.Id + ", " + readPointAntenna.AntennaPort.Port + ")";
        }

        internal static string Delete(AccessManagerReadPointAntennaClass readPointAntenna)
        {
            return "PRAGMA foreign_keys = ON" + "; DELETE FROM " + TableName + " WHERE " + _columnNames[0] + " = " + readPointAntenna.Id;
        }

        /// <summary>
        /// The version decides whether AntennaProperty is read. ColumnsOk must then be given the
        /// same version, or the three-column result of an old schema fails the four-name check.
        /// </summary>
        internal static string Select(int schemaVersion)
        {
            if (schemaVersion >= 1)
            {
                return "SELECT " + _columnNames[0] + ", " + _columnNames[1] + ", " + _columnNames[2] + ", " + _columnNames[3] + " FROM ReadPointAntenna ORDER BY " + _columnNames[0];
            }
            return "SELECT " + _columnNames[0] + ", " + _columnNames[1] + ", " + _columnNames[2] + " FROM ReadPointAntenna ORDER BY " + _columnNames[0];
        }

        internal static string Edit(AccessManagerReadPointAntennaClass readPointAntenna, int schemaVersion)
        {
            // Returns null under the same conditions as Add. At version 1 or higher it also
            // updates AntennaProperty, and below that it updates only the read point and antenna
            // of the row whose Id matches.
            if (readPointAntenna.ReadPoint == null || readPointAntenna.AntennaPort == null) return null;
            if (schemaVersion >= 1)
            {
                return "UPDATE " + TableName + " SET " + _columnNames[1] + " = " + readPointAntenna.ReadPoint.Id + ", " + _columnNames[2] + " = " + readPointAntenna.AntennaPort.Port + ", " + _columnNames[3] + " = " + readPointAntenna.AntennaProperty + " WHERE " + _columnNames[0] + " = " + readPointAntenna.Id;
            }
            return "UPDATE " + TableName + " SET " + _columnNames[1] + " = " + readPointAntenna.ReadPoint.Id + ", " + _columnNames[2] + " = " + readPointAntenna.AntennaPort.Port + " WHERE " + _columnNames[0] + " = " + readPointAntenna.Id;
        }

        public static bool ColumnsOk(string[] columns, int schemaVersion)
        {
            // Check old sqlite database column names
            if (schemaVersion >= 1)
            {
                // Current schema: the first four result columns must be Id, IdReadPoint, Antenna
                // and AntennaProperty, in that order.
                return columns != null
                   && columns.Length >= _columnNames.Length
                   && columns[0] == _columnNames[0]
                   && columns[1] == _columnNames[1]
                   && columns[2] == _columnNames[2]
                   && columns[3] == _columnNames[3];
            }
            // Older schema: Length - 1 is 3, so a result with only Id, IdReadPoint and Antenna
            // passes, and index 3 is never read.
            return columns != null
                   && columns.Length >= (_columnNames.Length - 1)
                   && columns[0] == _columnNames[0]
                   && columns[1] == _columnNames[1]
                   && columns[2] == _columnNames[2];
        }
    }

    /// <summary>
    /// One log entry, which XmlSerializer writes under the element name LogEntry. It has no Add,
    /// Edit or Delete, only the column check used when the Log table is read. The DateTime value
    /// itself is ignored by XML, so the serialized form carries the Date, Time and DateTimeKind
    /// strings instead.
    /// </summary>
    [System.Xml.Serialization.XmlType("LogEntry")]
    public class AccessManagerLogClass : global::Caliburn.Micro.PropertyChangedBase
    {
        public int Id { get; }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        private string _readPoint;
        public string ReadPoint
        {
            get => _readPoint;
            set
            {
                if (_readPoint != value)
                {
                    _readPoint = value;
                    NotifyOfPropertyChange(() => ReadPoint);
                }
            }
        }

        /// <summary>
        /// The constructor does not set this field, so it stays default(DateTime) until the
        /// DateTime property is assigned.
        /// </summary>
        private DateTime _dateTime;

        [System.Xml.Serialization.XmlIgnore]
        public DateTime DateTime
        {
            get => _dateTime;
            set
            {
                if (_dateTime != value)
                {
                    _dateTime = value;
                    NotifyOfPropertyChange(() => DateTime);
                }
            }
        }

        /// <summary>
        /// Gives "Local", "Utc" or "Unspecified". The empty setter exists because XmlSerializer
        /// writes only public read/write properties. Values read back on deserialization are
        /// discarded.
        /// </summary>
        public string DateTimeKind
        {
            get => _dateTime.Kind.ToString();
            set { }
        }

        public string Date
        {
            // Uses the invariant culture's short date pattern, MM/dd/yyyy, so the output does not
            // depend on the machine's locale. The setter is empty for the same XmlSerializer
            // reason as DateTimeKind.
            get => _dateTime.ToString(System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.ShortDatePattern, System.Globalization.CultureInfo.InvariantCulture) ?? "";
            set { }
        }

        public string Time
        {
            // Uses the invariant long time pattern, HH:mm:ss on a 24-hour clock, for example
            // "14:07:09".
            get => _dateTime.ToString(System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.LongTimePattern, System.Globalization.CultureInfo.InvariantCulture) ?? "";
            set { }
        }

        public AccessManagerLogClass(int id, string readPoint, string name)
        {
            Id = id;
            _readPoint = readPoint;
            _name = name;
        }

        private static readonly string[] _columnNames = { "Id", "ReadPoint", "Name", "DateTime" };
        private const string TableName = "Log";

        /// <summary>
        /// Checks the log result's first four names, in order: Id, ReadPoint, Name, DateTime.
        /// </summary>
        public static bool ColumnsOk(string[] columns)
        {
            return columns != null
                   && columns.Length >= _columnNames.Length
                   && columns[0] == _columnNames[0]
                   && columns[1] == _columnNames[1]
                   && columns[2] == _columnNames[2]
                   && columns[3] == _columnNames[3];
        }
    }

    /// <summary>
    /// An immutable frequency band whose two bounds are both inclusive. The debugger shows it as
    /// "Start: x, Stop: y".
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Start: {StartFrequency}, Stop: {StopFrequency}")]
    public class FrequencyRangeClass
    {
        public int StartFrequency { get; }
        public int StopFrequency { get; }

        public FrequencyRangeClass(int startFrequency, int stopFrequency)
        {
            StartFrequency = startFrequency;
            StopFrequency = stopFrequency;
        }

        public bool IsInRange(int startFrequency, int stopFrequency)
        {
            // A request fits only if it lies entirely inside the band, with both ends inclusive.
            // In a band 100–200, the request 120–200 is true and 90–150 is false. A request whose
            // start is above its stop is not rejected.
            return (startFrequency >= StartFrequency && stopFrequency <= StopFrequency);
        }

        public bool IsInRange(CommunicationStandardClass communicationStandard)
        {
            // Tests the lowest and highest frequency of the standard against the band. An empty
            // Frequencies list makes Min throw InvalidOperationException when Frequency is a
            // non-nullable number.
            return (communicationStandard.Frequencies.Min(c => c.Frequency) >= StartFrequency
                    && communicationStandard.Frequencies.Max(c => c.Frequency) <= StopFrequency);
        }
    }

    /// <summary>
    /// Bluetooth settings. Because PIN carries XmlIgnore, XmlSerializer does not write it out.
    /// </summary>
    public class LinuxConfigurationBluetoothClass : global::Caliburn.Micro.PropertyChangedBase
    {
        private bool _autoStart;
        public bool AutoStart
        {
            get => _autoStart;
            set
            {
                if (_autoStart != value)
                {
                    _autoStart = value;
                    NotifyOfPropertyChange(() => AutoStart);
                }
            }
        }

        private bool _visibility;
        public bool Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility != value)
                {
                    _visibility = value;
                    NotifyOfPropertyChange(() => Visibility);
                }
            }
        }

        private string _pin;
        [System.Xml.Serialization.XmlIgnore()]
        public string PIN
        {
            get => _pin;
            set
            {
                if (_pin != value)
                {
                    _pin = value;
                    NotifyOfPropertyChange(() => PIN);
                }
            }
        }
    }

    /// <summary>
    /// Holds a reported IPv4 address as plain text, with no parsing.
    /// </summary>
    public class LinuxConfigurationIPv4StatusClass : global::Caliburn.Micro.PropertyChangedBase
    {
        private string _ipAddress;
        public string IPAddress
        {
            get => _ipAddress;
            set
            {
                if (_ipAddress != value)
                {
                    _ipAddress = value;
                    NotifyOfPropertyChange(() => IPAddress);
                }
            }
        }
    }

    /// <summary>
    /// Each of the three addresses exists as text, as a parsed IPAddress and as an error flag. Only
    /// the text is serialized, under the names IPv4Address, SubnetMask and Gateway. Setting the
    /// text re-parses it, and while DHCP is on the error flags are always false.
    /// </summary>
    public class LinuxConfigurationIPv4Class : global::Caliburn.Micro.PropertyChangedBase
    {
        internal static class Default
        {
            /// <summary>
            /// A mutable static field, not readonly, so changing it alters the DHCP value that
            /// every later instance starts with.
            /// </summary>
            public static bool DHCP = false;
            public static readonly System.Net.IPAddress IPAddress = new System.Net.IPAddress(new byte[] { 192, 168, 0, 1 });
            public static readonly System.Net.IPAddress SubnetMask = new System.Net.IPAddress(new byte[] { 255, 255, 255, 0 });
            public static readonly System.Net.IPAddress Gateway = new System.Net.IPAddress(new byte[] { 0, 0, 0, 0 });
        }

        private bool _dhcp;
        public bool DHCP
        {
            get => _dhcp;
            set
            {
                if (_dhcp != value)
                {
                    _dhcp = value;
                    System.Net.IPAddress ipAddress = null, subnetMask = null, gateway = null;
                    // The error flags depend on DHCP, so toggling it re-validates all three
                    // strings. With DHCP on and the text "abc", the flag becomes false and
                    // TryParse's failed out value of null is stored as the parsed address.
                    IPAddressHasError = (_ipAddressAsString == null || !System.Net.IPAddress.TryParse(_ipAddressAsString, out ipAddress)) && !_dhcp;
                    // The parsed address is replaced only when there is no error. With DHCP off,
                    // it keeps its last good value.
                    if (!IPAddressHasError) IPAddress = ipAddress;
                    SubnetMaskHasError = (_subnetMaskAsString == null || !System.Net.IPAddress.TryParse(_subnetMaskAsString, out subnetMask)) && !_dhcp;
                    if (!SubnetMaskHasError) SubnetMask = subnetMask;
                    GatewayHasError = (_gatewayAsString == null || !System.Net.IPAddress.TryParse(_gatewayAsString, out gateway)) && !_dhcp;
                    if (!GatewayHasError) Gateway = gateway;
                    NotifyOfPropertyChange(() => DHCP);
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public System.Net.IPAddress IPAddress { get; private set; }

        private string _ipAddressAsString;
        [System.Xml.Serialization.XmlElement("IPv4Address")]
        public string IPAddressAsString
        {
            get => _ipAddressAsString;
            set
            {
                if (_ipAddressAsString != value)
                {
                    System.Net.IPAddress ipAddress = null;
                    _ipAddressAsString = value;
                    IPAddressHasError = (_ipAddressAsString == null || !System.Net.IPAddress.TryParse(_ipAddressAsString, out ipAddress)) && !_dhcp;
                    if (!IPAddressHasError) IPAddress = ipAddress;
                    NotifyOfPropertyChange(() => IPAddressAsString);
                }
            }
        }

        private bool _ipAddressHasError;
        [System.Xml.Serialization.XmlIgnore]
        public bool IPAddressHasError            // Is not serialized
        {
            get => _ipAddressHasError;
            private set
            {
                if (_ipAddressHasError != value)
                {
                    _ipAddressHasError = value;
                    NotifyOfPropertyChange(() => IPAddressHasError);
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public System.Net.IPAddress SubnetMask { get; private set; }

        private string _subnetMaskAsString;
        [System.Xml.Serialization.XmlElement("SubnetMask")]
        public string SubnetMaskAsString
        {
            get => _subnetMaskAsString;
            set
            {
                if (_subnetMaskAsString != value)
                {
                    System.Net.IPAddress subnetMask = null;
                    _subnetMaskAsString = value;
                    // Same rule as the address. An unparsable mask sets the error flag only when
                    // DHCP is off, and the parsed mask is replaced only when there is no error.
                    SubnetMaskHasError = (_subnetMaskAsString == null || !System.Net.IPAddress.TryParse(_subnetMaskAsString, out subnetMask)) && !_dhcp;
                    if (!SubnetMaskHasError) SubnetMask = subnetMask;
                    NotifyOfPropertyChange(() => SubnetMaskAsString);
                }
            }
        }

        private bool _subnetMaskHasError;
        [System.Xml.Serialization.XmlIgnore]
        public bool SubnetMaskHasError           // Is not serialized
        {
            get => _subnetMaskHasError;
            private set
            {
                if (_subnetMaskHasError != value)
                {
                    _subnetMaskHasError = value;
                    NotifyOfPropertyChange(() => SubnetMaskHasError);
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public System.Net.IPAddress Gateway { get; private set; }

        private string _gatewayAsString;
        [System.Xml.Serialization.XmlElement("Gateway")]
        public string GatewayAsString
        {
            get => _gatewayAsString;
            set
            {
                if (_gatewayAsString != value)
                {
                    System.Net.IPAddress gateway = null;
                    _gatewayAsString = value;
                    // Same rule again for the gateway: the text is kept, the flag reflects the
                    // parse result unless DHCP is on, and the parsed value updates only when there
                    // is no error.
                    GatewayHasError = (_gatewayAsString == null || !System.Net.IPAddress.TryParse(_gatewayAsString, out gateway)) && !_dhcp;
                    if (!GatewayHasError) Gateway = gateway;
                    NotifyOfPropertyChange(() => GatewayAsString);
                }
            }
        }

        private bool _gatewayHasError;
        [System.Xml.Serialization.XmlIgnore]
        public bool GatewayHasError              // Is not serialized
        {
            get => _gatewayHasError;
            private set
            {
                if (_gatewayHasError != value)
                {
                    _gatewayHasError = value;
                    NotifyOfPropertyChange(() => GatewayHasError);
                }
            }
        }

        public LinuxConfigurationIPv4Class()
        {
            // DHCP is assigned first, so the text setters below validate against the DHCP value
            // already in place. Each parsed property is then set directly to the same default.
            DHCP = Default.DHCP;
            IPAddressAsString = Default.IPAddress.ToString();
            IPAddress = Default.IPAddress;
            SubnetMaskAsString = Default.SubnetMask.ToString();
            SubnetMask = Default.SubnetMask;
            GatewayAsString = Default.Gateway.ToString();
            Gateway = Default.Gateway;
        }
    }

    /// <summary>
    /// General device settings: a hostname, its allowed length and a keep-alive time, each starting
    /// from Default.
    /// </summary>
    public class LinuxConfigurationGeneralClass : global::Caliburn.Micro.PropertyChangedBase
    {
        internal static class Default
        {
            public const string Hostname = "UHF-RFID-Dev";
            public const uint KeepAliveTime = 2000;
        }

        private string _hostname;
        public string Hostname
        {
            get => _hostname;
            set
            {
                if (_hostname != value)
                {
                    _hostname = value;
                    NotifyOfPropertyChange(() => Hostname);
                }
            }
        }

        /// <summary>
        /// Starts at 255. Nothing in this class limits Hostname to this length.
        /// </summary>
        private int _hostnameMaxLength = 255;
        public int HostnameMaxLength
        {
            get => _hostnameMaxLength;
            set
            {
                if (_hostnameMaxLength != value)
                {
                    _hostnameMaxLength = value;
                    NotifyOfPropertyChange(() => HostnameMaxLength);
                }
            }
        }

        private uint _keepAliveTime;
        public uint? KeepAliveTime
        {
            get => _keepAliveTime;
            set
            {
                // The property accepts null but stores a uint, so null is saved as 0 and the
                // getter never returns null. Setting null after 2000 changes the stored value to 0
                // and raises a notification.
                var keepAliveTime = value ?? 0;
                if (_keepAliveTime != keepAliveTime)
                {
                    _keepAliveTime = keepAliveTime;
                    NotifyOfPropertyChange(() => KeepAliveTime);
                }
            }
        }

        public LinuxConfigurationGeneralClass()
        {
            Hostname = Default.Hostname;
            KeepAliveTime = Default.KeepAliveTime;
        }
    }

    /// <summary>
    /// A WiFi access point serialized through data contracts. Every property is a DataMember,
    /// including Password and its masked form.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class LinuxConfigurationWiFiAccessPointClass : global::Caliburn.Micro.PropertyChangedBase
    {
        private string _ssid;
        [System.Runtime.Serialization.DataMember]
        public string SSID
        {
            get => _ssid;
            set
            {
                if (_ssid != value)
                {
                    _ssid = value;
                    NotifyOfPropertyChange(() => SSID);
                }
            }
        }

        private string _mac;
        [System.Runtime.Serialization.DataMember]
        public string MAC
        {
            get => _mac;
            set
            {
                if (_mac != value)
                {
                    _mac = value;
                    NotifyOfPropertyChange(() => MAC);
                }
            }
        }

        private string _password;
        [System.Runtime.Serialization.DataMember]
        public string Password
        {
            get => _password;
            set
            {
                if (_password != value)
                {
                    _password = value;
                    // Rebuilds the masked text on each password change, one ● per character.
                    // "abc1234" gives seven dots, and null gives an empty string, so a grid can
                    // show the length without the text.
                    DataGridPassword = new string('●', _password?.Length ?? 0);
                    NotifyOfPropertyChange(() => Password);
                }
            }
        }

        private string _dataGridPassword;
        [System.Runtime.Serialization.DataMember]
        public string DataGridPassword
        {
            get => _dataGridPassword;
            // Private, so only the Password setter changes it. Data-contract deserialization can
            // still set it.
            private set
            {
                if (_dataGridPassword != value)
                {
                    _dataGridPassword = value;
                    NotifyOfPropertyChange(() => DataGridPassword);
                }
            }
        }

        private bool _clearTextPassword;
        [System.Runtime.Serialization.DataMember]
        public bool ClearTextPassword
        {
            get => _clearTextPassword;
            set
            {
                if (_clearTextPassword != value)
                {
                    _clearTextPassword = value;
                    NotifyOfPropertyChange(() => ClearTextPassword);
                }
            }
        }

        private bool _encrypted;
        [System.Runtime.Serialization.DataMember]
        public bool Encrypted
        {
            get => _encrypted;
            set
            {
                if (_encrypted != value)
                {
                    _encrypted = value;
                    NotifyOfPropertyChange(() => Encrypted);
                }
            }
        }

        private int _quality;
        [System.Runtime.Serialization.DataMember]
        public int Quality
        {
            get => _quality;
            set
            {
                if (_quality != value)
                {
                    _quality = value;
                    NotifyOfPropertyChange(() => Quality);
                }
            }
        }

        private int _channel;
        [System.Runtime.Serialization.DataMember]
        public int Channel
        {
            get => _channel;
            set
            {
                if (_channel != value)
                {
                    _channel = value;
                    NotifyOfPropertyChange(() => Channel);
                }
            }
        }

        private int _frequency;
        [System.Runtime.Serialization.DataMember]
        public int Frequency
        {
            get => _frequency;
            set
            {
                if (_frequency != value)
                {
                    _frequency = value;
                    NotifyOfPropertyChange(() => Frequency);
                }
            }
        }

        public LinuxConfigurationWiFiAccessPointClass Copy()
        {
            // Copies through the public setters, so the Password setter recomputes
            // DataGridPassword and the copy's mask always matches its password. String references
            // are shared, which is harmless because strings are immutable.
            return new LinuxConfigurationWiFiAccessPointClass
            {
                SSID = _ssid,
                MAC = _mac,
                Password = _password,
                ClearTextPassword = _clearTextPassword,
                Encrypted = _encrypted,
                Quality = _quality,
                Channel = _channel,
                Frequency = _frequency
            };
        }
    }

    /// <summary>
    /// Read-only WiFi connection status, marked Serializable for binary serialization.
    /// </summary>
    [System.Serializable()]
    public class LinuxConfigurationWiFiStatusClass : global::Caliburn.Micro.PropertyChangedBase
    {
        private string _status;
        public string Status
        {
            get => _status;
            set
            {
                if (_status != value)
                {
                    _status = value;
                    NotifyOfPropertyChange(() => Status);
                }
            }
        }

        private string _ipAddress;
        public string IPAddress
        {
            get => _ipAddress;
            set
            {
                if (_ipAddress != value)
                {
                    _ipAddress = value;
                    NotifyOfPropertyChange(() => IPAddress);
                }
            }
        }

        private string _ssid;
        public string SSID
        {
            get => _ssid;
            set
            {
                if (_ssid != value)
                {
                    _ssid = value;
                    NotifyOfPropertyChange(() => SSID);
                }
            }
        }

        private string _mac;
        public string MAC
        {
            get => _mac;
            set
            {
                if (_mac != value)
                {
                    _mac = value;
                    NotifyOfPropertyChange(() => MAC);
                }
            }
        }

        private int _quality;
        public int Quality
        {
            get => _quality;
            set
            {
                if (_quality != value)
                {
                    _quality = value;
                    NotifyOfPropertyChange(() => Quality);
                }
            }
        }

        private int _frequency;
        public int Frequency
        {
            get => _frequency;
            set
            {
                if (_frequency != value)
                {
                    _frequency = value;
                    NotifyOfPropertyChange(() => Frequency);
                }
            }
        }

        private bool _isOnline;
        public bool IsOnline
        {
            get => _isOnline;
            set
            {
                if (_isOnline != value)
                {
                    _isOnline = value;
                    NotifyOfPropertyChange(() => IsOnline);
                }
            }
        }
    }

    /// <summary>
    /// WiFi settings. Only AutoStart takes part in serialization. AccessPoints and AccessPoint are
    /// excluded from both binary and XML output.
    /// </summary>
    [System.Serializable()]
    public class LinuxConfigurationWiFiClass : global::Caliburn.Micro.PropertyChangedBase
    {
        private bool _autoStart;
        public bool AutoStart
        {
            get => _autoStart;
            set
            {
                if (_autoStart != value)
                {
                    _autoStart = value;
                    NotifyOfPropertyChange(() => AutoStart);
                }
            }
        }

        [System.NonSerialized()]
        global::Caliburn.Micro.BindableCollection<LinuxConfigurationWiFiAccessPointClass> _accessPoints;
        [System.Xml.Serialization.XmlIgnore()]
        public global::Caliburn.Micro.BindableCollection<LinuxConfigurationWiFiAccessPointClass> AccessPoints
        {
            get => _accessPoints;
            set
            {
                // Unlike the other setters, this one raises a notification even when the same
                // collection is assigned again.
                _accessPoints = value;
                NotifyOfPropertyChange(() => AccessPoints);
            }
        }

        [System.NonSerialized()]
        LinuxConfigurationWiFiAccessPointClass _accessPoint;
        [System.Xml.Serialization.XmlIgnore()]
        public LinuxConfigurationWiFiAccessPointClass AccessPoint
        {
            get => _accessPoint;
            set
            {
                // Also notifies unconditionally, so re-selecting the same access point still
                // raises PropertyChanged.
                _accessPoint = value;
                NotifyOfPropertyChange(() => AccessPoint);
            }
        }
    }

    /// <summary>
    /// Turns a raw action byte array into its command name, a private copy of the bytes and a hex
    /// string for display.
    /// </summary>
    public class ActionListActionClass : global::Caliburn.Micro.PropertyChangedBase
    {
        public string Command { get; }
        public byte[] CommandData { get; }
        public string CommandDataAsString { get; }
        public string Description { get; }

        public ActionListActionClass(byte[] action) : this(null, action) { }

        public ActionListActionClass(string description, byte[] action)
        {
            // Arrays of 0 or 1 bytes set only the "No valid action" text and leave Command,
            // CommandData and Description null. A null array throws at action.Length.
            if (action.Length > 1)
            {
                Description = description;
                // Shift binds tighter than |, so the first byte is the low byte. {0x05, 0x01}
                // gives 0x0105, which is 261. Enum.GetName returns null when no member has that
                // value, which leaves Command null. Otherwise every "CMD_" in the name is removed.
                Command = Enum.GetName(typeof(RRU4DotNet.tCommandId), (action[0] | action[1] << 8))?.Replace("CMD_", null);
                // The copy keeps CommandData unchanged if the caller later changes its own array.
                // It includes the two id bytes.
                CommandData = new byte[action.Length];
                Array.Copy(action, CommandData, action.Length);
                // Formats each byte as two uppercase hex digits separated by spaces. {0x05, 0x01,
                // 0xFF} becomes "05 01 FF".
                CommandDataAsString = string.Join(" ", System.Linq.Enumerable.Select(action, c => c.ToString("X2")));
            }
            else
            {
                CommandDataAsString = "No valid action";
            }
        }
    }

}
