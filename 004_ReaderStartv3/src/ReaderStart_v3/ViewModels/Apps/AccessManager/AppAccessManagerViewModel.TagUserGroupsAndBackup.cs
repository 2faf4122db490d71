/*
 * Backs the access manager screen. It holds the database details, lookup lists, current selections
 * and log settings for each tab, and loads a tab's data when SelectedIndex changes. Property
 * setters raise change notifications. Selection and log-date setters also notify the Can… guard
 * properties that Caliburn.Micro uses to enable the matching actions. Tag user groups are shown
 * through a filtered ICollectionView, which SearchForName and the TagUserGroups setter keep in
 * step. Action methods set IsBusy around reader calls and load user groups before tag user groups,
 * because the tag user group refresh takes the user group list as input.
 */
using Caliburn.Micro;
using static Effects.GlowBehavior;
using Microsoft.Win32;
using MahApps.Metro.Controls;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Globals;
using ReaderStartV3.Interfaces;
using RRU4DotNet;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    [Export(typeof(AppAccessManagerViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    partial class AppAccessManagerViewModel : AppLicenseManagementClass, IHandle<CaliburnMessageClass>
    {
        /// <summary>
        /// Readonly, so these are assigned only in a constructor or initializer; _dialogManager
        /// shows the add, edit and delete dialogs below.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogManager _dialogManager;
        private readonly ApplicationSettings _applicationSettings;

        private string _sqliteVersion;
        private DateTime _sqliteDateTime;
        private bool _showTimeInUTC;
        private int _schemaVersion;
        /// <summary>
        /// Nullable so the log-enabled state can be unknown, which LogEnabled passes through
        /// unchanged.
        /// </summary>
        private bool? _logEnabled;
        /// <summary>
        /// Stored as a plain uint although LogDelay is exposed as uint?, so a null from the view is
        /// kept as 0.
        /// </summary>
        private uint _logDelay;
        private uint _heartbeat;

        private AccessManagerTagUserGroupClass _tagUserGroup;
        private AccessManagerUserGroupClass _userGroup;
        private AccessManagerOutputClass _output;
        private AccessManagerReadPointUserGroupOutputClass _readPointUserGroupOutput;
        private AccessManagerInputClass _input;
        private AccessManagerReadPointInputClass _readPointInput;
        private AccessManagerReadPointClass _readPoint;
        private AccessManagerReadPointAntennaClass _readPointAntenna;

        /// <summary>
        /// Each list is replaced as a whole by its property setter after a refresh; only _logs is
        /// ever changed in place, by ShowTimeInUTC.
        /// </summary>
        private List<AccessManagerTagUserGroupClass> _tagUserGroups;
        private List<AccessManagerUserGroupClass> _userGroups;
        private List<AccessManagerOutputClass> _outputs;
        private List<AccessManagerReadPointUserGroupOutputClass> _readPointUserGroupOutputs;
        private List<AccessManagerInputClass> _inputs;
        private List<AccessManagerReadPointInputClass> _readPointInputs;
        private List<AccessManagerReadPointClass> _readPoints;
        private List<AccessManagerReadPointAntennaClass> _readPointAntennas;
        private List<AccessManagerLogClass> _logs;

        private List<AccessManagerGPIOCardClass> _gpioCardsInput;
        private List<AccessManagerGPIOCardClass> _gpioCardsOutput;

        /// <summary>
        /// One GlowState per command button, with the type taken from the statically imported
        /// Effects.GlowBehavior; each is created once here and never reassigned in this code.
        /// </summary>
        private GlowState _backupDBGlowState = new GlowState();
        private GlowState _restoreDBGlowState = new GlowState();
        private GlowState _addTagUserGroupGlowState = new GlowState();
        private GlowState _deleteTagUserGroupGlowState = new GlowState();
        private GlowState _refreshTagUserGroupGlowState = new GlowState();
        private GlowState _editTagUserGroupGlowState = new GlowState();
        private GlowState _importTagUserGroupFromCSVGlowState = new GlowState();
        private GlowState _importTagUserGroupFromXMLGlowState = new GlowState();
        private GlowState _exportTagUserGroupToCSVGlowState = new GlowState();
        private GlowState _exportTagUserGroupToXMLGlowState = new GlowState();

        private GlowState _addUserGroupGlowState = new GlowState();
        private GlowState _deleteUserGroupGlowState = new GlowState();
        private GlowState _refreshUserGroupGlowState = new GlowState();
        private GlowState _editUserGroupGlowState = new GlowState();

        private GlowState _addOutputGlowState = new GlowState();
        private GlowState _deleteOutputGlowState = new GlowState();
        private GlowState _refreshOutputGlowState = new GlowState();
        private GlowState _editOutputGlowState = new GlowState();

        private GlowState _addReadPointUserGroupOutputGlowState = new GlowState();
        private GlowState _deleteReadPointUserGroupOutputGlowState = new GlowState();
        private GlowState _refreshReadPointUserGroupOutputGlowState = new GlowState();
        private GlowState _editReadPointUserGroupOutputGlowState = new GlowState();

        private GlowState _addInputGlowState = new GlowState();
        private GlowState _deleteInputGlowState = new GlowState();
        private GlowState _refreshInputGlowState = new GlowState();
        private GlowState _editInputGlowState = new GlowState();

        private GlowState _addReadPointInputGlowState = new GlowState();
        private GlowState _deleteReadPointInputGlowState = new GlowState();
        private GlowState _refreshReadPointInputGlowState = new GlowState();
        private GlowState _editReadPointInputGlowState = new GlowState();

        private GlowState _addReadPointGlowState = new GlowState();
        private GlowState _deleteReadPointGlowState = new GlowState();
        private GlowState _refreshReadPointGlowState = new GlowState();
        private GlowState _editReadPointGlowState = new GlowState();

        private GlowState _addReadPointAntennaGlowState = new GlowState();
        private GlowState _deleteReadPointAntennaGlowState = new GlowState();
        private GlowState _refreshReadPointAntennaGlowState = new GlowState();
        private GlowState _editReadPointAntennaGlowState = new GlowState();

        private GlowState _getLogByDateTimeGlowState = new GlowState();
        private GlowState _deleteLogByDateTimeGlowState = new GlowState();
        private GlowState _logSaveToCSVGlowState = new GlowState();
        private GlowState _logSaveToXMLGlowState = new GlowState();
        private GlowState _getLogEnabledGlowState = new GlowState();
        private GlowState _setLogEnabledGlowState = new GlowState();
        private GlowState _getLogDelayGlowState = new GlowState();
        private GlowState _setLogDelayGlowState = new GlowState();
        private GlowState _getLogDelayModeGlowState = new GlowState();
        private GlowState _setLogDelayModeGlowState = new GlowState();
        private GlowState _getHeartbeatGlowState = new GlowState();
        private GlowState _setHeartbeatGlowState = new GlowState();

        /// <summary>
        /// The globla reader shared data.
        /// </summary>
        public IGlobalReader GlobalReader { get; }

        public string SQLiteVersion
        {
            get
            {
                return _sqliteVersion;
            }
            set
            {
                if (_sqliteVersion != value)
                {
                    _sqliteVersion = value;
                    NotifyOfPropertyChange(nameof(SQLiteVersion));
                }
            }
        }

        public DateTime SQLiteDateTime
        {
            get
            {
                return _sqliteDateTime;
            }
            set
            {
                if (_sqliteDateTime != value)
                {
                    _sqliteDateTime = value;
                    NotifyOfPropertyChange(nameof(SQLiteDateTime));
                }
            }
        }

        public bool ShowTimeInUTC
        {
            get
            {
                return _showTimeInUTC;
            }
            set
            {
                if (_showTimeInUTC != value)
                {
                    _showTimeInUTC = value;
                    // _showTimeInUTC is already updated at this point, so both this line and the
                    // lambda below convert in the new direction. Going through the SQLiteDateTime
                    // setter raises its change notification. DateTime.ToUniversalTime and
                    // ToLocalTime depend on Kind. A Local-kind 12:00 at UTC+2 becomes a Utc-kind
                    // 10:00, and converting that back gives 12:00 again.
                    SQLiteDateTime = _showTimeInUTC ? _sqliteDateTime.ToUniversalTime() : _sqliteDateTime.ToLocalTime();
                    if (_logs != null)
                    {
                        // Log entries are converted in place. The Logs list itself is not
                        // replaced, so no Logs notification is raised here. Only the per-item
                        // DateTime setters can update the view.
                        _logs.Apply(c =>
                        {
                            c.DateTime = _showTimeInUTC ? c.DateTime.ToUniversalTime() : c.DateTime.ToLocalTime();
                        });
                    }
                    NotifyOfPropertyChange(nameof(ShowTimeInUTC));
                }
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    // The returned Task is not awaited, so the setter continues and raises
                    // SelectedIndex while the tab's data is still loading. IsBusy signals the load
                    // instead.
                    SelectedIndexChanged(_selectedIndex);
                    NotifyOfPropertyChange(nameof(SelectedIndex));
                }
            }
        }

        /// <summary>
        /// Loads the data for the tab at the given index. Tabs are identified only by their
        /// position, so the case numbers must match the tab order in the view. The work runs only
        /// while IsAlive is true. IsBusy stays true across every awaited call, and an index with no
        /// case just sets and clears IsBusy.
        /// </summary>
        private async Task SelectedIndexChanged(int newSelectedIndex)
        {
            if (IsAlive == true)
            {
                IsBusy = true;

                switch (newSelectedIndex)
                {
                    // General tab: the SQLite version is always read. Each AppVersion check below
                    // adds more reads. The hardware and license keys use a strict greater-than
                    // check, while the other checks include equality.
                    case 0:
                        await GetSQLiteVersionTask();
                        if (AppVersion.GreaterEqualV10400)
                        {
                            await GetSQLiteDateTimeTask();
                            await GetLogEnabledTask();
                        }
                        if (AppVersion.GreaterEqualV10700)
                        {
                            await GetLogDelayTask();
                            await GetLogDelayModeTask();
                        }
                        if (AppVersion.GreaterEqualV10800)
                        {
                            await GetHeartbeatTask();
                        }
                        if (AppVersion.GreaterV10800)
                        {
                            await GetHardwareKeyTask();
                            await GetLicenseKeyTask();
                        }
                        break;
                    case 1:
                        // The result is assigned here so the bound list is replaced. Cases 3, 4
                        // and 5 assign no result in this method.
                        UserGroups = await RefreshUserGroupsTask();
                        break;
                    case 2:
                        ReadPoints = await RefreshReadPointsTask();
                        break;
                    case 3:
                        await RefreshReadPointAntennaTask();
                        break;

                    case 4:
                        await RefreshInputsTask();
                        break;

                    case 5:
                        await RefreshReadPointInputTask();
                        break;

                    case 6:
                        Outputs = await RefreshOutputsTask();
                        break;

                    // Read points, user groups and outputs are loaded first because the combined
                    // refresh takes all three lists as arguments. Swapping the order would pass it
                    // stale or null lists.
                    case 7:
                        ReadPoints = await RefreshReadPointsTask();
                        UserGroups = await RefreshUserGroupsTask();
                        Outputs = await RefreshOutputsTask();
                        ReadPointUserGroupOutputs = await RefreshReadPointUserGroupOutputTask(ReadPoints, UserGroups, Outputs);
                        break;

                    // User groups must be loaded first because the tag user group refresh takes
                    // them as input.
                    case 8:
                        UserGroups = await RefreshUserGroupsTask();
                        TagUserGroups = await RefreshTagUserGroupsTask(UserGroups);
                        break;

                    // Log tab: a default window is filled in only for a bound still at
                    // DateTime.MinValue. Loaded at 15:30 on a given day, the range runs from 00:00
                    // of the previous day to 00:00 of the next day. The setters turn null into
                    // 1970-01-01 rather than MinValue, so clearing a date picker does not bring
                    // these defaults back.
                    case 9:
                        if (_logFromDate == DateTime.MinValue)
                        {
                            LogFromDate = DateTime.Now.Date - TimeSpan.FromDays(1);
                            LogFromTime = TimeSpan.Zero;
                        }
                        if (_logToDate == DateTime.MinValue)
                        {
                            LogToDate = DateTime.Now.Date + TimeSpan.FromDays(1);
                            LogToTime = TimeSpan.Zero;
                        }
                        break;
                }
                IsBusy = false;
            }
        }

        #region Tag User Group / Users

        /// <summary>
        /// Text typed into the tag user group search box; a null or empty value means no filter.
        /// </summary>
        private string _searchForName;

        public string SearchForName
        {
            get
            {
                return _searchForName;
            }
            set
            {
                if (_searchForName != value)
                {
                    _searchForName = value;
                    if (TagUserGroupsView != null)
                    {
                        if (_searchForName != null && _searchForName.Length > 0)
                        {
                            // Case-insensitive substring match on Name using ToLower. For example,
                            // "ANN" matches "Joanna". The null-conditional chain with == true
                            // hides entries with a null Name while a filter is active. The lambda
                            // reads _searchForName each time the view refreshes.
                            TagUserGroupsView.Filter = matcher => { return (matcher as AccessManagerTagUserGroupClass)?.Name?.ToLower().Contains(_searchForName.ToLower()) == true; };
                        }
                        else
                        {
                            // Removing the filter shows every tag user group again.
                            TagUserGroupsView.Filter = null;
                        }
                    }
                    NotifyOfPropertyChange(nameof(SearchForName));
                }
            }
        }

        private ICollectionView _tagUserGroupsView;
        public ICollectionView TagUserGroupsView
        {
            get
            {
                return _tagUserGroupsView;
            }
            set
            {
                // No equality check, so every assignment raises a notification, even when the same
                // view or null is set.
                _tagUserGroupsView = value;
                NotifyOfPropertyChange(nameof(TagUserGroupsView));
            }
        }

        public List<AccessManagerTagUserGroupClass> TagUserGroups
        {
            get
            {
                return _tagUserGroups;
            }
            set
            {
                _tagUserGroups = value;
                // CollectionViewSource.GetDefaultView returns the view for this particular list. A
                // newly loaded list therefore comes with a view that has no filter, which is why
                // the current search text is applied again below. A null list leaves the view
                // null, and SearchForName then skips filtering.
                TagUserGroupsView = _tagUserGroups == null ? null : CollectionViewSource.GetDefaultView(_tagUserGroups);
                if (TagUserGroupsView != null)
                {
                    // Same predicate as in SearchForName, so a search stays in effect across
                    // refreshes; changing one copy without the other would make the two behave
                    // differently.
                    if (_searchForName != null && _searchForName.Length > 0)
                    {
                        TagUserGroupsView.Filter = matcher => { return (matcher as AccessManagerTagUserGroupClass)?.Name?.ToLower().Contains(_searchForName.ToLower()) == true; };
                    }
                    else
                    {
                        TagUserGroupsView.Filter = null;
                    }
                }
                NotifyOfPropertyChange(nameof(TagUserGroups));
            }
        }

        public List<AccessManagerUserGroupClass> UserGroups
        {
            get
            {
                return _userGroups;
            }
            set
            {
                // The list setters have no equality check, so each refresh notifies the view even
                // when the same list instance is assigned again.
                _userGroups = value;
                NotifyOfPropertyChange(nameof(UserGroups));
            }
        }

        public List<AccessManagerOutputClass> Outputs
        {
            get
            {
                return _outputs;
            }
            set
            {
                _outputs = value;
                NotifyOfPropertyChange(nameof(Outputs));
            }
        }

        public List<AccessManagerReadPointUserGroupOutputClass> ReadPointUserGroupOutputs
        {
            get
            {
                return _readPointUserGroupOutputs;
            }
            set
            {
                _readPointUserGroupOutputs = value;
                NotifyOfPropertyChange(nameof(ReadPointUserGroupOutputs));
            }
        }

        public List<AccessManagerInputClass> Inputs
        {
            get
            {
                return _inputs;
            }
            set
            {
                _inputs = value;
                NotifyOfPropertyChange(nameof(Inputs));
            }
        }

        public List<AccessManagerReadPointInputClass> ReadPointInputs
        {
            get
            {
                return _readPointInputs;
            }
            set
            {
                _readPointInputs = value;
                NotifyOfPropertyChange(nameof(ReadPointInputs));
            }
        }

        public List<AccessManagerReadPointClass> ReadPoints
        {
            get
            {
                return _readPoints;
            }
            set
            {
                _readPoints = value;
                NotifyOfPropertyChange(nameof(ReadPoints));
            }
        }

        public List<AccessManagerReadPointAntennaClass> ReadPointAntennas
        {
            get
            {
                return _readPointAntennas;
            }
            set
            {
                _readPointAntennas = value;
                NotifyOfPropertyChange(nameof(ReadPointAntennas));
            }
        }

        public AccessManagerTagUserGroupClass TagUserGroup
        {
            get
            {
                return _tagUserGroup;
            }
            set
            {
                // Selection setters notify only on an actual change. They also raise the matching
                // CanEdit and CanDelete guards, so Caliburn.Micro re-evaluates whether those
                // buttons are enabled for the new selection or for no selection.
                if (_tagUserGroup != value)
                {
                    _tagUserGroup = value;
                    NotifyOfPropertyChange(nameof(TagUserGroup));
                    NotifyOfPropertyChange(() => CanEditTagUserGroup);
                    NotifyOfPropertyChange(() => CanDeleteTagUserGroup);
                }
            }
        }

        public AccessManagerUserGroupClass UserGroup
        {
            get
            {
                return _userGroup;
            }
            set
            {
                if (_userGroup != value)
                {
                    _userGroup = value;
                    NotifyOfPropertyChange(nameof(UserGroup));
                    NotifyOfPropertyChange(() => CanEditUserGroup);
                    NotifyOfPropertyChange(() => CanDeleteUserGroup);
                }
            }
        }

        public AccessManagerOutputClass Output
        {
            get
            {
                return _output;
            }
            set
            {
                if (_output != value)
                {
                    _output = value;
                    NotifyOfPropertyChange(nameof(Output));
                    NotifyOfPropertyChange(() => CanEditOutput);
                    NotifyOfPropertyChange(() => CanDeleteOutput);
                }
            }
        }

        public AccessManagerReadPointUserGroupOutputClass ReadPointUserGroupOutput
        {
            get
            {
                return _readPointUserGroupOutput;
            }
            set
            {
                if (_readPointUserGroupOutput != value)
                {
                    _readPointUserGroupOutput = value;
                    NotifyOfPropertyChange(nameof(ReadPointUserGroupOutput));
                    NotifyOfPropertyChange(() => CanEditReadPointUserGroupOutput);
                    NotifyOfPropertyChange(() => CanDeleteReadPointUserGroupOutput);
                }
            }
        }

        public AccessManagerInputClass Input
        {
            get
            {
                return _input;
            }
            set
            {
                if (_input != value)
                {
                    _input = value;
                    NotifyOfPropertyChange(nameof(Input));
                    NotifyOfPropertyChange(() => CanEditInput);
                    NotifyOfPropertyChange(() => CanDeleteInput);
                }
            }
        }

        public AccessManagerReadPointInputClass ReadPointInput
        {
            get
            {
                return _readPointInput;
            }
            set
            {
                if (_readPointInput != value)
                {
                    _readPointInput = value;
                    NotifyOfPropertyChange(nameof(ReadPointInput));
                    NotifyOfPropertyChange(() => CanEditReadPointInput);
                    NotifyOfPropertyChange(() => CanDeleteReadPointInput);
                }
            }
        }

        public AccessManagerReadPointClass ReadPoint
        {
            get
            {
                return _readPoint;
            }
            set
            {
                if (_readPoint != value)
                {
                    _readPoint = value;
                    NotifyOfPropertyChange(nameof(ReadPoint));
                    NotifyOfPropertyChange(() => CanEditReadPoint);
                    NotifyOfPropertyChange(() => CanDeleteReadPoint);
                }
            }
        }

        public AccessManagerReadPointAntennaClass ReadPointAntenna
        {
            get
            {
                return _readPointAntenna;
            }
            set
            {
                if (_readPointAntenna != value)
                {
                    _readPointAntenna = value;
                    NotifyOfPropertyChange(nameof(ReadPointAntenna));
                    NotifyOfPropertyChange(() => CanEditReadPointAntenna);
                    NotifyOfPropertyChange(() => CanDeleteReadPointAntenna);
                }
            }
        }

        #endregion

        public List<AccessManagerGPIOCardClass> GPIOCardsInput
        {
            get
            {
                return _gpioCardsInput;
            }
            set
            {
                _gpioCardsInput = value;
                NotifyOfPropertyChange(nameof(GPIOCardsInput));
            }
        }

        public List<AccessManagerGPIOCardClass> GPIOCardsOutput
        {
            get
            {
                return _gpioCardsOutput;
            }
            set
            {
                _gpioCardsOutput = value;
                NotifyOfPropertyChange(nameof(GPIOCardsOutput));
            }
        }

        public List<AccessManagerLogClass> Logs
        {
            get
            {
                return _logs;
            }
            set
            {
                _logs = value;
                NotifyOfPropertyChange(nameof(Logs));
            }
        }

        public DateTime? LogFromDate
        {
            get
            {
                return _logFromDate;
            }
            set
            {
                // A null date from the picker is stored as 1970-01-01, and the getter then returns
                // that value instead of null. Each change to a log bound also re-raises both log
                // query guards.
                var newValue = value ?? new DateTime(1970, 1, 1);
                if (_logFromDate != newValue)
                {
                    _logFromDate = newValue;
                    NotifyOfPropertyChange(nameof(LogFromDate));
                    NotifyOfPropertyChange(() => CanGetLogByDateTime);
                    NotifyOfPropertyChange(() => CanDeleteLogByDateTime);
                }
            }
        }

        public DateTime? LogToDate
        {
            get
            {
                return _logToDate;
            }
            set
            {
                var newValue = value ?? new DateTime(1970, 1, 1);
                if (_logToDate != newValue)
                {
                    _logToDate = newValue;
                    NotifyOfPropertyChange(nameof(LogToDate));
                    NotifyOfPropertyChange(() => CanGetLogByDateTime);
                    NotifyOfPropertyChange(() => CanDeleteLogByDateTime);
                }
            }
        }

        public TimeSpan? LogFromTime
        {
            get
            {
                return _logFromTime;
            }
            set
            {
                // A null time is stored as TimeSpan.Zero, meaning midnight of the chosen date.
                var newValue = value ?? TimeSpan.Zero;
                if (_logFromTime != newValue)
                {
                    _logFromTime = newValue;
                    NotifyOfPropertyChange(nameof(LogFromTime));
                    NotifyOfPropertyChange(() => CanGetLogByDateTime);
                    NotifyOfPropertyChange(() => CanDeleteLogByDateTime);
                }
            }
        }

        public TimeSpan? LogToTime
        {
            get
            {
                return _logToTime;
            }
            set
            {
                var newValue = value ?? TimeSpan.Zero;
                if (_logToTime != newValue)
                {
                    _logToTime = newValue;
                    NotifyOfPropertyChange(nameof(LogToTime));
                    NotifyOfPropertyChange(() => CanGetLogByDateTime);
                    NotifyOfPropertyChange(() => CanDeleteLogByDateTime);
                }
            }
        }

        public bool? LogEnabled
        {
            get
            {
                return _logEnabled;
            }
            set
            {
                if (_logEnabled != value)
                {
                    _logEnabled = value;
                    NotifyOfPropertyChange(nameof(LogEnabled));
                    // Only CanSetLogEnabled depends on this value, so only that guard is
                    // re-raised.
                    NotifyOfPropertyChange(() => CanSetLogEnabled);
                }
            }
        }

        public uint? LogDelay
        {
            get
            {
                return _logDelay;
            }
            set
            {
                // A null input is stored as 0, so the getter never returns null even though the
                // type is nullable. The same applies to Heartbeat.
                uint newValue = value ?? 0;
                if (_logDelay != newValue)
                {
                    _logDelay = newValue;
                    NotifyOfPropertyChange(nameof(LogDelay));
                }
            }
        }

        public AccessManagerLogDelayModeClass LogDelayMode
        {
            get
            {
                return _logDelayMode;
            }
            set
            {
                if (_logDelayMode != value)
                {
                    _logDelayMode = value;
                    NotifyOfPropertyChange(nameof(LogDelayMode));
                }
            }
        }

        public uint? Heartbeat
        {
            get
            {
                return _heartbeat;
            }
            set
            {
                uint newValue = value ?? 0;
                if (_heartbeat != newValue)
                {
                    _heartbeat = newValue;
                    NotifyOfPropertyChange(nameof(Heartbeat));
                }
            }
        }

        public int SchemaVersion
        {
            get
            {
                return _schemaVersion;
            }
            set
            {
                if (_schemaVersion != value)
                {
                    _schemaVersion = value;
                    NotifyOfPropertyChange(nameof(SchemaVersion));
                    // The two visibility properties are computed from _schemaVersion, so they must
                    // be re-raised whenever it changes.
                    NotifyOfPropertyChange(() => SchemaVersion1Visibility);
                    NotifyOfPropertyChange(() => SchemaVersion4Visibility);
                }
            }
        }

        public Visibility SchemaVersion1Visibility
        {
            // Shown once the schema version is at least 1. At version 0 both sections are
            // collapsed, at 2 only this one is visible, and at 4 or higher both are visible.
            get { return _schemaVersion < 1 ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility SchemaVersion4Visibility
        {
            get { return _schemaVersion < 4 ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Reads the application version from the reader and stores it in AppVersion, whose version
        /// checks gate the reads in SelectedIndexChanged.
        /// </summary>
        private async Task GetAppVersionTask()
        {
            // Zero defaults mean that any failed or short reply still results in AppVersion.Set(0,
            // 0, 0, 0).
            ushort hVer = 0;
            ushort lVer = 0;
            ushort subVer = 0;
            uint build = 0;

            var result = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.GetVersion);
            // Accepted only when there is no reader error, no timeout and no result error.
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR && result.Timeout == false && result.ResultFlag == tResultFlag.NOERROR)
            {
                // The reply needs at least 10 bytes. The null-conditional gives a null length for
                // missing data, and comparing null with 9 is false.
                if (result.ResultData?.Length > 9)
                {
                    // Each part is little-endian. Bytes 01 00 give hVer 1, and bytes 02 00 in
                    // positions 2 and 3 give lVer 2.
                    hVer = (ushort)((result.ResultData[0]) | (result.ResultData[1] << 8));
                    lVer = (ushort)((result.ResultData[2]) | (result.ResultData[3] << 8));
                    subVer = (ushort)((result.ResultData[4]) | (result.ResultData[5] << 8));
                    // Build is a 32-bit little-endian value from bytes 6 to 9. Shifting byte 9 by
                    // 24 can give a negative int when that byte is 0x80 or more, but the cast to
                    // uint keeps the bit pattern, so the value is still correct.
                    build = result.ResultData[6] | (uint)(result.ResultData[7] << 8) | (uint)(result.ResultData[8] << 16) | (uint)(result.ResultData[9] << 24);
                }
            }
            AppVersion.Set(hVer, lVer, subVer, build);
        }

        /// <summary>
        /// Backup the existing database file
        /// </summary>
        public async void BackupDB()
        {
            // The filter label is built from Name, and only .db files are offered.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = Name + " DB|*.db"
            };
            // Nothing happens when the dialog is cancelled; IsBusy is set only around the actual
            // backup.
            if (saveFileDialog.ShowDialog(Application.Current.MainWindow) == true)
            {
                IsBusy = true;

                await BackupDBTask(saveFileDialog.FileName);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Restore the existing database file from backup.
        /// This will overwrite the current working "access manager" database.
        /// </summary>
        public async void RestoreDB()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = Name + " DB|*.db"
            };
            if (openFileDialog.ShowDialog(Application.Current.MainWindow) == true)
            {
                IsBusy = true;

                // After the restore, the stored license key, log settings and heartbeat are read
                // again, so the screen shows the values from the restored database. These reads
                // are not gated by AppVersion, unlike the ones in SelectedIndexChanged.
                await RestoreDBTask(openFileDialog.FileName);

                await GetLicenseKeyTask();
                await GetLogEnabledTask();
                await GetLogDelayModeTask();
                await GetLogDelayTask();
                await GetHeartbeatTask();

                IsBusy = false;
            }
        }

        /// <summary>
        /// Add Tag User
        /// </summary>
        public async void AddTagUserGroup()
        {
            // An Id of -1 marks a group that has not been stored yet. The dialog receives this
            // same object, and AddTagUserGroupTask later stores that object, so the values entered
            // in the dialog reach the add only if the dialog writes them into it.
            var tagGroup = new AccessManagerTagUserGroupClass(-1, null, null, null, null);

            IsBusy = true;
            // User groups are loaded before the dialog opens so it can offer the current list.
            // IsBusy is cleared before the dialog is shown, so the screen is not marked busy while
            // the user edits.
            UserGroups = await RefreshUserGroupsTask();
            IsBusy = false;

            var viewModel = new WindowAccessManagerAddEditTagUserGroupViewModel(tagGroup, UserGroups, EnumAddEditDelete.Add);

            var result = await _dialogManager.ShowDialogAsync(viewModel, null, true);
            if (result == true)
            {
                IsBusy = true;
                await AddTagUserGroupTask(tagGroup);
                // Both lists are reloaded in this order, because the tag user group refresh takes
                // the new user group list.
                UserGroups = await RefreshUserGroupsTask();
                TagUserGroups = await RefreshTagUserGroupsTask(UserGroups);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Caliburn.Micro guard for DeleteTagUserGroup, re-raised by the TagUserGroup setter
        /// whenever the selection changes.
        /// </summary>
        public bool CanDeleteTagUserGroup { get => _tagUserGroup != null; }

        /// <summary>
        /// Delete Tag User 
        /// </summary>
        public async void DeleteTagUserGroup()
        {
            IsBusy = true;
            UserGroups = await RefreshUserGroupsTask();
            IsBusy = false;

            // The selected group is shown in delete mode for confirmation, using the same dialog
            // as add. The guard above keeps _tagUserGroup from being null when this is reached
            // through the button.
            var viewModel = new WindowAccessManagerAddEditTagUserGroupViewModel(_tagUserGroup, UserGroups, EnumAddEditDelete.Delete);

            var result = await _dialogManager.ShowDialogAsync(viewModel, null, true);
            if (result == true)
            {
                IsBusy = true;
                // The delete uses the _tagUserGroup field, which is read again after the dialog
                // closes, so it must not change while the dialog is open.
                await DeleteTagUserGroupTask(_tagUserGroup);
                UserGroups = await RefreshUserGroupsTask();
                TagUserGroups = await RefreshTagUserGroupsTask(UserGroups);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Refreash Tag User 
        /// </summary>
        public async void RefreshTagUserGroup()
        {
            // Reloads user groups and then tag user groups, in the same order that tab 8 uses.
            IsBusy = true;
            UserGroups = await RefreshUserGroupsTask();
            TagUserGroups = await RefreshTagUserGroupsTask(UserGroups);
            IsBusy = false;
        }

        /// <summary>
        /// Caliburn.Micro guard for the edit action. Like CanDeleteTagUserGroup, it only requires a
        /// selection and is re-raised by the TagUserGroup setter.
        /// </summary>
        public bool CanEditTagUserGroup { get => _tagUserGroup != null; }
    }
}
