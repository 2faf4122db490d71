// Stands in for the AccessManager app on the reader device (a program of the device, which cannot be had): its SQLite
// database (an in-memory one per app, through Microsoft.Data.Sqlite) runs the program's SQL table commands and answers
// them as a table; while its log is enabled the app logs what changed its state into the database's Log table (ReadPoint:
// the command, Name: the statement or value) and answers the log commands from it. It holds no licence (its licence key
// and hardware key are empty; only a test's own InstallLicense call gives it one) and refuses every licence key.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace RRU4DotNet
{
    public class SimulatedAccessManager : SimulatedApp
    {
        private enum Command : ushort
        {
            SQLVersion = 0x0000, SQLTableCommand = 0x0001, BackupDB = 0x0002, RestoreDB = 0x0003, GetLicenseKeyOld = 0x0004,
            SetLicenseKeyOld = 0x0005, GetVersion = 0x0006, GetLogByDateTime = 0x0007, DeleteLogByDateTime = 0x0008,
            GetLogEnabled = 0x0009, SetLogEnabled = 0x000A, GetLogDelay = 0x000B, SetLogDelay = 0x000C, GetLogDelayMode = 0x000D,
            SetLogDelayMode = 0x000E, GetHeartbeat = 0x000F, SetHeartbeat = 0x0010,
            GetHardwareKey = 0x2000, GetLicenseKey = 0x2001, SetLicenseKey = 0x2002, ReleaseLicenseKey = 0x2003
        }

        /// <summary>The tables, with the columns the program's statements name (schema 4: Output.Color, ReadPointAntenna.AntennaProperty).</summary>
        private const string Schema =
            "CREATE TABLE DBInfo (Key TEXT PRIMARY KEY, Value TEXT);" +
            "INSERT INTO DBInfo (Key, Value) VALUES ('SchemaVersion', '4');" +
            "CREATE TABLE UserGroup (Id INTEGER PRIMARY KEY, Name TEXT);" +
            "CREATE TABLE TagUserGroup (Id INTEGER PRIMARY KEY, Name TEXT, EPC TEXT, TID TEXT, IdUserGroup INTEGER REFERENCES UserGroup (Id));" +
            "CREATE TABLE Output (Id INTEGER PRIMARY KEY, Name TEXT, GPIOCard INTEGER, GPIOOutput INTEGER, Duration INTEGER, Color INTEGER);" +
            "CREATE TABLE Input (Id INTEGER PRIMARY KEY, Name TEXT, GPIOCard INTEGER, GPIOInput INTEGER);" +
            "CREATE TABLE ReadPoint (Id INTEGER PRIMARY KEY, Name TEXT, TimeToRead INTEGER);" +
            "CREATE TABLE ReadPointAntenna (Id INTEGER PRIMARY KEY, IdReadPoint INTEGER REFERENCES ReadPoint (Id), Antenna INTEGER, AntennaProperty INTEGER);" +
            "CREATE TABLE ReadPointInput (Id INTEGER PRIMARY KEY, IdReadPoint INTEGER REFERENCES ReadPoint (Id), IdInput INTEGER REFERENCES Input (Id));" +
            "CREATE TABLE ReadPointUserGroupOutput (Id INTEGER PRIMARY KEY, IdReadPoint INTEGER REFERENCES ReadPoint (Id), IdUserGroup INTEGER REFERENCES UserGroup (Id), IdOutput INTEGER REFERENCES Output (Id));" +
            "CREATE TABLE Log (Id INTEGER PRIMARY KEY, ReadPoint TEXT, Name TEXT, DateTime INTEGER);";

        private readonly SqliteConnection _db = new SqliteConnection("Data Source=:memory:");
        private bool _logEnabled = true;
        private uint _logDelay;
        private uint _logDelayMode;
        private uint _heartbeat;

        /// <summary>The app's licence file; only a test's own call gives the app one, SetLicenseKey is always refused.</summary>
        public string LicenseKey { get; private set; } = "";
        public void InstallLicense(string licenseFile) => LicenseKey = licenseFile ?? "";

        public SimulatedAccessManager() : base("EC5BD95F-1296-4F94-957F-897219748C9C", "AccessManager", "1.0.0", 0x0002)
        {
            _db.Open();
            // the program's statements quote their strings with double quotes, which SQLite takes as strings when allowed
            SQLitePCL.raw.sqlite3_db_config(_db.Handle, SQLitePCL.raw.SQLITE_DBCONFIG_DQS_DML, 1, out _);
            Table(Schema);
        }

        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            answer = Array.Empty<byte>();
            try
            {
                switch ((Command)command)
                {
                    case Command.SQLVersion:
                        answer = Text(_db.ServerVersion);
                        break;
                    case Command.SQLTableCommand:
                        var statement = Encoding.UTF8.GetString(data).TrimEnd('\0');
                        answer = Table(statement);
                        if (BitConverter.ToUInt32(answer, 4) == 0)
                            Log(Command.SQLTableCommand, statement);
                        break;
                    case Command.BackupDB:
                        answer = DatabaseFile(path => { using (var file = Open(path)) _db.BackupDatabase(file); }, null);
                        break;
                    case Command.RestoreDB:
                        DatabaseFile(path => { using (var file = Open(path)) { new SqliteCommand("SELECT count(*) FROM sqlite_master", file).ExecuteScalar(); file.BackupDatabase(_db); } }, data);
                        Log(Command.RestoreDB, $"{data.Length} bytes");
                        break;
                    case Command.GetLicenseKeyOld:
                    case Command.GetLicenseKey:
                        if (LicenseKey.Length > 0)
                            answer = Text(LicenseKey);
                        break;
                    case Command.SetLicenseKeyOld:
                    case Command.SetLicenseKey:
                        answer = Text("Licence key refused");
                        return tResultFlag.WRONG_LICENSE_KEY;
                    case Command.ReleaseLicenseKey:
                        answer = Text("No licence to release");
                        return tResultFlag.NOLICENSE;
                    case Command.GetHardwareKey:
                        if (HardwareKey.Length > 0) answer = Text(HardwareKey);
                        break;
                    case Command.GetVersion:
                        answer = VersionBytes;
                        break;
                    case Command.GetLogByDateTime:
                        answer = Table("SELECT Id, ReadPoint, Name, DateTime FROM Log WHERE DateTime BETWEEN $from AND $to ORDER BY Id", BitConverter.ToUInt32(data, 0), BitConverter.ToUInt32(data, 4));
                        break;
                    case Command.DeleteLogByDateTime:
                        Table("DELETE FROM Log WHERE DateTime BETWEEN $from AND $to", BitConverter.ToUInt32(data, 0), BitConverter.ToUInt32(data, 4));
                        Log(Command.DeleteLogByDateTime, $"{BitConverter.ToUInt32(data, 0)} - {BitConverter.ToUInt32(data, 4)}");
                        break;
                    case Command.GetLogEnabled:
                        answer = BitConverter.GetBytes(_logEnabled);
                        break;
                    case Command.SetLogEnabled:
                        _logEnabled = BitConverter.ToBoolean(data, 0);
                        Log(Command.SetLogEnabled, $"{_logEnabled}");
                        break;
                    case Command.GetLogDelay:
                        answer = BitConverter.GetBytes(_logDelay);
                        break;
                    case Command.SetLogDelay:
                        _logDelay = BitConverter.ToUInt32(data, 0);
                        Log(Command.SetLogDelay, $"{_logDelay}");
                        break;
                    case Command.GetLogDelayMode:
                        answer = BitConverter.GetBytes(_logDelayMode);
                        break;
                    case Command.SetLogDelayMode:
                        _logDelayMode = BitConverter.ToUInt32(data, 0);
                        Log(Command.SetLogDelayMode, $"{_logDelayMode}");
                        break;
                    case Command.GetHeartbeat:
                        answer = BitConverter.GetBytes(_heartbeat);
                        break;
                    case Command.SetHeartbeat:
                        _heartbeat = BitConverter.ToUInt32(data, 0);
                        Log(Command.SetHeartbeat, $"{_heartbeat}");
                        break;
                    default:
                        answer = Text($"Unknown command {command:X4}");
                        return tResultFlag.NONSPECIFIC;
                }
                return tResultFlag.NOERROR;
            }
            catch (Exception e)
            {
                answer = Text(e.Message);
                return tResultFlag.NONSPECIFIC;
            }
        }

        /// <summary>
        /// Runs the statements and answers the table of the first that has columns: rows (uint32), columns (uint32), then each
        /// cell NUL-terminated, the column names first; 0 rows and 0 columns when none has columns.
        /// </summary>
        private byte[] Table(string statements, uint from = 0, uint to = 0)
        {
            using (var command = new SqliteCommand(statements, _db))
            {
                command.Parameters.AddWithValue("$from", from);
                command.Parameters.AddWithValue("$to", to);
                using (var reader = command.ExecuteReader())
                {
                    var columns = reader.FieldCount;
                    var cells = Enumerable.Range(0, columns).Select(reader.GetName).ToList();
                    var rows = 0u;
                    for (; columns > 0 && reader.Read(); rows++)
                        cells.AddRange(Enumerable.Range(0, columns).Select(i => Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture)));
                    while (reader.NextResult()) { }
                    return BitConverter.GetBytes(rows).Concat(BitConverter.GetBytes((uint)columns)).Concat(cells.SelectMany(Text)).ToArray();
                }
            }
        }

        /// <summary>What the app did, into its Log table (seconds since 1970 UTC) while the log is enabled.</summary>
        private void Log(Command command, string what)
        {
            if (!_logEnabled)
                return;
            using (var insert = new SqliteCommand("INSERT INTO Log (ReadPoint, Name, DateTime) VALUES ($readPoint, $name, $dateTime)", _db))
            {
                insert.Parameters.AddWithValue("$readPoint", command.ToString());
                insert.Parameters.AddWithValue("$name", what);
                insert.Parameters.AddWithValue("$dateTime", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                insert.ExecuteNonQuery();
            }
        }

        /// <summary>A database file for backup and restore: written with the given content, used, read back, deleted.</summary>
        private static byte[] DatabaseFile(Action<string> use, byte[] content)
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, content ?? Array.Empty<byte>());
                use(path);
                return File.ReadAllBytes(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static SqliteConnection Open(string path)
        {
            var connection = new SqliteConnection($"Data Source={path};Pooling=False");
            connection.Open();
            return connection;
        }

        private static byte[] Text(string text) => Encoding.UTF8.GetBytes(text + "\0");
    }
}
