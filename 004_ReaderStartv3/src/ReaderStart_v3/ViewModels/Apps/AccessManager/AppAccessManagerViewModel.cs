/*
 * Shows bindable glow-state indicators and runs the access manager's database backup and restore
 * and its tag-user-group table commands against the reader. Each task calls AccessManagerTask and
 * then checks the reply in a fixed order: reader error code, then timeout, then result flag, then
 * payload. At each outcome it sets the matching glow state to OK or Error and publishes a status
 * line through the event aggregator. Table commands travel as NUL-terminated UTF-8 text. The
 * refresh task decodes a row/column table from the reply and links each row to a group from the
 * list the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderFunctionsClass;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Properties;
using RRU4DotNet;
using static ReaderFunctionsClass.ReaderFunctions;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    // ReSharper disable once InconsistentNaming
    internal partial class AppAccessManagerViewModel : AppLicenseManagementClass, IHandle<CaliburnMessageClass>
    {
        #region constructor, properties and member variables
        /// <summary>
        /// Bindable glow state. The setter stores the value and raises PropertyChanged on every
        /// assignment, including one that repeats the current state, so a binding sees a second OK
        /// or Error too.
        /// </summary>
        public Effects.GlowBehavior.GlowState AddReadPointUserGroupOutputGlowState
        {
            get => _addReadPointUserGroupOutputGlowState;
            set
            {
                _addReadPointUserGroupOutputGlowState = value;
                // NotifyOfPropertyChange with no argument takes the calling member's name, so this
                // raises the change for AddReadPointUserGroupOutputGlowState itself. Each setter
                // below relies on the same mechanism, so renaming a property renames its
                // notification with it.
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Same pattern as the property above: store, then notify, with no equality check.
        /// </summary>
        public Effects.GlowBehavior.GlowState DeleteReadPointUserGroupOutputGlowState
        {
            get => _deleteReadPointUserGroupOutputGlowState;
            set
            {
                _deleteReadPointUserGroupOutputGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState RefreshReadPointUserGroupOutputGlowState
        {
            get => _refreshReadPointUserGroupOutputGlowState;
            set
            {
                _refreshReadPointUserGroupOutputGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState EditReadPointUserGroupOutputGlowState
        {
            get => _editReadPointUserGroupOutputGlowState;
            set
            {
                _editReadPointUserGroupOutputGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// The input glow states follow the same store-then-notify pattern with no equality check,
        /// so repeated assignments always notify.
        /// </summary>
        public Effects.GlowBehavior.GlowState AddInputGlowState
        {
            get => _addInputGlowState;
            set
            {
                _addInputGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState DeleteInputGlowState
        {
            get => _deleteInputGlowState;
            set
            {
                _deleteInputGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState RefreshInputGlowState
        {
            get => _refreshInputGlowState;
            set
            {
                _refreshInputGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState EditInputGlowState
        {
            get => _editInputGlowState;
            set
            {
                _editInputGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Read-point input glow states use the same unconditional notify as the input group above.
        /// </summary>
        public Effects.GlowBehavior.GlowState AddReadPointInputGlowState
        {
            get => _addReadPointInputGlowState;
            set
            {
                _addReadPointInputGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState DeleteReadPointInputGlowState
        {
            get => _deleteReadPointInputGlowState;
            set
            {
                _deleteReadPointInputGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState RefreshReadPointInputGlowState
        {
            get => _refreshReadPointInputGlowState;
            set
            {
                _refreshReadPointInputGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState EditReadPointInputGlowState
        {
            get => _editReadPointInputGlowState;
            set
            {
                _editReadPointInputGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        #region ReadPoints tab

        /// <summary>
        /// Glow states for the read-point commands, one per add, delete, refresh and edit action,
        /// each notifying on every set.
        /// </summary>
        public Effects.GlowBehavior.GlowState AddReadPointGlowState
        {
            get => _addReadPointGlowState;
            set
            {
                _addReadPointGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState DeleteReadPointGlowState
        {
            get => _deleteReadPointGlowState;
            set
            {
                _deleteReadPointGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState RefreshReadPointGlowState
        {
            get => _refreshReadPointGlowState;
            set
            {
                _refreshReadPointGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState EditReadPointGlowState
        {
            get => _editReadPointGlowState;
            set
            {
                _editReadPointGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Read-point antenna glow states, again notifying on every set, including an unchanged
        /// value.
        /// </summary>
        public Effects.GlowBehavior.GlowState AddReadPointAntennaGlowState
        {
            get => _addReadPointAntennaGlowState;
            set
            {
                _addReadPointAntennaGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState DeleteReadPointAntennaGlowState
        {
            get => _deleteReadPointAntennaGlowState;
            set
            {
                _deleteReadPointAntennaGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState RefreshReadPointAntennaGlowState
        {
            get => _refreshReadPointAntennaGlowState;
            set
            {
                _refreshReadPointAntennaGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState EditReadPointAntennaGlowState
        {
            get => _editReadPointAntennaGlowState;
            set
            {
                _editReadPointAntennaGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion
        #region LogFiles tab

        /// <summary>
        /// Log-file glow states. Like the groups above, their setters notify without first
        /// comparing the old and new values.
        /// </summary>
        public Effects.GlowBehavior.GlowState GetLogByDateTimeGlowState
        {
            get => _getLogByDateTimeGlowState;
            set
            {
                _getLogByDateTimeGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState DeleteLogByDateTimeGlowState
        {
            get => _deleteLogByDateTimeGlowState;
            set
            {
                _deleteLogByDateTimeGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Glow states for the two export formats, CSV here and XML below, each with an independent
        /// value.
        /// </summary>
        public Effects.GlowBehavior.GlowState LogSaveToCSVGlowState
        {
            get => _logSaveToCSVGlowState;
            set
            {
                _logSaveToCSVGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState LogSaveToXMLGlowState
        {
            get => _logSaveToXMLGlowState;
            set
            {
                _logSaveToXMLGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion



        #region Equipment settings tab

        /// <summary>
        /// The log-enabled pair still notifies on every set; the equality check starts with the
        /// log-delay properties below.
        /// </summary>
        public Effects.GlowBehavior.GlowState GetLogEnabledGlowState
        {
            get => _getLogEnabledGlowState;
            set
            {
                _getLogEnabledGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState SetLogEnabledGlowState
        {
            get => _setLogEnabledGlowState;
            set
            {
                _setLogEnabledGlowState = value;
                NotifyOfPropertyChange();
            }
        }


        /// <summary>
        /// From here on each setter returns early when the new state equals the stored one, so
        /// assigning the same state twice raises no second PropertyChanged, unlike the properties
        /// above.
        /// </summary>
        public Effects.GlowBehavior.GlowState GetLogDelayGlowState
        {
            get => _getLogDelayGlowState;
            set
            {
                if (_getLogDelayGlowState == value) return;
                _getLogDelayGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Same early return on an unchanged value, so only real changes reach the view.
        /// </summary>
        public Effects.GlowBehavior.GlowState SetLogDelayGlowState
        {
            get => _setLogDelayGlowState;
            set
            {
                if (_setLogDelayGlowState == value) return;
                _setLogDelayGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Log-delay-mode getter state with the equality guard: an unchanged value is neither
        /// stored again nor notified.
        /// </summary>
        public Effects.GlowBehavior.GlowState GetLogDelayModeGlowState
        {
            get => _getLogDelayModeGlowState;
            set
            {
                if (_getLogDelayModeGlowState == value) return;
                _getLogDelayModeGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState SetLogDelayModeGlowState
        {
            get => _setLogDelayModeGlowState;
            set
            {
                if (_setLogDelayModeGlowState == value) return;
                _setLogDelayModeGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// The heartbeat pair below also skips notification when the state is unchanged.
        /// </summary>
        public Effects.GlowBehavior.GlowState GetHeartbeatGlowState
        {
            get => _getHeartbeatGlowState;
            set
            {
                if (_getHeartbeatGlowState == value) return;
                _getHeartbeatGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public Effects.GlowBehavior.GlowState SetHeartbeatGlowState
        {
            get => _setHeartbeatGlowState;
            set
            {
                if (_setHeartbeatGlowState == value) return;
                _setHeartbeatGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        #endregion
        #region member variables
        /// <summary>
        /// Starts at -1, which is below any valid zero-based index.
        /// </summary>
        private int _selectedIndex = -1;
        /// <summary>
        /// The log range keeps dates and times in separate fields. Both dates start at
        /// DateTime.MinValue here, and both times start at TimeSpan.Zero below.
        /// </summary>
        private DateTime _logFromDate = DateTime.MinValue;
        private DateTime _logToDate = DateTime.MinValue;
        private TimeSpan _logFromTime = TimeSpan.Zero;
        private TimeSpan _logToTime = TimeSpan.Zero;
        /// <summary>
        /// Initial log delay mode is LogDelayModeAfterTime until something assigns another value.
        /// </summary>
        private AccessManagerLogDelayModeClass _logDelayMode = AccessManagerLogDelayModeClass.LogDelayModeAfterTime;
        #endregion
        #region Publish properties
        /// <summary>
        /// Created once with the view model; the property has no setter, so the instance is never
        /// replaced.
        /// </summary>
        public VersionClass AppVersion { get;} = new VersionClass();
        #endregion
        #region Constructor
        /// <summary>
        /// MEF attribute: the composition container picks this constructor and supplies all four
        /// services as arguments.
        /// </summary>
        [System.ComponentModel.Composition.ImportingConstructor]
        public AppAccessManagerViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager, ApplicationSettings applicationSettings, IGlobalReader globalReader)
        {
            // The aggregator carries every status line the tasks below publish, and the dialog
            // manager shows their exception dialogs.
            _eventAggregator = eventAggregator;
            _dialogManager = dialogManager;
            _applicationSettings = applicationSettings;
            // Stored through the GlobalReader property rather than a field.
            GlobalReader = globalReader;
        }
        #endregion
        #region private methods
        /// <summary>
        /// Requests a database backup from the reader and writes the returned bytes to fileName.
        /// Only the file write sits inside try/catch, so an exception thrown while awaiting
        /// AccessManagerTask propagates to the caller.
        /// </summary>
        private async Task BackupDBTask(string fileName)
        {
            // No payload is sent; the backup content is expected back in ResultData.
            var appResult = await AccessManagerTask(EnumAccessManager.BackupDB);
            // Checked first: a reader error code decides the outcome before the timeout or the
            // result flag is looked at.
            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                // A timeout is reported with the Timeout text even though the reader error code
                // was NOERROR.
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        // The null-conditional makes a null ResultData compare as false instead of
                        // throwing, so both null and empty replies fall to the NoData branch.
                        if (appResult.ResultData?.Length > 0)
                        {
                            try
                            {
                                // File.WriteAllBytes creates the file or overwrites an existing
                                // one. The glow turns OK only after the write returns.
                                File.WriteAllBytes(fileName, appResult.ResultData);
                                BackupDBGlowState = Effects.GlowBehavior.GlowState.OK;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(BackupDB)}: {Resources.Successful}", Classes.EnumMessageType.Info));
                            }
                            catch (Exception e)
                            {
                                // Write failures such as a bad path or denied access land here.
                                // The exception is shown in a dialog, then the glow state and
                                // status line record it with the exception message.
                                await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(e));
                                BackupDBGlowState = Effects.GlowBehavior.GlowState.Error;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(BackupDB)}: {e.Message}", Classes.EnumMessageType.Info));
                            }
                        }
                        else
                        {
                            BackupDBGlowState = Effects.GlowBehavior.GlowState.Error;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(BackupDB)}: {Resources.NoData}", Classes.EnumMessageType.Info));
                        }
                    }
                    else
                    {
                        BackupDBGlowState = Effects.GlowBehavior.GlowState.Error;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(BackupDB)}: {TranslateResultFlag.Translate(appResult.ResultFlag)}", Classes.EnumMessageType.Info));
                    }
                }
                else
                {
                    BackupDBGlowState = Effects.GlowBehavior.GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(BackupDB)}: {Resources.Timeout}", Classes.EnumMessageType.Info));
                }
            }
            else
            {
                BackupDBGlowState = Effects.GlowBehavior.GlowState.Error;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(BackupDB)}: {TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", Classes.EnumMessageType.Info));
            }
        }
        /// <summary>
        /// Sends the bytes of fileName to the reader as a database restore. The file read and the
        /// reader call share one try, so I/O errors and exceptions from AccessManagerTask both end
        /// in the dialog and the Error glow.
        /// </summary>
        private async Task RestoreDBTask(string fileName)
        {
            try
            {
                // Read inside the try, so a missing or locked file never reaches the reader and is
                // reported through the catch below.
                var fileContent = File.ReadAllBytes(fileName);
                // The whole file content goes out unchanged as the command payload; no size check
                // is made here.
                var appResult = await AccessManagerTask(EnumAccessManager.RestoreDB, fileContent);
                // Same ordering as the backup: reader error code, then timeout, then result flag.
                if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!appResult.Timeout)
                    {
                        if (appResult.ResultFlag == tResultFlag.NOERROR)
                        {
                            RestoreDBGlowState = Effects.GlowBehavior.GlowState.OK;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(RestoreDB)}: {Resources.Successful}", Classes.EnumMessageType.Info));
                        }
                        else
                        {
                            RestoreDBGlowState = Effects.GlowBehavior.GlowState.Error;
                            // Restore failures are published with the Error message type.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(RestoreDB)}: {TranslateResultFlag.Translate(appResult.ResultFlag)}", Classes.EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        RestoreDBGlowState = Effects.GlowBehavior.GlowState.Error;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(RestoreDB)}: {Resources.Timeout}", Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    RestoreDBGlowState = Effects.GlowBehavior.GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(RestoreDB)}: {TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", Classes.EnumMessageType.Error));
                }
            }
            catch (Exception e)
            {
                await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(e));
                RestoreDBGlowState = Effects.GlowBehavior.GlowState.Error;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(RestoreDB)}: {e.Message}", Classes.EnumMessageType.Error));
            }
        }

        /// <summary>
        /// Sends an insert command for tagUserGroup as an SQL table command and reports the result
        /// through AddTagUserGroupGlowState.
        /// </summary>
        private async Task AddTagUserGroupTask(AccessManagerTagUserGroupClass tagUserGroup)
        {
            // Add returns the command text for this group, which is embedded in the payload below.
            var tagUserGroupCommand = AccessManagerTagUserGroupClass.Add(tagUserGroup);
            // The appended NUL terminates the command text inside the byte payload. For example, a
            // 10-character ASCII command becomes 11 bytes.
            var appResult = await AccessManagerTask(EnumAccessManager.SQLTableCommand, System.Text.Encoding.UTF8.GetBytes($"{tagUserGroupCommand}\0"));
            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        AddTagUserGroupGlowState = Effects.GlowBehavior.GlowState.OK;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(AddTagUserGroup)}: {Resources.Successful}", Classes.EnumMessageType.Info));
                    }
                    else
                    {
                        AddTagUserGroupGlowState = Effects.GlowBehavior.GlowState.Error;
                        // On a rejected command, any reply bytes are decoded as UTF-8 with
                        // trailing NULs trimmed and appended after ": ". When ResultData is null
                        // the conditional yields null, which interpolates as an empty string.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(AddTagUserGroup)}: {TranslateResultFlag.Translate(appResult.ResultFlag)}{(appResult.ResultData != null ? $": {System.Text.Encoding.UTF8.GetString(appResult.ResultData).TrimEnd('\0')}" : null)}", Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    AddTagUserGroupGlowState = Effects.GlowBehavior.GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(AddTagUserGroup)}: {Resources.Timeout}", Classes.EnumMessageType.Error));
                }
            }
            else
            {
                AddTagUserGroupGlowState = Effects.GlowBehavior.GlowState.Error;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(AddTagUserGroup)}: {TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", Classes.EnumMessageType.Error));
            }
        }

        /// <summary>
        /// Same flow as AddTagUserGroupTask, but with the Delete command text and
        /// DeleteTagUserGroupGlowState.
        /// </summary>
        private async Task DeleteTagUserGroupTask(AccessManagerTagUserGroupClass tagUserGroup)
        {
            // Delete builds the command text from tagUserGroup, and a NUL terminator is appended
            // as for the add command.
            var appResult = await AccessManagerTask(EnumAccessManager.SQLTableCommand, System.Text.Encoding.UTF8.GetBytes($"{AccessManagerTagUserGroupClass.Delete(tagUserGroup)}\0"));
            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        DeleteTagUserGroupGlowState = Effects.GlowBehavior.GlowState.OK;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(DeleteTagUserGroup)}: {Resources.Successful}", Classes.EnumMessageType.Info));
                    }
                    else
                    {
                        DeleteTagUserGroupGlowState = Effects.GlowBehavior.GlowState.Error;
                        // Reply text from the reader, when present, is appended to the translated
                        // result flag as for the add command.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(DeleteTagUserGroup)}: {TranslateResultFlag.Translate(appResult.ResultFlag)}{(appResult.ResultData != null ? $": {System.Text.Encoding.UTF8.GetString(appResult.ResultData).TrimEnd('\0')}" : null)}", Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    DeleteTagUserGroupGlowState = Effects.GlowBehavior.GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(DeleteTagUserGroup)}: {Resources.Timeout}", Classes.EnumMessageType.Error));
                }
            }
            else
            {
                DeleteTagUserGroupGlowState = Effects.GlowBehavior.GlowState.Error;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(DeleteTagUserGroup)}: {TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", Classes.EnumMessageType.Error));
            }
        }

        /// <summary>
        /// Selects all tag-user-group rows and turns them into objects. Each row's group id is
        /// resolved against userGroups, so the caller should load the groups first to get real
        /// names.
        /// </summary>
        private async Task<List<AccessManagerTagUserGroupClass>> RefreshTagUserGroupsTask(IReadOnlyCollection<AccessManagerUserGroupClass> userGroups)
        {
            // Returned as it stands on every failure path, so callers get an empty list rather
            // than null.
            var tagUserGroups = new List<AccessManagerTagUserGroupClass>();

            #region Get license key
            // Awaited to completion before the select command is sent; its outcome does not change
            // the flow of this method.
            await GetLicenseKeyTask();
            #endregion

            // Select is a command text, not a method call; it gets the same NUL terminator as the
            // other commands.
            var appResult = await AccessManagerTask(EnumAccessManager.SQLTableCommand, System.Text.Encoding.UTF8.GetBytes($"{AccessManagerTagUserGroupClass.Select}\0"));
            if (appResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!appResult.Timeout)
                {
                    if (appResult.ResultFlag == tResultFlag.NOERROR)
                    {
                        // Eight bytes are needed for the two 32-bit header values; a null or
                        // shorter reply is reported as NoData.
                        if (appResult.ResultData?.Length > 7)
                        {
                            // Little-endian 32-bit count built byte by byte. Bytes 02 00 00 00
                            // give 2, and 00 01 00 00 give 256.
                            var rows = (appResult.ResultData[0] + (appResult.ResultData[1] << 8) + (appResult.ResultData[2] << 16) + (appResult.ResultData[3] << 24));
                            var cols = (appResult.ResultData[4] + (appResult.ResultData[5] << 8) + (appResult.ResultData[6] << 16) + (appResult.ResultData[7] << 24));
                            // After the 8-byte header, the reply is one UTF-8 block of
                            // NUL-separated cells in row order. The loop below starts at index
                            // cols, so the first cols cells are never read as data, while
                            // ColumnsOk receives the whole array.
                            var t = System.Text.Encoding.UTF8.GetString(appResult.ResultData.Skip(8).ToArray()).Split('\0');
                            // With rows equal to 0 the column check is skipped and the loop runs
                            // no iterations, so an empty table reports success with an empty list.
                            if (rows == 0 || AccessManagerTagUserGroupClass.ColumnsOk(t))
                            {
                                // i is the first cell of each data row. With rows = 2 and cols =
                                // 5, i takes 5 and then 10, and stops at 15, the end of the second
                                // data row. Each row reads five cells from i, so at least five
                                // columns are assumed.
                                for (var i = cols; i < (rows + 1) * cols; i += cols)
                                {
                                    // A row whose first cell is not an integer is skipped without
                                    // any message.
                                    if (int.TryParse(t[i], out var id))
                                    {
                                        // The second to fourth cells go to the constructor as
                                        // text. The user group is passed as null and filled in
                                        // below, once the fifth cell parses.
                                        var tagUserGroup = new AccessManagerTagUserGroupClass(id, t[i + 1], t[i + 2], t[i + 3], null);
                                        // A row whose fifth cell does not parse as an integer is
                                        // dropped as well and never reaches the list.
                                        if (int.TryParse(t[i + 4], out var idUserGroup))
                                        {
                                            // FirstOrDefault takes the first group with a matching
                                            // id. When none matches, a new group named after the
                                            // id is created, for example id 7 gives "7 (n/a)", so
                                            // the row is kept rather than lost.
                                            tagUserGroup.UserGroup = userGroups.FirstOrDefault(c => c.Id == idUserGroup)??new AccessManagerUserGroupClass(idUserGroup, $"{idUserGroup} (n/a)",true);
                                            tagUserGroups.Add(tagUserGroup);
                                        }
                                    }
                                }
                                // OK is set even if some rows were skipped for unparsable cells;
                                // the glow state does not reflect partial results.
                                RefreshTagUserGroupGlowState = Effects.GlowBehavior.GlowState.OK;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(RefreshTagUserGroup)}: {Resources.Successful}", Classes.EnumMessageType.Info));
                            }
                            else
                            {
                                // A column check that fails while rows are present is reported as
                                // NoData, with nothing added to the list.
                                RefreshTagUserGroupGlowState = Effects.GlowBehavior.GlowState.Error;
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(RefreshTagUserGroup)}: {Resources.NoData}", Classes.EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            RefreshTagUserGroupGlowState = Effects.GlowBehavior.GlowState.Error;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(RefreshTagUserGroup)}: {Resources.NoData}", Classes.EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        RefreshTagUserGroupGlowState = Effects.GlowBehavior.GlowState.Error;
                        // Reply text, when present, is appended to the translated result flag, as
                        // in the add and delete tasks.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(RefreshTagUserGroup)}: {TranslateResultFlag.Translate(appResult.ResultFlag)}{(appResult.ResultData != null ? $": {System.Text.Encoding.UTF8.GetString(appResult.ResultData).TrimEnd('\0')}" : null)}", Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    RefreshTagUserGroupGlowState = Effects.GlowBehavior.GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(RefreshTagUserGroup)}: {Resources.Timeout}", Classes.EnumMessageType.Error));
                }
            }
            else
            {
                RefreshTagUserGroupGlowState = Effects.GlowBehavior.GlowState.Error;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {nameof(RefreshTagUserGroup)}: {TranslateReaderErrorCode.Translate(appResult.ReaderErrorCode)}", Classes.EnumMessageType.Error));
            }
            // Holds only the rows that parsed; on any error branch above it is still empty.
            return tagUserGroups;
        }
        #endregion
    }
}
