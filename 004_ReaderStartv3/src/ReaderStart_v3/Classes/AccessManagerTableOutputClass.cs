/*
 * Holds one output row (name, GPIO card, output, duration and color) as a bindable Caliburn.Micro
 * model, and builds the SQLite statements that read and write that row. Each property setter
 * raises a change notification only when the value really differs. The static builders share
 * `_columnNames` and branch on `schemaVersion`: from 4 upward the Color column is included, below
 * 4 it is left out. `Add` and `Edit` return null while the card or output is unset, so callers
 * must handle a null statement.
 */
using System.Windows.Media;
using Caliburn.Micro;
using ReaderStartV3.Interfaces;

namespace ReaderStartV3.Classes
{
    public class AccessManagerOutputClass : PropertyChangedBase
    {
        /// <summary>
        /// Order is significant: index 0 is the key used in WHERE clauses, index 5 (Color) is used
        /// only when `schemaVersion` is at least 4, and `ColumnsOk` compares by position.
        /// </summary>
        private static readonly string[] _columnNames = new string[] { "Id", "Name", "GPIOCard", "GPIOOutput", "Duration", "Color" };

        public int Id { get; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyOfPropertyChange(nameof(Name));
                }
            }
        }

        private AccessManagerGPIOCardClass _card;
        public AccessManagerGPIOCardClass Card
        {
            get { return _card; }
            set
            {
                if (_card != value)
                {
                    _card = value;
                    NotifyOfPropertyChange(nameof(Card));
                }
            }
        }

        private IKeyValue _output;
        public IKeyValue Output
        {
            get { return _output; }
            set
            {
                // `object.Equals` defers to the instance's own `Equals` after reference and null
                // checks, so an equal but distinct `IKeyValue` raises no notification.
                if (!object.Equals(_output, value))
                {
                    _output = value;
                    NotifyOfPropertyChange(nameof(Output));
                }
            }
        }

        private ushort _duration;
        public ushort Duration
        {
            get { return _duration; }
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    NotifyOfPropertyChange(nameof(Duration));
                }
            }
        }

        private uint _color;
        public uint Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    NotifyOfPropertyChange(nameof(Color));
                    // `ColorBrush` is computed from `_color`, so it needs its own notification for
                    // bindings on it to refresh.
                    NotifyOfPropertyChange(() => ColorBrush);
                }
            }
        }

        public SolidColorBrush ColorBrush
        {
            get
            {
                // `_color` is read as 0xRRGGBB, and each byte cast keeps the low 8 bits of the
                // shift, so the top byte is ignored. For example, 0xFF8000 gives R=255, G=128,
                // B=0. A value of 0 returns null, meaning no brush.
                SolidColorBrush ColorBrush = null;
                if (_color > 0)
                {
                    ColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)(_color >> 16), (byte)(_color >> 8), (byte)(_color)));
                    // Freezing makes the brush immutable, so it can be shared across threads; each
                    // get creates a new brush.
                    ColorBrush.Freeze();
                }

                return ColorBrush;
            }
        }

        public bool Faulty { get; }

        /// <summary>
        /// Leaves card and output null and duration and color 0; `Add` and `Edit` return null for
        /// such an object until `Card` and `Output` are set.
        /// </summary>
        public AccessManagerOutputClass(int id, string name, bool faulty = false) :
            this(id, name, null, null, 0, 0, faulty)
        { }

        /// <summary>
        /// Assigns backing fields directly, so construction raises no change notifications.
        /// </summary>
        public AccessManagerOutputClass(int id, string name, AccessManagerGPIOCardClass cardNumber, IKeyValue outputNumber, ushort duration, uint color, bool faulty = false)
        {
            Id = id;
            _name = name;
            _card = cardNumber;
            _output = outputNumber;
            _duration = duration;
            _color = color;
            Faulty = faulty;
        }

        private const string TableName = "Output";
        internal static string Add(AccessManagerOutputClass output, int schemaVersion)
        {
            if (output.Card == null || output.Output == null)
                return null;

            if (schemaVersion >= 4)
            {
                return "PRAGMA foreign_keys = ON; INSERT INTO " + TableName + " (" + _columnNames[1] + ", " +
                    _columnNames[2] + ", " + _columnNames[3] + ", " + _columnNames[4] + ", " + _columnNames[5] +
                    ") VALUES (\"" + output.Name?.Replace("\"", "\"\"") + "\", " + output.Card.CardNumber + ", " +
                    (byte)output.Output.Value + ", " + output.Duration + ", " + output.Color + ")";
            }
            else
            {
                return "PRAGMA foreign_keys = ON; INSERT INTO " + TableName + " (" + _columnNames[1] + ", " +
                    _columnNames[2] + ", " + _columnNames[3] + ", " + _columnNames[4] +
                    ") VALUES (\"" + output.Name?.Replace("\"", "\"\"") + "\", " + output.Card.CardNumber + ", " +
                    (byte)output.Output.Value + ", " + output.Duration + ")";
            }
        }

        /// <summary>
        /// Identifies the row by Id alone, so the object needs the Id it was read with.
        /// </summary>
        internal static string Delete(AccessManagerOutputClass output)
        {
            return "PRAGMA foreign_keys = ON; DELETE FROM " + TableName + " WHERE " + _columnNames[0] + " = " + output.Id;
        }

        /// <summary>
        /// Rows come back ordered by Id; below version 4 only the first five columns are selected.
        /// </summary>
        internal static string Select(int schemaVersion)
        {
            if (schemaVersion >= 4)
            {
                return "SELECT " + _columnNames[0] + ", " + _columnNames[1] + ", " + _columnNames[2] + ", " + _columnNames[3] + ", " + _columnNames[4] + ", " + _columnNames[5] +
                    " FROM Output ORDER BY " + _columnNames[0];
            }
            else
            {
                return "SELECT " + _columnNames[0] + ", " + _columnNames[1] + ", " + _columnNames[2] + ", " + _columnNames[3] + ", " + _columnNames[4] +
                    " FROM Output ORDER BY " + _columnNames[0];
            }
        }

        /// <summary>
        /// Same null rule and quoting as `Add`. Color is assigned only from version 4 upward, and
        /// the row is matched by Id.
        /// </summary>
        internal static string Edit(AccessManagerOutputClass output, int schemaVersion)
        {
            if (output.Card == null || output.Output == null)
                return null;

            return "UPDATE " + TableName + " SET " + _columnNames[1] + " = \"" + output.Name?.Replace("\"", "\"\"") + "\", " +
                _columnNames[2] + " = " + output.Card.CardNumber + ", " + _columnNames[3] + " = " + (byte)output.Output.Value + ", " +
                _columnNames[4] + " = " + output.Duration + (schemaVersion >= 4 ? ", " + _columnNames[5] + " = " + output.Color : "") + " WHERE " + _columnNames[0] + " = " + output.Id;
        }

        /// <summary>
        /// Returns false on null. Only a minimum length is checked, so extra trailing columns still
        /// pass. Names must match exactly, case included: six columns are needed from version 4,
        /// five below.
        /// </summary>
        public static bool ColumnsOk(string[] columns, int schemaVersion)
        {
            if (schemaVersion >= 4)
            {
                return columns != null && columns.Length >= _columnNames.Length &&
                    columns[0] == _columnNames[0] &&
                    columns[1] == _columnNames[1] &&
                    columns[2] == _columnNames[2] &&
                    columns[3] == _columnNames[3] &&
                    columns[4] == _columnNames[4] &&
                    columns[5] == _columnNames[5];
            }
            else
            {
                return columns != null && columns.Length >= _columnNames.Length - 1 &&
                    columns[0] == _columnNames[0] &&
                    columns[1] == _columnNames[1] &&
                    columns[2] == _columnNames[2] &&
                    columns[3] == _columnNames[3] &&
                    columns[4] == _columnNames[4];
            }
        }
    }
}
