/*
 * Models a named user group with a faulty flag and builds the SQL text to select, insert, rename
 * and delete rows in UserGroup.
 */
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    public class AccessManagerUserGroupClass : PropertyChangedBase
    {
        private static readonly string[] _columnNames = new string[] { "Id", "Name" };

        public static readonly string Select =
                "SELECT " + _columnNames[0] + ", " + _columnNames[1] +
                " FROM UserGroup ORDER BY " + _columnNames[0];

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

        public bool Faulty { get; }

        /// <summary>
        /// Sets the name field directly, so construction raises no change notification.
        /// </summary>
        public AccessManagerUserGroupClass(int id, string name, bool faulty = false)
        {
            Id = id;
            _name = name;
            Faulty = faulty;
        }

        private const string TableName = "UserGroup";

        /// <summary>
        /// Always returns a statement. A null name is written as an empty quoted value, inner
        /// double quotes are doubled, and Id is not written.
        /// </summary>
        internal static string Add(AccessManagerUserGroupClass userGroup)
        {
            return "PRAGMA foreign_keys = ON; INSERT INTO UserGroup (" + _columnNames[1] + ") VALUES (\"" + userGroup.Name?.Replace("\"", "\"\"") + "\")";
        }

        /// <summary>
        /// Switches on foreign key enforcement first, so SQLite applies any foreign key constraints
        /// that reference UserGroup while deleting.
        /// </summary>
        internal static string Delete(AccessManagerUserGroupClass userGroup)
        {
            return "PRAGMA foreign_keys = ON; DELETE FROM " + TableName + " WHERE " + _columnNames[0] + " = " + userGroup.Id;
        }

        internal static string Edit(AccessManagerUserGroupClass userGroup)
        {
            return "UPDATE " + TableName + " SET " + _columnNames[1] + " = \"" + userGroup.Name?.Replace("\"", "\"\"") + "\" WHERE " + _columnNames[0] + " = " + userGroup.Id;
        }

        /// <summary>
        /// Needs at least two columns, named Id and Name in that order.
        /// </summary>
        public static bool ColumnsOk(string[] columns)
        {
            return columns != null && columns.Length >= _columnNames.Length &&
                columns[0] == _columnNames[0] &&
                columns[1] == _columnNames[1];
        }

    }
}
