/*
 * Models one tag-to-user-group row (a name with an EPC and TID pair, assigned to a user group)
 * with change notifications for binding. It also builds the SQL text to select, insert, update and
 * delete rows in TagUserGroup. Only the user group's Id is written, while the group object itself
 * is held by reference.
 */
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    public class AccessManagerTagUserGroupClass : PropertyChangedBase
    {
        /// <summary>
        /// Shared positional column list. ColumnsOk and every statement use this same order.
        /// </summary>
        private static readonly string[] _columnNames = new string[] { "Id", "Name", "EPC", "TID", "IdUserGroup" };

        public static readonly string Select =
                "SELECT " + _columnNames[0] + ", " + _columnNames[1] + ", " + _columnNames[2] + ", " + _columnNames[3] + ", " + _columnNames[4] +
                " FROM TagUserGroup ORDER BY " + _columnNames[0];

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

        private string _epc;
        public string EPC
        {
            get { return _epc; }
            set
            {
                if (_epc != value)
                {
                    _epc = value;
                    NotifyOfPropertyChange(nameof(EPC));
                }
            }
        }

        private string _tid;
        public string TID
        {
            get { return _tid; }
            set
            {
                if (_tid != value)
                {
                    _tid = value;
                    NotifyOfPropertyChange(nameof(TID));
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

        /// <summary>
        /// Assigns through the property setters, so each value passes the change check. No listener
        /// can be attached yet, so these notifications reach no one.
        /// </summary>
        public AccessManagerTagUserGroupClass(int id, string name, string epc, string tid, AccessManagerUserGroupClass userGroup)
        {
            Id = id;
            Name = name;
            EPC = epc;
            TID = tid;
            UserGroup = userGroup;
        }

        private const string TableName = "TagUserGroup";

        /// <summary>
        /// Returns null when no user group is set. Text values go in double quotes with inner
        /// quotes doubled, and a null Name, EPC or TID becomes an empty quoted value. Example: Name
        /// Gate, EPC E200, TID null and group Id 4 give VALUES ("Gate", "E200", "", 4).
        /// </summary>
        internal static string Add(AccessManagerTagUserGroupClass tagUserGroup)
        {
            if (tagUserGroup.UserGroup == null)
                return null;

            // Turns on SQLite foreign key enforcement first, so a group Id with no matching
            // UserGroup row makes the insert fail.
            return "PRAGMA foreign_keys = ON; INSERT INTO " + TableName + " (" + _columnNames[1] + ", " + _columnNames[2] + ", " + _columnNames[3] + ", " + _columnNames[4] +
                ") VALUES (\"" + tagUserGroup.Name?.Replace("\"", "\"\"") + "\", \"" + tagUserGroup.EPC?.Replace("\"", "\"\"") + "\", \"" + tagUserGroup.TID?.Replace("\"", "\"\"") + "\", " + tagUserGroup.UserGroup.Id + ");";
        }

        internal static string Delete(AccessManagerTagUserGroupClass tagUserGroup)
        {
            return "PRAGMA foreign_keys = ON; DELETE FROM " + TableName + " WHERE " + _columnNames[0] + " = " + tagUserGroup.Id;
        }

        /// <summary>
        /// Rewrites the name, EPC, TID and group of the row whose key equals Id, using the same
        /// quoting and null rule as Add.
        /// </summary>
        internal static string Edit(AccessManagerTagUserGroupClass tagUserGroup)
        {
            if (tagUserGroup.UserGroup == null)
                return null;

            return "UPDATE " + TableName + " SET " + _columnNames[1] + " = \"" + tagUserGroup.Name?.Replace("\"", "\"\"") + "\", " +
                _columnNames[2] + " = \"" + tagUserGroup.EPC?.Replace("\"", "\"\"") + "\", " + _columnNames[3] + " = \"" + tagUserGroup.TID?.Replace("\"", "\"\"") + "\", " +
                _columnNames[4] + " = " + tagUserGroup.UserGroup.Id + " WHERE " + _columnNames[0] + " = " + tagUserGroup.Id;
        }

        /// <summary>
        /// Needs at least five columns whose first five names match by position and exact case. A
        /// null array fails.
        /// </summary>
        public static bool ColumnsOk(string[] columns)
        {
            return columns != null && columns.Length >= _columnNames.Length &&
                columns[0] == _columnNames[0] &&
                columns[1] == _columnNames[1] &&
                columns[2] == _columnNames[2] &&
                columns[3] == _columnNames[3] &&
                columns[4] == _columnNames[4];
        }

    }
}
