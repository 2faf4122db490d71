/*
 * Runs the AccessManager app's database work on the reader: each task sends an SQL statement or a
 * log request through AccessManagerTask. SQLTableCommandTask turns each answer into header-checked
 * rows, a glow state and a status message. Refresh tasks map those string rows to entity objects,
 * resolving foreign ids against lists fetched just before (read points, inputs, user groups,
 * outputs, GPIO cards) and using an "(n/a)" placeholder for any id not found. Add, edit and delete
 * tasks send the statement the entity class builds and report only through their glow property.
 * The log tasks send a from/to period built by LogPeriod and parse the same row/column table by
 * hand; some refreshes set view-model properties themselves, so callers rely on their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using Helper;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using RRU4DotNet;
using static Effects.GlowBehavior;
using static ReaderFunctionsClass.ReaderFunctions;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    /// <summary>
    /// The AccessManager app's table, log and GPIO tasks the other pieces of the class call: each sends an SQL table command
    /// (or a log command) to the app on the reader and reads its answer table
    /// </summary>
    internal partial class AppAccessManagerViewModel
    {
        #region SQL table command
        /// <summary>
        /// Sends an SQL command to the app, publishes the outcome and sets the glow state. The answer is a table: rows (uint32),
        /// columns (uint32), then NUL-separated cells, the first row being the column names.
        /// Returns the data rows (none for a command without answer), or null when the command failed or the columns don't fit.
        /// </summary>
        private async Task<List<string[]>> SQLTableCommandTask(string command, string action, Action<GlowState> setGlowState, Func<string[], bool> columnsOk = null)
        {
            // The statement is sent as UTF-8 bytes ended by a NUL.
            var appResult = await AccessManagerTask(EnumAccessManager.SQLTableCommand, Encoding.UTF8.GetBytes($"{command}\0"));
            // error stays null only on success.
            string error;
            // Checks run in this order, so the first failure found is the one reported: reader
            // error, timeout, the app's result flag, then the answer's shape. On a failed flag,
            // any answer bytes are the app's message text and are appended after the translated
            // flag, trailing NULs cut. A caller with no column check skips the parsing branch
            // entirely.
            if (appResult.ReaderErrorCode != tReaderErrorCode.NOERROR)
                error = TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode);
            else if (appResult.Timeout)
                error = Resources.Timeout;
            else if (appResult.ResultFlag != tResultFlag.NOERROR)
                error = TranslateResultFlag.Translate(appResult.ResultFlag) + (appResult.ResultData != null ? $": {Encoding.UTF8.GetString(appResult.ResultData).TrimEnd('\0')}" : null);
            else if (columnsOk == null)
                error = null;
            else if (appResult.ResultData?.Length > 7)
            {
                // Data row count in bytes 0 to 3, little endian: bytes 02 00 00 00 give rows = 2.
                // The header row of column names is not counted.
                var rows = appResult.ResultData[0] + (appResult.ResultData[1] << 8) + (appResult.ResultData[2] << 16) + (appResult.ResultData[3] << 24);
                // Column count in bytes 4 to 7, read the same way; it is also the stride from one
                // row to the next in t.
                var cols = appResult.ResultData[4] + (appResult.ResultData[5] << 8) + (appResult.ResultData[6] << 16) + (appResult.ResultData[7] << 24);
                // All cells after the 8-byte head, split at NUL. With cols = 3 and rows = 2,
                // t[0..2] are the column names and t[3..5] and t[6..8] the data; a trailing NUL
                // leaves one extra empty cell at the end.
                var t = Encoding.UTF8.GetString(appResult.ResultData.Skip(8).ToArray()).Split('\0');
                // With rows = 0 the header is not checked and the range below is empty, so an
                // empty table counts as success.
                if (rows == 0 || columnsOk(t))
                {
                    setGlowState(GlowState.OK);
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {action}: {Resources.Successful}", Classes.EnumMessageType.Info));
                    // Row r takes cells r*cols up to (r+1)*cols, so r starts at 1 to pass over the
                    // header. For rows = 2, cols = 3: r = 1 gives t[3..5], r = 2 gives t[6..8]. A
                    // row cut short by missing cells is dropped, so every returned array has
                    // exactly cols entries.
                    return Enumerable.Range(1, rows).Select(r => t.Skip(r * cols).Take(cols).ToArray()).Where(r => r.Length == cols).ToList();
                }
                // The header did not match what the caller expects, so the rows are not used and
                // the command is reported as giving no data.
                error = Resources.NoData;
            }
            else
                error = Resources.NoData;

            // Reached on any failure, and on success for a command that came with no column check.
            if (error != null)
            {
                setGlowState(GlowState.Error);
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {action}: {error}", Classes.EnumMessageType.Error));
                // null, not an empty list, marks failure; the refresh tasks replace it with an
                // empty list.
                return null;
            }
            // Adds, edits and deletes end here: their answer is not parsed and they get an empty
            // list.
            setGlowState(GlowState.OK);
            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {action}: {Resources.Successful}", Classes.EnumMessageType.Info));
            return new List<string[]>();
        }
        #endregion

        #region SQLite
        /// <summary>
        /// Asks the app for its SQLite version and stores the ASCII text with trailing NULs cut. On
        /// any failure or an empty answer SQLiteVersion is set to null and an error status is
        /// published, with no glow state.
        /// </summary>
        private async Task GetSQLiteVersionTask()
        {
            string sqliteVersion = null;
            var appResult = await AccessManagerTask(EnumAccessManager.SQLVersion);
            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR && !appResult.Timeout && appResult.ResultFlag == tResultFlag.NOERROR && appResult.ResultData?.Length > 0)
                sqliteVersion = Encoding.ASCII.GetString(appResult.ResultData).TrimEnd('\0');
            else
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetSQLiteVersion: {Resources.NoData}", Classes.EnumMessageType.Error));
            SQLiteVersion = sqliteVersion;
        }

        private async Task GetSQLiteDateTimeTask()
        {
            // The glow callback does nothing, so only the status message shows the outcome. The
            // header check accepts the answer only when its first column is named DateTime, as the
            // AS alias sets.
            var rows = await SQLTableCommandTask("SELECT datetime('now') AS DateTime", "GetSQLiteDateTime", g => { }, c => c.Length > 0 && c[0] == "DateTime");
            // datetime('now') in SQLite is UTC, so the text is parsed as universal and kept as
            // UTC, then shown as local time unless the UTC view is on. On failure or unparsable
            // text SQLiteDateTime keeps its earlier value.
            if (rows?.Count > 0 && DateTime.TryParse(rows[0][0], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out var dateTime))
                SQLiteDateTime = _showTimeInUTC ? dateTime : dateTime.ToLocalTime();
        }
        #endregion

        #region Tag user groups
        /// <summary>
        /// Refreshes user groups first so the dialog offers the current choices, then edits a copy
        /// of the selected tag, so a cancelled dialog leaves _tagUserGroup unchanged.
        /// </summary>
        public async void EditTagUserGroup()
        {
            // IsBusy is set only around the reader calls and is cleared before the dialog opens.
            IsBusy = true;
            UserGroups = await RefreshUserGroupsTask();
            IsBusy = false;

            var tagUserGroup = new AccessManagerTagUserGroupClass(_tagUserGroup.Id, _tagUserGroup.Name, _tagUserGroup.EPC, _tagUserGroup.TID, _tagUserGroup.UserGroup);
            var viewModel = new WindowAccessManagerAddEditTagUserGroupViewModel(tagUserGroup, UserGroups, EnumAddEditDelete.Edit);
            // Only an explicit true saves; false or null does nothing.
            if (await _dialogManager.ShowDialogAsync(viewModel, null, true) == true)
            {
                IsBusy = true;
                await SQLTableCommandTask(AccessManagerTagUserGroupClass.Edit(tagUserGroup), nameof(EditTagUserGroup), g => EditTagUserGroupGlowState = g);
                // User groups are fetched again before the tag list, because each tag's group is
                // resolved against the list passed in.
                UserGroups = await RefreshUserGroupsTask();
                TagUserGroups = await RefreshTagUserGroupsTask(UserGroups);
                IsBusy = false;
            }
        }
        #endregion

        #region User groups
        private async Task<List<AccessManagerUserGroupClass>> RefreshUserGroupsTask()
        {
            var rows = await SQLTableCommandTask(AccessManagerUserGroupClass.Select, nameof(RefreshUserGroup), g => RefreshUserGroupGlowState = g, AccessManagerUserGroupClass.ColumnsOk);
            // Rows whose Id cell is not an integer are skipped, and a failed command gives an
            // empty list rather than null. The name is read from the second cell, so the header
            // check must require at least two columns.
            return (rows ?? new List<string[]>()).Where(r => int.TryParse(r[0], out _)).Select(r => new AccessManagerUserGroupClass(int.Parse(r[0]), r[1])).ToList();
        }

        /// <summary>
        /// The add, delete and edit tasks pass no column check, so the answer is not parsed. The
        /// Task result is discarded, and the outcome shows only in the glow state and the status
        /// message.
        /// </summary>
        private Task AddUserGroupTask(AccessManagerUserGroupClass userGroup) =>
            SQLTableCommandTask(AccessManagerUserGroupClass.Add(userGroup), nameof(AddUserGroup), g => AddUserGroupGlowState = g);

        private Task DeleteUserGroupTask(AccessManagerUserGroupClass userGroup) =>
            SQLTableCommandTask(AccessManagerUserGroupClass.Delete(userGroup), nameof(DeleteUserGroup), g => DeleteUserGroupGlowState = g);

        private Task EditUserGroupTask(AccessManagerUserGroupClass userGroup) =>
            SQLTableCommandTask(AccessManagerUserGroupClass.Edit(userGroup), nameof(EditUserGroup), g => EditUserGroupGlowState = g);
        #endregion

        #region Outputs
        /// <summary>
        /// Makes no reader call. It builds one card, number 0 named GPIO, listing each of the
        /// reader's outputs under its own number; with no outputs known the list is empty. It
        /// returns a finished Task so it matches the other refresh tasks.
        /// </summary>
        private Task<List<AccessManagerGPIOCardClass>> RefreshGPIOCardsOutputTask()
        {
            var cards = new List<AccessManagerGPIOCardClass>
            {
                new AccessManagerGPIOCardClass("GPIO", 0, null, new List<IKeyValue>(GlobalReader.Outputs?.Select(c => new AccessManagerGPIOInputClass($"{c.Number}", c.Number, false)) ?? Array.Empty<AccessManagerGPIOInputClass>()))
            };
            return Task.FromResult(cards);
        }

        private async Task<List<AccessManagerOutputClass>> RefreshOutputsTask()
        {
            // The select and the header check both depend on _schemaVersion, so the schema version
            // must be known before outputs are refreshed.
            var rows = await SQLTableCommandTask(AccessManagerOutputClass.Select(_schemaVersion), nameof(RefreshOutput), g => RefreshOutputGlowState = g, c => AccessManagerOutputClass.ColumnsOk(c, _schemaVersion));
            var outputs = new List<AccessManagerOutputClass>();
            foreach (var r in rows ?? new List<string[]>())
            {
                // Cells are 0 Id, 1 Name, 2 card number, 3 output number and 4 duration. A row is
                // skipped when any of these fails to parse, including a duration outside 0..65535.
                if (int.TryParse(r[0], out var id) && int.TryParse(r[2], out var cardNumber) && int.TryParse(r[3], out var outputNumber) && ushort.TryParse(r[4], out var duration))
                {
                    // Looked up in _gpioCardsOutput, so that list must be filled first. A missing
                    // card or output is passed as null, and the last argument is then true.
                    var card = _gpioCardsOutput?.FirstOrDefault(c => c.CardNumber == cardNumber);
                    var output = card?.Outputs?.FirstOrDefault(c => c.Value == outputNumber);
                    uint color = 0;
                    // The colour column is present only in some schema versions; a missing or
                    // unparsable value leaves colour 0.
                    if (r.Length > 5)
                        uint.TryParse(r[5], out color);
                    outputs.Add(new AccessManagerOutputClass(id, r[1], card, output, duration, color, card == null || output == null));
                }
            }
            return outputs;
        }

        /// <summary>
        /// Add and edit pass _schemaVersion so the statement is built for the database's schema
        /// version; delete needs only the row.
        /// </summary>
        private Task AddOutputTask(AccessManagerOutputClass output) =>
            SQLTableCommandTask(AccessManagerOutputClass.Add(output, _schemaVersion), nameof(AddOutput), g => AddOutputGlowState = g);

        private Task DeleteOutputTask(AccessManagerOutputClass output) =>
            SQLTableCommandTask(AccessManagerOutputClass.Delete(output), nameof(DeleteOutput), g => DeleteOutputGlowState = g);

        private Task EditOutputTask(AccessManagerOutputClass output) =>
            SQLTableCommandTask(AccessManagerOutputClass.Edit(output, _schemaVersion), nameof(EditOutput), g => EditOutputGlowState = g);
        #endregion

        #region Inputs
        private async Task<List<AccessManagerInputClass>> RefreshInputsTask()
        {
            var rows = await SQLTableCommandTask(AccessManagerInputClass.Select, nameof(RefreshInput), g => RefreshInputGlowState = g, AccessManagerInputClass.ColumnsOk);
            var inputs = new List<AccessManagerInputClass>();
            foreach (var r in rows ?? new List<string[]>())
            {
                // Cells are 0 Id, 1 Name, 2 card number and 3 input number; rows with a
                // non-integer number are skipped.
                if (int.TryParse(r[0], out var id) && int.TryParse(r[2], out var cardNumber) && int.TryParse(r[3], out var inputNumber))
                {
                    // Resolved against _gpioCardsInput the same way outputs are resolved; the last
                    // argument is true when the card or input is not found.
                    var card = _gpioCardsInput?.FirstOrDefault(c => c.CardNumber == cardNumber);
                    var input = card?.Inputs?.FirstOrDefault(c => c.Value == inputNumber);
                    inputs.Add(new AccessManagerInputClass(id, r[1], card, input, card == null || input == null));
                }
            }
            // Sets Inputs itself as well as returning the same list.
            Inputs = inputs;
            return inputs;
        }

        private Task AddInputTask(AccessManagerInputClass input) =>
            SQLTableCommandTask(AccessManagerInputClass.Add(input), nameof(AddInput), g => AddInputGlowState = g);

        private Task DeleteInputTask(AccessManagerInputClass input) =>
            SQLTableCommandTask(AccessManagerInputClass.Delete(input), nameof(DeleteInput), g => DeleteInputGlowState = g);

        private Task EditInputTask(AccessManagerInputClass input) =>
            SQLTableCommandTask(AccessManagerInputClass.Edit(input), nameof(EditInput), g => EditInputGlowState = g);
        #endregion

        #region Read points
        private async Task<List<AccessManagerReadPointClass>> RefreshReadPointsTask()
        {
            var rows = await SQLTableCommandTask(AccessManagerReadPointClass.Select(), nameof(RefreshReadPoint), g => RefreshReadPointGlowState = g, AccessManagerReadPointClass.ColumnsOk);
            // A time-to-read cell that is not an integer becomes 0 and keeps the row; only a
            // non-integer Id drops it.
            return (rows ?? new List<string[]>()).Where(r => int.TryParse(r[0], out _)).Select(r => new AccessManagerReadPointClass(int.Parse(r[0]), r[1], int.TryParse(r[2], out var timeToRead) ? timeToRead : 0)).ToList();
        }

        private Task AddReadPointTask(AccessManagerReadPointClass readPoint) =>
            SQLTableCommandTask(AccessManagerReadPointClass.Add(readPoint), nameof(AddReadPoint), g => AddReadPointGlowState = g);

        private Task DeleteReadPointTask(AccessManagerReadPointClass readPoint) =>
            SQLTableCommandTask(AccessManagerReadPointClass.Delete(readPoint), nameof(DeleteReadPoint), g => DeleteReadPointGlowState = g);

        private Task EditReadPointTask(AccessManagerReadPointClass readPoint) =>
            SQLTableCommandTask(AccessManagerReadPointClass.Edit(readPoint), nameof(EditReadPoint), g => EditReadPointGlowState = g);
        #endregion

        #region Read point antennas
        private async Task RefreshReadPointAntennaTask()
        {
            // Read points are refreshed first because each antenna row names its read point by id.
            // The antenna table's select and header check follow _schemaVersion.
            ReadPoints = await RefreshReadPointsTask();
            var rows = await SQLTableCommandTask(AccessManagerReadPointAntennaClass.Select(_schemaVersion), nameof(RefreshReadPointAntenna), g => RefreshReadPointAntennaGlowState = g, c => AccessManagerReadPointAntennaClass.ColumnsOk(c, _schemaVersion));
            var readPointAntennas = new List<AccessManagerReadPointAntennaClass>();
            foreach (var r in rows ?? new List<string[]>())
            {
                // Cells are 0 Id, 1 read point id and 2 antenna port; cell 3, the antenna
                // property, is optional and defaults to 0.
                if (int.TryParse(r[0], out var id) && int.TryParse(r[1], out var idReadPoint) && int.TryParse(r[2], out var antenna))
                {
                    // An id with no matching read point gets a placeholder: a missing read point 7
                    // shows as "7 (n/a)", with the third argument true.
                    var readPoint = ReadPoints.FirstOrDefault(c => c.Id == idReadPoint) ?? new AccessManagerReadPointClass(idReadPoint, $"{idReadPoint} (n/a)", true);
                    // A port outside AntennaPorts1To4 still gets an AntennaPortClass of its own
                    // number and is not dropped.
                    var antennaPort = AntennaPortClass.AntennaPorts1To4.FirstOrDefault(c => c.Port == antenna) ?? new AntennaPortClass(antenna);
                    readPointAntennas.Add(new AccessManagerReadPointAntennaClass(id, readPoint, antennaPort, r.Length > 3 && int.TryParse(r[3], out var antennaProperty) ? antennaProperty : 0));
                }
            }
            // On failure this replaces the earlier list with an empty one.
            ReadPointAntennas = readPointAntennas;
        }

        private Task AddReadPointAntennaTask(AccessManagerReadPointAntennaClass readPointAntenna) =>
            SQLTableCommandTask(AccessManagerReadPointAntennaClass.Add(readPointAntenna, _schemaVersion), nameof(AddReadPointAntenna), g => AddReadPointAntennaGlowState = g);

        private Task DeleteReadPointAntennaTask(AccessManagerReadPointAntennaClass readPointAntenna) =>
            SQLTableCommandTask(AccessManagerReadPointAntennaClass.Delete(readPointAntenna), nameof(DeleteReadPointAntenna), g => DeleteReadPointAntennaGlowState = g);

        private Task EditReadPointAntennaTask(AccessManagerReadPointAntennaClass readPointAntenna) =>
            SQLTableCommandTask(AccessManagerReadPointAntennaClass.Edit(readPointAntenna, _schemaVersion), nameof(EditReadPointAntenna), g => EditReadPointAntennaGlowState = g);
        #endregion

        #region Read point inputs
        // table ReadPointInput (Id, IdReadPoint, IdInput), laid out like ReadPointUserGroupOutput
        private static readonly string[] _readPointInputColumnNames = { "Id", "IdReadPoint", "IdInput" };

        private async Task RefreshReadPointInputTask()
        {
            // Read points and inputs are both referenced by id in this table, so both are
            // refreshed first.
            ReadPoints = await RefreshReadPointsTask();
            Inputs = await RefreshInputsTask();
            // The header check requires the first three column names exactly and in order. ORDER
            // BY Id keeps the list order stable between refreshes.
            var rows = await SQLTableCommandTask("SELECT Id, IdReadPoint, IdInput FROM ReadPointInput ORDER BY Id", nameof(RefreshReadPointInput), g => RefreshReadPointInputGlowState = g,
                c => c.Length >= 3 && c.Take(3).SequenceEqual(_readPointInputColumnNames));
            var readPointInputs = new List<AccessManagerReadPointInputClass>();
            foreach (var r in rows ?? new List<string[]>())
            {
                if (int.TryParse(r[0], out var id) && int.TryParse(r[1], out var idReadPoint) && int.TryParse(r[2], out var idInput))
                {
                    // Ids found in neither list become "id (n/a)" placeholders, so a row is never
                    // dropped for a dangling reference.
                    readPointInputs.Add(new AccessManagerReadPointInputClass(id,
                        ReadPoints.FirstOrDefault(c => c.Id == idReadPoint) ?? new AccessManagerReadPointClass(idReadPoint, $"{idReadPoint} (n/a)", true),
                        Inputs.FirstOrDefault(c => c.Id == idInput) ?? new AccessManagerInputClass(idInput, $"{idInput} (n/a)", true)));
                }
            }
            ReadPointInputs = readPointInputs;
        }

        private Task AddReadPointInputTask(AccessManagerReadPointInputClass readPointInput) =>
            SQLTableCommandTask($"PRAGMA foreign_keys = ON; INSERT INTO ReadPointInput (IdReadPoint, IdInput) VALUES ({readPointInput.ReadPoint?.Id}, {readPointInput.Input?.Id})",
                nameof(AddReadPointInput), g => AddReadPointInputGlowState = g);

        private Task DeleteReadPointInputTask(AccessManagerReadPointInputClass readPointInput) =>
            SQLTableCommandTask($"PRAGMA foreign_keys = ON; DELETE FROM ReadPointInput WHERE Id = {readPointInput.Id}", nameof(DeleteReadPointInput), g => DeleteReadPointInputGlowState = g);

        /// <summary>
        /// The row is named by Id, and both references are rewritten.
        /// </summary>
        private Task EditReadPointInputTask(AccessManagerReadPointInputClass readPointInput) =>
            SQLTableCommandTask($"UPDATE ReadPointInput SET IdReadPoint = {readPointInput.ReadPoint?.Id}, IdInput = {readPointInput.Input?.Id} WHERE Id = {readPointInput.Id}",
                nameof(EditReadPointInput), g => EditReadPointInputGlowState = g);
        #endregion

        #region Read point / user group / output
        /// <summary>
        /// Takes its three lookup lists from the caller, so they must be current. It sets no
        /// property and only returns the list.
        /// </summary>
        private async Task<List<AccessManagerReadPointUserGroupOutputClass>> RefreshReadPointUserGroupOutputTask(List<AccessManagerReadPointClass> readPoints, List<AccessManagerUserGroupClass> userGroups, List<AccessManagerOutputClass> outputs)
        {
            var rows = await SQLTableCommandTask(AccessManagerReadPointUserGroupOutputClass.Select, nameof(RefreshReadPointUserGroupOutput), g => RefreshReadPointUserGroupOutputGlowState = g, AccessManagerReadPointUserGroupOutputClass.ColumnsOk);
            var readPointUserGroupOutputs = new List<AccessManagerReadPointUserGroupOutputClass>();
            foreach (var r in rows ?? new List<string[]>())
            {
                // Cells are 0 Id, 1 read point id, 2 user group id and 3 output id; any id not
                // found in its list becomes an "id (n/a)" placeholder.
                if (int.TryParse(r[0], out var id) && int.TryParse(r[1], out var idReadPoint) && int.TryParse(r[2], out var idUserGroup) && int.TryParse(r[3], out var idOutput))
                {
                    readPointUserGroupOutputs.Add(new AccessManagerReadPointUserGroupOutputClass(id,
                        readPoints.FirstOrDefault(c => c.Id == idReadPoint) ?? new AccessManagerReadPointClass(idReadPoint, $"{idReadPoint} (n/a)", true),
                        userGroups.FirstOrDefault(c => c.Id == idUserGroup) ?? new AccessManagerUserGroupClass(idUserGroup, $"{idUserGroup} (n/a)", true),
                        outputs.FirstOrDefault(c => c.Id == idOutput) ?? new AccessManagerOutputClass(idOutput, $"{idOutput} (n/a)", true)));
                }
            }
            return readPointUserGroupOutputs;
        }

        private Task AddReadPointUserGroupOutputTask(AccessManagerReadPointUserGroupOutputClass readPointUserGroupOutput) =>
            SQLTableCommandTask(AccessManagerReadPointUserGroupOutputClass.Add(readPointUserGroupOutput), nameof(AddReadPointUserGroupOutput), g => AddReadPointUserGroupOutputGlowState = g);

        private Task DeleteReadPointUserGroupOutputTask(AccessManagerReadPointUserGroupOutputClass readPointUserGroupOutput) =>
            SQLTableCommandTask(AccessManagerReadPointUserGroupOutputClass.Delete(readPointUserGroupOutput), nameof(DeleteReadPointUserGroupOutput), g => DeleteReadPointUserGroupOutputGlowState = g);

        private Task EditReadPointUserGroupOutputTask(AccessManagerReadPointUserGroupOutputClass readPointUserGroupOutput) =>
            SQLTableCommandTask(AccessManagerReadPointUserGroupOutputClass.Edit(readPointUserGroupOutput), nameof(EditReadPointUserGroupOutput), g => EditReadPointUserGroupOutputGlowState = g);
        #endregion

        #region Log
        /// <summary>
        /// The log period as two uint32 (little endian) seconds since 1970 UTC, from and to
        /// </summary>
        private byte[] LogPeriod()
        {
            // Only the date part of each date field is kept, so any time it carries is replaced by
            // the separate time of day.
            var from = _logFromDate.Date + _logFromTime;
            var to = _logToDate.Date + _logToTime;
            // In the UTC view the entered values are marked Utc before conversion; otherwise they
            // keep the Kind the date fields give them.
            if (_showTimeInUTC)
            {
                from = DateTime.SpecifyKind(from, DateTimeKind.Utc);
                to = DateTime.SpecifyKind(to, DateTimeKind.Utc);
            }
            // Eight bytes: the from seconds, then the to seconds, each a uint laid out by
            // BitConverter.
            return BitConverter.GetBytes((uint)HelperClass.GetTimeInSecondsSince1970(from)).Concat(BitConverter.GetBytes((uint)HelperClass.GetTimeInSecondsSince1970(to))).ToArray();
        }

        private async Task GetLogByDateTimeTask()
        {
            var logs = new List<AccessManagerLogClass>();
            // The period is the command's data. The answer uses the same rows, columns and
            // NUL-separated cells as an SQL answer.
            var appResult = await AccessManagerTask(EnumAccessManager.GetLogByDateTime, LogPeriod());
            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR && !appResult.Timeout && appResult.ResultFlag == tResultFlag.NOERROR && appResult.ResultData?.Length > 7)
            {
                var rows = appResult.ResultData[0] + (appResult.ResultData[1] << 8) + (appResult.ResultData[2] << 16) + (appResult.ResultData[3] << 24);
                var cols = appResult.ResultData[4] + (appResult.ResultData[5] << 8) + (appResult.ResultData[6] << 16) + (appResult.ResultData[7] << 24);
                var t = Encoding.UTF8.GetString(appResult.ResultData.Skip(8).ToArray()).Split('\0');
                if (rows == 0 || AccessManagerLogClass.ColumnsOk(t))
                {
                    // i starts at cols to pass over the header and steps one row at a time. It
                    // stops before i + 3 would pass the last data row or the end of t. With rows =
                    // 2 and cols = 4: i = 4 (7 < 12), i = 8 (11 < 12), and i = 12 ends the loop.
                    for (var i = cols; i + 3 < (rows + 1) * cols && i + 3 < t.Length; i += cols)
                    {
                        // A row whose Id is not an integer is skipped; cells 1 and 2 go to the
                        // entry as they are.
                        if (int.TryParse(t[i], out var id))
                        {
                            // Cell 3 is either seconds since 1970 or a date and time text, and the
                            // text is read as UTC.
                            var dateTime = int.TryParse(t[i + 3], out var seconds) ? HelperClass.GetDateTimeSince1970(seconds)
                                : DateTime.Parse(t[i + 3], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
                            logs.Add(new AccessManagerLogClass(id, t[i + 1], t[i + 2]) { DateTime = _showTimeInUTC ? dateTime : dateTime.ToLocalTime() });
                        }
                    }
                    GetLogByDateTimeGlowState = GlowState.OK;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(GetLogByDateTime)}: {Resources.Successful}", Classes.EnumMessageType.Info));
                    // Logs is replaced only after the whole answer is parsed.
                    Logs = logs;
                    return;
                }
            }
            // A failure, a short answer or a header mismatch ends here. Logs is set to an empty
            // list, so no entries from an earlier period stay shown.
            GetLogByDateTimeGlowState = GlowState.Error;
            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(GetLogByDateTime)}: {AppResultText(appResult)}", Classes.EnumMessageType.Error));
            Logs = logs;
        }

        private async Task DeleteLogByDateTimeTask()
        {
            // Sends the same period as the read; success needs no answer data.
            var appResult = await AccessManagerTask(EnumAccessManager.DeleteLogByDateTime, LogPeriod());
            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR && !appResult.Timeout && appResult.ResultFlag == tResultFlag.NOERROR)
            {
                DeleteLogByDateTimeGlowState = GlowState.OK;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(DeleteLogByDateTime)}: {Resources.Successful}", Classes.EnumMessageType.Info));
            }
            else
            {
                DeleteLogByDateTimeGlowState = GlowState.Error;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(DeleteLogByDateTime)}: {AppResultText(appResult)}", Classes.EnumMessageType.Error));
            }
        }

        /// <summary>
        /// Uses the same order as SQLTableCommandTask's checks (reader error, timeout, result flag)
        /// but leaves out the app's message text. When all three pass, the answer's shape was
        /// wrong, and this reports it as no data.
        /// </summary>
        private static string AppResultText(AppResultClass appResult) =>
            appResult.ReaderErrorCode != tReaderErrorCode.NOERROR ? TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)
            : appResult.Timeout ? Resources.Timeout
            : appResult.ResultFlag != tResultFlag.NOERROR ? TranslateResultFlag.Translate(appResult.ResultFlag)
            : Resources.NoData;
        #endregion
    }
}
