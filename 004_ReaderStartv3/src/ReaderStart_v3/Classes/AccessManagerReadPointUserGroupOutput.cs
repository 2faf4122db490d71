/*
 * Models one row of the ReadPointUserGroupOutput table, which links a read point, a user group and
 * an output, and builds the SQL text to read, insert, update and delete such rows. The three links
 * are bindable object references, but only their Id values reach the SQL, so the referenced
 * objects must already have database ids. ColumnsOk checks a result's column names against the
 * same list the statements use.
 */
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    public class AccessManagerReadPointUserGroupOutputClass : PropertyChangedBase
    {
        /// <summary>
        /// Positional column list shared by every statement and by ColumnsOk. Index 0 is the key,
        /// and indexes 1 to 3 are the three foreign keys in that order.
        /// </summary>
        private static readonly string[] _columnNames = new string[] { "Id", "IdReadPoint", "IdUserGroup", "IdOutput" };

        public static readonly string Select =
                "SELECT " + _columnNames[0] + ", " + _columnNames[1] + ", " + _columnNames[2] + ", " + _columnNames[3] +
                " FROM ReadPointUserGroupOutput ORDER BY " + _columnNames[0];

        public int Id { get; }

        private AccessManagerReadPointClass _readPoint;
        public AccessManagerReadPointClass ReadPoint
        {
            get { return _readPoint; }
            set
            {
                if (_readPoint != value)
                {
                    _readPoint = value;
                    NotifyOfPropertyChange(nameof(ReadPoint));
                }
            }
        }

        private AccessManagerUserGroupClass _userGroup;
        public AccessManagerUserGroupClass UserGroup
        {
            get { return _userGroup; }
            set
            {
                if (_userGroup != value)
                {
                    _userGroup = value;
                    NotifyOfPropertyChange(nameof(UserGroup));
                }
            }
        }

        private AccessManagerOutputClass _output;
        public AccessManagerOutputClass Output
        {
            get { return _output; }
            set
            {
                if (_output != value)
                {
                    _output = value;
                    NotifyOfPropertyChange(nameof(Output));
                }
            }
        }

        /// <summary>
        /// Creates a row with no links. Add and Edit return null for it until all three links are
        /// set.
        /// </summary>
        public AccessManagerReadPointUserGroupOutputClass(int id) : this(id, null, null, null)
        { }

        public AccessManagerReadPointUserGroupOutputClass(int id, AccessManagerReadPointClass readPoint, AccessManagerUserGroupClass userGroup, AccessManagerOutputClass output)
        {
            Id = id;
            ReadPoint = readPoint;
            UserGroup = userGroup;
            Output = output;
        }

        private const string TableName = "ReadPointUserGroupOutput";

        /// <summary>
        /// Returns null instead of SQL when any link is missing, so callers must check for null.
        /// Example: ReadPoint.Id 2, UserGroup.Id 5 and Output.Id 7 give VALUES (2, 5, 7), and Id is
        /// not written.
        /// </summary>
        internal static string Add(AccessManagerReadPointUserGroupOutputClass readPointUserGroupOutput)
        {
            if (readPointUserGroupOutput.ReadPoint == null || readPointUserGroupOutput.UserGroup == null || readPointUserGroupOutput.Output == null)
                return null;

            return "PRAGMA foreign_keys = ON; INSERT INTO " + TableName + " (" + _columnNames[1] + ", " + _columnNames[2] + ", " + _columnNames[3] +
                ") VALUES (" + readPointUserGroupOutput.ReadPoint.Id + ", " + readPointUserGroupOutput.UserGroup.Id + ", " + readPointUserGroupOutput.Output.Id + ")";
        }

        internal static string Delete(AccessManagerReadPointUserGroupOutputClass readPointUserGroupOutput)
        {
            return "PRAGMA foreign_keys = ON; DELETE FROM " + TableName + " WHERE " + _columnNames[0] + " = " + readPointUserGroupOutput.Id;
        }

        /// <summary>
        /// Rewrites all three links of the row whose key equals Id. Returns null under the same
        /// missing-link rule as Add.
        /// </summary>
        internal static string Edit(AccessManagerReadPointUserGroupOutputClass readPointUserGroupOutput)
        {
            if (readPointUserGroupOutput.ReadPoint == null || readPointUserGroupOutput.UserGroup == null || readPointUserGroupOutput.Output == null)
                return null;

            return "UPDATE " + TableName + " SET " + _columnNames[1] + " = " + readPointUserGroupOutput.ReadPoint.Id + ", " +
                _columnNames[2] + " = " + readPointUserGroupOutput.UserGroup.Id + ", " + _columnNames[3] + " = " + readPointUserGroupOutput.Output.Id +
                " WHERE " + _columnNames[0] + " = " + readPointUserGroupOutput.Id;
        }

        /// <summary>
        /// Compares column names by position and exact case. Extra trailing columns pass, while a
        /// null or shorter array returns false.
        /// </summary>
        public static bool ColumnsOk(string[] columns)
        {
            return columns != null && columns.Length >= _columnNames.Length &&
                columns[0] == _columnNames[0] &&
                columns[1] == _columnNames[1] &&
                columns[2] == _columnNames[2] &&
                columns[3] == _columnNames[3];
        }

    }
}
