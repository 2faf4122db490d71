/*
 * Moves the app's tag user groups to and from CSV or XML files. Export reads the rows from the
 * app, writes every column but the first and records the outcome in a glow state and a status
 * message. Import works in two steps. First CheckImportTagUserGroupTask reads the file, refreshes
 * the user groups and tag user groups and sorts the rows into valid and invalid. Then, only if the
 * user confirms the dialog, ImportTagUserGroupTask adds the valid rows one by one, and the app's
 * lists are refreshed afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using Microsoft.Win32;
using ReaderHelperClass;
using ReaderStartV3.Classes;
using ReaderStartV3.Helper;
using ReaderStartV3.Properties;
using static Effects.GlowBehavior;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    /// <summary>
    /// The tag user groups to and from a file (CSV: one line "Name;EPC;TID;IdUserGroup" each, XML: one TagUserGroup element each).
    /// Export writes the app's tag user groups; import checks each row of the file, shows the valid and the invalid rows and
    /// on OK adds the valid ones to the app.
    /// </summary>
    internal partial class AppAccessManagerViewModel
    {
        #region ExportTagUserGroupToCSV / XML
        /// <summary>
        /// Both export handlers share one routine; the flag picks XML or CSV.
        /// </summary>
        public async void ExportTagUserGroupToCSV()
        {
            await ExportTagUserGroupToFile(false);
        }

        public async void ExportTagUserGroupToXML()
        {
            await ExportTagUserGroupToFile(true);
        }

        private async Task ExportTagUserGroupToFile(bool toXML)
        {
            // The reader serial is added when known, so serial R1 gives
            // AccessManagerTagUserGroups_R1.csv; invalid file-name characters are replaced after
            // that.
            string fileName = string.Format("AccessManagerTagUserGroups{0}.{1}", string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? string.Empty : $"_{GlobalReader.ReaderSerialNumber}", toXML ? "xml" : "csv").ReplaceInvalidChars();

            var saveFileDialog = new SaveFileDialog()
            {
                FileName = fileName,
                Filter = toXML ? "XML|*.xml" : "CSV|*.csv",
            };

            // A cancelled dialog exports nothing and shows no message.
            if (saveFileDialog.ShowDialog(Application.Current.MainWindow) == true)
            {
                // The busy flag is set only while the task runs, so it is cleared before the
                // result dialog opens.
                IsBusy = true;
                var exception = await ExportTagUserGroupTask(saveFileDialog.FileName, toXML);
                IsBusy = false;

                // A null exception means the file was written; otherwise the exception itself is
                // shown.
                await _dialogManager.ShowDialogAsync(exception == null ? new WindowMessageBoxViewModel(Resources.SaveToFile + ": " + Resources.Successful) : new WindowMessageBoxViewModel(exception));
            }
        }

        /// <summary>
        /// Writes the tag user groups the app holds to the file; returns the error, null when written
        /// </summary>
        internal async Task<Exception> ExportTagUserGroupTask(string fileName, bool toXML)
        {
            Exception exception;
            // The refresh's glow setter is passed along so the tag user group view also reflects
            // this read.
            var rows = await SQLTableCommandTask(AccessManagerTagUserGroupClass.Select, nameof(RefreshTagUserGroup), g => RefreshTagUserGroupGlowState = g, AccessManagerTagUserGroupClass.ColumnsOk);
            // No rows means no file is written and NoData is reported.
            if (rows == null)
            {
                exception = new InvalidDataException(Resources.NoData);
            }
            else if (toXML)
            {
                try
                {
                    // Columns 1 to 4 of each row become the Name, EPC, TID and IdUserGroup
                    // elements, so column 0 is not exported.
                    new XElement("TagUserGroups", rows.Select(r => new XElement("TagUserGroup",
                        new XElement("Name", r[1]), new XElement("EPC", r[2]), new XElement("TID", r[3]), new XElement("IdUserGroup", r[4])))).Save(fileName);
                    exception = null;
                }
                catch (Exception except)
                {
                    exception = except;
                }
            }
            else
            {
                // CSV writes every column after the first, joined by semicolons, one row per line;
                // CreateText returns the error, or null when the file is written.
                exception = FileHandling.CreateText(fileName, string.Join(Environment.NewLine, rows.Select(r => string.Join(";", r.Skip(1)))));
            }

            // Only the glow of the format that was used changes.
            var glowState = exception == null ? GlowState.OK : GlowState.Error;
            if (toXML)
                ExportTagUserGroupToXMLGlowState = glowState;
            else
                ExportTagUserGroupToCSVGlowState = glowState;

            await _eventAggregator.PublishOnCurrentThreadAsync(exception == null
                ? new StatusDataClass($"{Name}: {Resources.SaveToFile}: {Resources.Successful}", Classes.EnumMessageType.Info)
                : new StatusDataClass($"{Name}: {Resources.SaveToFile}: {exception.Message}", Classes.EnumMessageType.Error));
            return exception;
        }
        #endregion

        #region ImportTagUserGroupFromCSV / XML
        /// <summary>
        /// Import handlers share one routine; the flag picks XML or CSV.
        /// </summary>
        public async void ImportTagUserGroupFromCSV()
        {
            await ImportTagUserGroupFromFile(false);
        }

        public async void ImportTagUserGroupFromXML()
        {
            await ImportTagUserGroupFromFile(true);
        }

        private async Task ImportTagUserGroupFromFile(bool fromXML)
        {
            var openFileDialog = new OpenFileDialog()
            {
                Filter = fromXML ? "XML|*.xml" : "CSV|*.csv",
            };

            // A cancelled dialog imports nothing.
            if (openFileDialog.ShowDialog(Application.Current.MainWindow) == true)
            {
                List<AccessManagerImportTagUserGroupClass> validTagUserGroups;
                List<AccessManagerImportTagUserGroupClass> invalidTagUserGroups;
                IsBusy = true;
                // A failure to read or parse the file, or to refresh, is caught here. It clears
                // the busy flag, marks the format's glow as an error, publishes a status and shows
                // a dialog, and nothing is imported.
                try
                {
                    (validTagUserGroups, invalidTagUserGroups) = await CheckImportTagUserGroupTask(openFileDialog.FileName, fromXML);
                }
                catch (Exception except)
                {
                    IsBusy = false;
                    if (fromXML)
                        ImportTagUserGroupFromXMLGlowState = GlowState.Error;
                    else
                        ImportTagUserGroupFromCSVGlowState = GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {except.Message}", Classes.EnumMessageType.Error));
                    await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(except));
                    return;
                }
                IsBusy = false;

                // The dialog shows both lists; only a true result adds the valid rows.
                var viewModel = new WindowAccessManagerImportTagUserGroupFromFileViewModel(validTagUserGroups, invalidTagUserGroups);
                if (await _dialogManager.ShowDialogAsync(viewModel, null, true) == true)
                {
                    IsBusy = true;
                    await ImportTagUserGroupTask(validTagUserGroups, fromXML);
                    // The user groups are refreshed before the tag user groups, because the tag
                    // refresh uses them.
                    UserGroups = await RefreshUserGroupsTask();
                    TagUserGroups = await RefreshTagUserGroupsTask(UserGroups);
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Reads the rows of the file and checks each against the user groups and tag user groups the app holds, the rows before
        /// it and the licence's tag count: the rows with no error flag set are valid
        /// </summary>
        internal async Task<(List<AccessManagerImportTagUserGroupClass> Valid, List<AccessManagerImportTagUserGroupClass> Invalid)> CheckImportTagUserGroupTask(string fileName, bool fromXML)
        {
            // Missing XML elements become null. Each CSV line is padded with four nulls, so row[0]
            // to row[3] always exist: "A;B" leaves TID and IdUserGroup null, and columns past the
            // fourth are ignored. Blank lines are skipped.
            var rows = fromXML
                ? XDocument.Load(fileName).Root.Elements("TagUserGroup").Select(e => new[] { (string)e.Element("Name"), (string)e.Element("EPC"), (string)e.Element("TID"), (string)e.Element("IdUserGroup") }).ToList()
                : File.ReadAllLines(fileName).Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Split(';').Concat(new string[4]).ToArray()).ToList();

            // the tag user groups' refresh reads the licence first
            UserGroups = await RefreshUserGroupsTask();
            // These are the tag user groups the app holds before the import, and new rows are
            // compared against them.
            var tagUserGroups = await RefreshTagUserGroupsTask(UserGroups);

            var validTagUserGroups = new List<AccessManagerImportTagUserGroupClass>();
            var invalidTagUserGroups = new List<AccessManagerImportTagUserGroupClass>();
            foreach (var row in rows)
            {
                // Rebuilt for each row from the existing groups and the rows accepted so far, so
                // the first of two duplicate rows is valid and the second is flagged; rejected
                // rows never count.
                var standing = tagUserGroups.Concat(validTagUserGroups).ToList();
                // The id is matched as text against each user group's Id, so a missing or unknown
                // id leaves UserGroup null.
                var tagUserGroup = new AccessManagerImportTagUserGroupClass(row[0])
                {
                    EPC = row[1],
                    TID = row[2],
                    UserGroup = UserGroups.FirstOrDefault(c => c.Id.ToString() == row[3]),
                };
                // A semicolon is refused because it is the CSV separator.
                tagUserGroup.NameHasError = string.IsNullOrWhiteSpace(tagUserGroup.Name) || tagUserGroup.Name.Contains(";");
                tagUserGroup.NameNotUnique = standing.Any(c => c.Name == tagUserGroup.Name);
                // A missing EPC or TID is checked as an empty string.
                tagUserGroup.EPCHasError = !ReaderHelper.HexStringRegex.IsMatch(tagUserGroup.EPC ?? string.Empty);
                tagUserGroup.TIDHasError = !ReaderHelper.HexStringRegex.IsMatch(tagUserGroup.TID ?? string.Empty);
                tagUserGroup.EPCAndTIDNotUnique = standing.Any(c => c.EPC == tagUserGroup.EPC && c.TID == tagUserGroup.TID);
                tagUserGroup.IdUserGroupHasError = tagUserGroup.UserGroup == null;
                // With a tag count of 10 and ten groups already standing, this row and every row
                // after it are invalid.
                tagUserGroup.MaxTagCountReached = standing.Count >= OldLicenseKeyTagCnt;

                // Any single flag makes the row invalid; every flag is still set, so the dialog
                // can show all the reasons.
                if (tagUserGroup.NameHasError || tagUserGroup.NameNotUnique || tagUserGroup.EPCHasError || tagUserGroup.TIDHasError ||
                    tagUserGroup.EPCAndTIDNotUnique || tagUserGroup.IdUserGroupHasError || tagUserGroup.MaxTagCountReached)
                    invalidTagUserGroups.Add(tagUserGroup);
                else
                    validTagUserGroups.Add(tagUserGroup);
            }
            return (validTagUserGroups, invalidTagUserGroups);
        }

        /// <summary>
        /// Adds the valid tag user groups to the app one by one; the import glows an error when one was not added
        /// </summary>
        internal async Task ImportTagUserGroupTask(IEnumerable<AccessManagerImportTagUserGroupClass> validTagUserGroups, bool fromXML)
        {
            // Every row is attempted even after a failure, and AddTagUserGroupGlowState is read
            // after each add to catch one that failed.
            var glowState = GlowState.OK;
            foreach (var tagUserGroup in validTagUserGroups)
            {
                await AddTagUserGroupTask(tagUserGroup);
                if (AddTagUserGroupGlowState == GlowState.Error)
                    glowState = GlowState.Error;
            }

            // The error glow goes only to the format that was imported.
            if (fromXML)
                ImportTagUserGroupFromXMLGlowState = glowState;
            else
                ImportTagUserGroupFromCSVGlowState = glowState;
        }
        #endregion
    }
}
