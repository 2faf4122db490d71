/*
 * Handles the access manager screen's actions for user groups, outputs, read point to user group
 * to output links, inputs, read point inputs, read points, read point antennas, the log and the
 * heartbeat, and holds the glow states of several buttons. Most table actions follow one pattern:
 * build a working object, load any lookup lists its dialog needs, show an add, edit or delete
 * dialog through _dialogManager, and only when that returns true run the matching task and reload
 * the affected list. Caliburn.Micro pairs each CanX property with the method X by name, so a
 * button is enabled only while its guard holds, mostly while a row of that table is selected.
 * IsBusy is raised around the awaited work and lowered once it completes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Caliburn.Micro;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Interfaces;
namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    internal partial class AppAccessManagerViewModel : AppLicenseManagementClass, IHandle<CaliburnMessageClass>
    {
        #region User Groups
        /// <summary>
        /// Caliburn.Micro invokes this from the view, so it is async void and nothing awaits it.
        /// </summary>
        public async void AddUserGroup()
        {
            // Starts from a new group with Id -1, no name and a false flag; the dialog fills this
            // instance in place, so after a confirmed dialog the same object carries the entered
            // values into AddUserGroupTask.
            var userGroup = new AccessManagerUserGroupClass(-1, null, false);
            var addEditDeleteViewModel = new WindowAccessManagerAddEditUserGroupViewModel(userGroup, EnumAddEditDelete.Add);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            // The result is compared with true, so any other outcome, such as a cancelled or
            // closed dialog, leaves the table and the store untouched.
            if (result == true)
            {
                // IsBusy is raised only after the dialog has closed, so the window stays usable
                // while the user types, and it is lowered once both the add and the reload have
                // finished.
                IsBusy = true;
                await AddUserGroupTask(userGroup);
                // The whole list is reloaded rather than the new object being inserted, so the
                // table shows the reloaded data and not the local object.
                UserGroups = await RefreshUserGroupsTask();
                IsBusy = false;
            }
        }
        /// <summary>
        /// Enables the delete button only while a group row is selected into _userGroup.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanDeleteUserGroup
        {
            get { return _userGroup != null; }
        }

        public async void DeleteUserGroup()
        {
            // Delete hands the selected object itself to the dialog, whereas the edit path works
            // on a copy.
            var addEditDeleteViewModel = new WindowAccessManagerAddEditUserGroupViewModel(_userGroup, EnumAddEditDelete.Delete);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                await DeleteUserGroupTask(_userGroup);
                UserGroups = await RefreshUserGroupsTask();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reloads the user group list on demand, with IsBusy raised for the duration of the load.
        /// </summary>
        public async void RefreshUserGroup()
        {
            IsBusy = true;
            UserGroups = await RefreshUserGroupsTask();
            IsBusy = false;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanEditUserGroup
        {
            // The same selection test as CanDeleteUserGroup, so edit and delete enable together.
            get { return _userGroup != null; }
        }

        public async void EditUserGroup()
        {
            // Edits a copy of the selected group, so cancelling the dialog leaves _userGroup, and
            // the row bound to it, unchanged; only Id and Name are carried over.
            var userGroup = new AccessManagerUserGroupClass(_userGroup.Id, _userGroup.Name, false);
            var addEditDeleteViewModel = new WindowAccessManagerAddEditUserGroupViewModel(userGroup, EnumAddEditDelete.Edit);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                // The edited name is written back onto the selected object before the task runs,
                // because EditUserGroupTask is given _userGroup and not the copy.
                _userGroup.Name = userGroup.Name;
                await EditUserGroupTask(_userGroup);
                UserGroups = await RefreshUserGroupsTask();
                IsBusy = false;
            }
        }
        #endregion

        #region Outputs
        public async void AddOutput()
        {
            // A new output with Id -1, no name, card or output key, and zero duration and colour;
            // the dialog fills these fields in place.
            var output = new AccessManagerOutputClass(-1, (string)null, (AccessManagerGPIOCardClass)null, (IKeyValue)null, 0, 0u, false);
            IsBusy = true;
            // The GPIO card list is reloaded before the dialog opens so its card choices are
            // current; IsBusy covers only this load and is lowered again before the dialog
            // appears.
            GPIOCardsOutput = await RefreshGPIOCardsOutputTask();
            IsBusy = false;
            // The dialog receives the freshly loaded card list along with the output it edits.
            var addEditDeleteViewModel = new WindowAccessManagerAddEditOutputViewModel(output, GPIOCardsOutput, EnumAddEditDelete.Add);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                await AddOutputTask(output);
                Outputs = await RefreshOutputsTask();
                IsBusy = false;
            }
        }
        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanDeleteOutput
        {
            // Enables the delete button only while an output row is selected into _output.
            get { return _output != null; }
        }

        public async void DeleteOutput()
        {
            IsBusy = true;
            // Delete loads the card list too, because its dialog is built with the same card list
            // as the add and edit dialogs.
            GPIOCardsOutput = await RefreshGPIOCardsOutputTask();
            IsBusy = false;
            var addEditDeleteViewModel = new WindowAccessManagerAddEditOutputViewModel(_output, GPIOCardsOutput, EnumAddEditDelete.Delete);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                // The selected output itself is passed to the delete task, then the output list is
                // reloaded.
                await DeleteOutputTask(_output);
                Outputs = await RefreshOutputsTask();
                IsBusy = false;
            }
        }

        public async void RefreshOutput()
        {
            IsBusy = true;
            // Reloads only the outputs; the GPIO card list is loaded by the add, edit and delete
            // paths instead.
            Outputs = await RefreshOutputsTask();
            IsBusy = false;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanEditOutput
        {
            get { return _output != null; }
        }

        public async void EditOutput()
        {
            // Copies every editable field of the selected output into a fresh object, so the
            // dialog can change them and a cancel discards the changes; the trailing false matches
            // the add path.
            var output = new AccessManagerOutputClass(_output.Id, _output.Name, _output.Card, _output.Output, _output.Duration, _output.Color, false);
            IsBusy = true;
            GPIOCardsOutput = await RefreshGPIOCardsOutputTask();
            IsBusy = false;
            var addEditDeleteViewModel = new WindowAccessManagerAddEditOutputViewModel(output, GPIOCardsOutput, EnumAddEditDelete.Edit);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                // All five edited fields are written back onto _output before EditOutputTask runs;
                // a field that the dialog can change has to be listed both in the copy above and
                // here, or the edit will not reach the task.
                _output.Name = output.Name;
                _output.Card = output.Card;
                _output.Output = output.Output;
                _output.Duration = output.Duration;
                _output.Color = output.Color;
                await EditOutputTask(_output);
                Outputs = await RefreshOutputsTask();
                IsBusy = false;
            }
        }
        #endregion

        #region Read Point User Group Outputs
        public async void AddReadPointUserGroupOutput()
        {
            // A link record with Id -1 and no read point, user group or output; the dialog picks
            // all three from the lists loaded next.
            var readPointUserGroupOutput = new AccessManagerReadPointUserGroupOutputClass(-1, (AccessManagerReadPointClass)null, (AccessManagerUserGroupClass)null, (AccessManagerOutputClass)null);
            IsBusy = true;
            // The three lookup lists are loaded one after another, each awaited, and stored in the
            // public properties that the dialog and the later rebuild both use.
            ReadPoints = await RefreshReadPointsTask();
            UserGroups = await RefreshUserGroupsTask();
            Outputs = await RefreshOutputsTask();
            IsBusy = false;
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointUserGroupOutputViewModel(readPointUserGroupOutput, ReadPoints, UserGroups, Outputs, EnumAddEditDelete.Add);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                // The same instance the dialog filled is what gets added.
                await AddReadPointUserGroupOutputTask(readPointUserGroupOutput);
                // We may have new Read Points, User Groups or Outputs
                ReadPoints = await RefreshReadPointsTask();
                UserGroups = await RefreshUserGroupsTask();
                Outputs = await RefreshOutputsTask();
                // The link table is rebuilt from the three lists reloaded just above, so those
                // lists have to be refreshed first and in this order.
                ReadPointUserGroupOutputs = await RefreshReadPointUserGroupOutputTask(ReadPoints, UserGroups, Outputs);
                IsBusy = false;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanDeleteReadPointUserGroupOutput
        {
            // Enables the delete button only while a link row is selected into
            // _readPointUserGroupOutput.
            get { return _readPointUserGroupOutput != null; }
        }

        public async void DeleteReadPointUserGroupOutput()
        {
            IsBusy = true;
            // Delete loads the same three lookup lists as add, since its dialog takes them too.
            ReadPoints = await RefreshReadPointsTask();
            UserGroups = await RefreshUserGroupsTask();
            Outputs = await RefreshOutputsTask();
            IsBusy = false;
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointUserGroupOutputViewModel(_readPointUserGroupOutput, ReadPoints, UserGroups, Outputs, EnumAddEditDelete.Delete);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                // The selected link itself is deleted, then all three lists and the link table are
                // reloaded in the same order as after an add.
                await DeleteReadPointUserGroupOutputTask(_readPointUserGroupOutput);
                // We may have new Read Points, User Groups or Outputs
                ReadPoints = await RefreshReadPointsTask();
                UserGroups = await RefreshUserGroupsTask();
                Outputs = await RefreshOutputsTask();
                ReadPointUserGroupOutputs = await RefreshReadPointUserGroupOutputTask(ReadPoints, UserGroups, Outputs);
                IsBusy = false;
            }
        }

        public async void RefreshReadPointUserGroupOutput()
        {
            IsBusy = true;
            // RefreshReadPointUserGroupOutputTask takes the three lookup lists as input, so they
            // are reloaded before the link table is rebuilt from them.
            ReadPoints = await RefreshReadPointsTask();
            UserGroups = await RefreshUserGroupsTask();
            Outputs = await RefreshOutputsTask();
            ReadPointUserGroupOutputs = await RefreshReadPointUserGroupOutputTask(ReadPoints, UserGroups, Outputs);
            IsBusy = false;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanEditReadPointUserGroupOutput
        {
            get { return _readPointUserGroupOutput != null; }
        }

        public async void EditReadPointUserGroupOutput()
        {
            // Copies the Id and the three linked objects into a new record, so the dialog can
            // change which read point, group or output is linked without touching the selected row
            // until it is confirmed.
            var readPointUserGroupOutput = new AccessManagerReadPointUserGroupOutputClass(_readPointUserGroupOutput.Id, _readPointUserGroupOutput.ReadPoint, _readPointUserGroupOutput.UserGroup, _readPointUserGroupOutput.Output);
            // These lookup loads run before the dialog opens and without IsBusy being raised.
            ReadPoints = await RefreshReadPointsTask();
            UserGroups = await RefreshUserGroupsTask();
            Outputs = await RefreshOutputsTask();
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointUserGroupOutputViewModel(readPointUserGroupOutput, ReadPoints, UserGroups, Outputs, EnumAddEditDelete.Edit);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                // Only the three references are copied back; Id stays that of the selected link.
                _readPointUserGroupOutput.ReadPoint = readPointUserGroupOutput.ReadPoint;
                _readPointUserGroupOutput.UserGroup = readPointUserGroupOutput.UserGroup;
                _readPointUserGroupOutput.Output = readPointUserGroupOutput.Output;
                await EditReadPointUserGroupOutputTask(_readPointUserGroupOutput);
                // After an edit only the link table is rebuilt, reusing the lookup lists that were
                // loaded before the dialog opened.
                ReadPointUserGroupOutputs = await RefreshReadPointUserGroupOutputTask(ReadPoints, UserGroups, Outputs);
                IsBusy = false;
            }
        }
        #endregion

        #region Inputs
        public async void AddInput()
        {
            // The GPIO input card list comes from a synchronous call, unlike the awaited output
            // card load, and is stored before the dialog is built.
            GPIOCardsInput = RefreshGPIOCardsInput();
            // A new input with Id -1 and no name, card or input key; the dialog fills it.
            var input = new AccessManagerInputClass(-1, (string)null, (AccessManagerGPIOCardClass)null, (IKeyValue)null, false);
            var addEditDeleteViewModel = new WindowAccessManagerAddEditInputViewModel(input, GPIOCardsInput, EnumAddEditDelete.Add);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                await AddInputTask(input);
                // Reloads the inputs once the add has finished.
                await RefreshInputsTask();
                IsBusy = false;
            }
        }
        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanDeleteInput
        {
            // Enables the delete button only while an input row is selected into _input.
            get { return _input != null; }
        }

        public async void DeleteInput()
        {
            // Delete loads the input cards as well, since its dialog takes the card list.
            GPIOCardsInput = RefreshGPIOCardsInput();
            var addEditDeleteViewModel = new WindowAccessManagerAddEditInputViewModel(_input, GPIOCardsInput, EnumAddEditDelete.Delete);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                await DeleteInputTask(_input);
                await RefreshInputsTask();
                IsBusy = false;
            }
        }

        public async void RefreshInput()
        {
            IsBusy = true;
            // Reloads the inputs on demand, with IsBusy raised during the load.
            await RefreshInputsTask();
            IsBusy = false;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanEditInput
        {
            get { return _input != null; }
        }

        public async void EditInput()
        {
            // Copies Id, Name, Card and Input into a new object so the dialog can change them
            // without touching the selected row until confirmed.
            var input = new AccessManagerInputClass(_input.Id, _input.Name, _input.Card, _input.Input, false);
            GPIOCardsInput = RefreshGPIOCardsInput();
            var addEditDeleteViewModel = new WindowAccessManagerAddEditInputViewModel(input, GPIOCardsInput, EnumAddEditDelete.Edit);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                // The three edited fields are written back onto _input, which is the object passed
                // to EditInputTask.
                _input.Name = input.Name;
                _input.Card = input.Card;
                _input.Input = input.Input;
                await EditInputTask(_input);
                await RefreshInputsTask();
                IsBusy = false;
            }
        }
        #endregion

        #region Read Point Inputs
        public async void AddReadPointInput()
        {
            // A link with Id -1 and no read point or input; the read point and input lists loaded
            // next give the dialog its choices.
            var readPointInput = new AccessManagerReadPointInputClass(-1, (AccessManagerReadPointClass)null, (AccessManagerInputClass)null);
            ReadPoints = await RefreshReadPointsTask();
            // Here the input list returned by RefreshInputsTask is stored into Inputs so the
            // dialog can offer it.
            Inputs = await RefreshInputsTask();
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointInputViewModel(readPointInput, ReadPoints, Inputs, EnumAddEditDelete.Add);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                await AddReadPointInputTask(readPointInput);
                // Rebuilds the read point input table after the add has completed.
                await RefreshReadPointInputTask();
                IsBusy = false;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanDeleteReadPointInput
        {
            // Enables the delete button only while a read point input row is selected.
            get { return _readPointInput != null; }
        }

        public async void DeleteReadPointInput()
        {
            // Delete loads read points and inputs before the dialog, like add and edit.
            ReadPoints = await RefreshReadPointsTask();
            Inputs = await RefreshInputsTask();
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointInputViewModel(_readPointInput, ReadPoints, Inputs, EnumAddEditDelete.Delete);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                await DeleteReadPointInputTask(_readPointInput);
                await RefreshReadPointInputTask();
                IsBusy = false;
            }
        }

        public async void RefreshReadPointInput()
        {
            IsBusy = true;
            // Reloads the read point input table on demand.
            await RefreshReadPointInputTask();
            IsBusy = false;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Just calling methods")]
        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanEditReadPointInput
        {
            get { return _readPointInput != null; }
        }

        public async void EditReadPointInput()
        {
            // Copies Id and the two linked objects, so a cancelled dialog leaves _readPointInput
            // as it was.
            var readPointInput = new AccessManagerReadPointInputClass(_readPointInput.Id, _readPointInput.ReadPoint, _readPointInput.Input);
            ReadPoints = await RefreshReadPointsTask();
            Inputs = await RefreshInputsTask();
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointInputViewModel(readPointInput, ReadPoints, Inputs, EnumAddEditDelete.Edit);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                // Both linked references are written back before EditReadPointInputTask is given
                // the selected object.
                _readPointInput.ReadPoint = readPointInput.ReadPoint;
                _readPointInput.Input = readPointInput.Input;
                await EditReadPointInputTask(_readPointInput);
                await RefreshReadPointInputTask();
                IsBusy = false;
            }
        }
        #endregion

        #region Read Points
        public async void AddReadPoint()
        {
            // A new read point with Id -1, no name and a TimeToRead of 0; _schemaVersion is passed
            // to the dialog alongside it.
            var readPoint = new AccessManagerReadPointClass(-1, (string)null, 0, false);
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointViewModel(readPoint, _schemaVersion, EnumAddEditDelete.Add);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                // The filled read point is added, then the whole read point list is reloaded.
                await AddReadPointTask(readPoint);
                ReadPoints = await RefreshReadPointsTask();
                IsBusy = false;
            }
        }
        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanDeleteReadPoint
        {
            // Enables the delete button only while a read point row is selected into _readPoint.
            get { return _readPoint != null; }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Just calling methods")]
        public async void DeleteReadPoint()
        {
            // Delete shows the selected read point itself, with the same _schemaVersion as add and
            // edit.
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointViewModel(_readPoint, _schemaVersion, EnumAddEditDelete.Delete);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                await DeleteReadPointTask(_readPoint);
                ReadPoints = await RefreshReadPointsTask();
                IsBusy = false;
            }
        }

        public async void RefreshReadPoint()
        {
            IsBusy = true;
            // Reloads the read point list on demand.
            ReadPoints = await RefreshReadPointsTask();
            IsBusy = false;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanEditReadPoint
        {
            get { return _readPoint != null; }
        }

        public async void EditReadPoint()
        {
            // Copies Id, Name and TimeToRead into a new read point so that cancelling the dialog
            // leaves the selection unchanged.
            var readPoint = new AccessManagerReadPointClass(_readPoint.Id, _readPoint.Name, _readPoint.TimeToRead, false);
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointViewModel(readPoint, _schemaVersion, EnumAddEditDelete.Edit);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                // Name and TimeToRead are the only fields written back before EditReadPointTask.
                _readPoint.Name = readPoint.Name;
                _readPoint.TimeToRead = readPoint.TimeToRead;
                await EditReadPointTask(_readPoint);
                ReadPoints = await RefreshReadPointsTask();
                IsBusy = false;
            }
        }
        #endregion

        #region Read Point Antenna
        public async void AddReadPointAntenna()
        {
            // Read points are loaded before the antenna record is built so the dialog can offer
            // them; this load runs without IsBusy being raised.
            ReadPoints = await RefreshReadPointsTask();
            // A new antenna link with Id -1, no read point or antenna port and an antenna property
            // of 0.
            var readPointAntenna = new AccessManagerReadPointAntennaClass(-1, (AccessManagerReadPointClass)null, (AntennaPortClass)null, 0);
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointAntennaViewModel(readPointAntenna, ReadPoints, _schemaVersion, EnumAddEditDelete.Add);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                await AddReadPointAntennaTask(readPointAntenna);
                // Rebuilds the read point antenna table after the add has finished.
                await RefreshReadPointAntennaTask();
                IsBusy = false;
            }
        }
        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanDeleteReadPointAntenna
        {
            // Enables the delete button only while an antenna row is selected into
            // _readPointAntenna.
            get { return _readPointAntenna != null; }
        }

        public async void DeleteReadPointAntenna()
        {
            ReadPoints = await RefreshReadPointsTask();
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointAntennaViewModel(_readPointAntenna, ReadPoints, _schemaVersion, EnumAddEditDelete.Delete);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                await DeleteReadPointAntennaTask(_readPointAntenna);
                await RefreshReadPointAntennaTask();
                IsBusy = false;
            }
        }

        public async void RefreshReadPointAntenna()
        {
            IsBusy = true;
            // Reloads the read point antenna table on demand.
            await RefreshReadPointAntennaTask();
            IsBusy = false;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "XAML Binding")]
        public bool CanEditReadPointAntenna
        {
            get { return _readPointAntenna != null; }
        }

        public async void EditReadPointAntenna()
        {
            ReadPoints = await RefreshReadPointsTask();
            // Copies Id, ReadPoint, AntennaPort and AntennaProperty into a new record so the
            // dialog edits a copy.
            var readPointAntenna = new AccessManagerReadPointAntennaClass(_readPointAntenna.Id, _readPointAntenna.ReadPoint, _readPointAntenna.AntennaPort, _readPointAntenna.AntennaProperty);
            var addEditDeleteViewModel = new WindowAccessManagerAddEditReadPointAntennaViewModel(readPointAntenna, ReadPoints, _schemaVersion, EnumAddEditDelete.Edit);
            var result = await _dialogManager.ShowDialogAsync(addEditDeleteViewModel);
            if (result == true)
            {
                IsBusy = true;
                // All three editable values are copied back onto _readPointAntenna before it is
                // handed to EditReadPointAntennaTask.
                _readPointAntenna.ReadPoint = readPointAntenna.ReadPoint;
                _readPointAntenna.AntennaPort = readPointAntenna.AntennaPort;
                _readPointAntenna.AntennaProperty = readPointAntenna.AntennaProperty;
                await EditReadPointAntennaTask(_readPointAntenna);
                await RefreshReadPointAntennaTask();
                IsBusy = false;
            }
        }
        #endregion

        #region Log
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Just calling methods")]
        public bool CanGetLogByDateTime
        {
            get
            {
                // Adds the From time-of-day span to the date part of the From date; .Date drops
                // any time already on the date value, so only the time field sets the hour.
                var fromDateTime = _logFromDate.Date + _logFromTime;
                // When times are entered in local time, the value is converted to UTC before the
                // check, so the bounds apply to the UTC instant and an entry near a bound can pass
                // or fail depending on the machine's offset.
                if (!_showTimeInUTC)
                {
                    fromDateTime = fromDateTime.ToUniversalTime();
                }
                // The To end is built and converted in the same way as the From end.
                var toDateTime = _logToDate.Date + _logToTime;
                if (!_showTimeInUTC)
                {
                    toDateTime = toDateTime.ToUniversalTime();
                }
                // Both ends must lie within the fixed bounds, inclusive; the upper bound is
                // midnight at the start of its day, so any later time on that day fails. The order
                // of From and To is not checked here.
                return ((fromDateTime >= new DateTime(1970, 1, 1)) && (fromDateTime <= new DateTime(2037, 12, 31))) && ((toDateTime >= new DateTime(1970, 1, 1)) && (toDateTime <= new DateTime(2037, 12, 31)));
            }
        }

        public async void GetLogByDateTime()
        {
            IsBusy = true;
            // Reads the log for the chosen range, with IsBusy raised during the call.
            await GetLogByDateTimeTask();
            IsBusy = false;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Just calling methods")]
        public bool CanDeleteLogByDateTime
        {
            get
            {
                // Repeats the check made in CanGetLogByDateTime, so the read and delete buttons
                // enable together; changing one rule without the other lets them diverge.
                var fromDateTime = _logFromDate.Date + _logFromTime;
                if (!_showTimeInUTC)
                {
                    fromDateTime = fromDateTime.ToUniversalTime();
                }
                var toDateTime = _logToDate.Date + _logToTime;
                if (!_showTimeInUTC)
                {
                    toDateTime = toDateTime.ToUniversalTime();
                }
                return ((fromDateTime >= new DateTime(1970, 1, 1)) && (fromDateTime <= new DateTime(2037, 12, 31))) && ((toDateTime >= new DateTime(1970, 1, 1)) && (toDateTime <= new DateTime(2037, 12, 31)));
            }
        }

        public async void DeleteLogByDateTime()
        {
            // The confirmation text shows the From and To values as entered, not converted to UTC,
            // formatted into the resource string.
            var messageBoxViewModel = new WindowMessageBoxViewModel(String.Format(Properties.Resources.AreYouSureToDeleteAllLogEntries, _logFromDate.Date + _logFromTime, _logToDate.Date + _logToTime), null, MessageBoxImage.Question, MessageBoxButton.YesNo, false);
            var result = await _dialogManager.ShowDialogAsync(messageBoxViewModel);
            // Only an explicit Yes goes on to delete; No or closing the box does nothing.
            if (result == MessageBoxResult.Yes)
            {
                IsBusy = true;
                await DeleteLogByDateTimeTask();
                IsBusy = false;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Just calling methods")]
        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "Known at runtime")]
        public bool CanLogSaveToCSV
        {
            // Enables export only when LicenseKeyType, cast to int, equals 255.
            get { return (int)LicenseKeyType == 255; }
        }

        public async void LogSaveToCSV()
        {
            // The export task is awaited without IsBusy being raised.
            await LogSaveToCSVTask();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Just calling methods")]
        [SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Justification = "Known at runtime")]
        public bool CanLogSaveToXML
        {
            // Uses the same license test as CSV export.
            get { return (int)LicenseKeyType == 255; }
        }

        public async void LogSaveToXML()
        {
            await LogSaveToXMLTask();
        }

        public async void GetLogEnabled()
        {
            IsBusy = true;
            await GetLogEnabledTask();
            IsBusy = false;
        }

        public bool CanSetLogEnabled
        {
            // The set button stays disabled until _logEnabled holds a value.
            get { return _logEnabled != null; }
        }

        public async void SetLogEnabled()
        {
            IsBusy = true;
            await SetLogEnabledTask();
            IsBusy = false;
        }

        public async void GetLogDelay()
        {
            IsBusy = true;
            await GetLogDelayTask();
            IsBusy = false;
        }

        public async void SetLogDelay()
        {
            IsBusy = true;
            await SetLogDelayTask();
            IsBusy = false;
        }

        public async void GetLogDelayMode()
        {
            IsBusy = true;
            await GetLogDelayModeTask();
            IsBusy = false;
        }

        public bool CanSetLogDelayMode
        {
            // The set button stays disabled until a delay mode has been chosen.
            get { return (_logDelayMode != null); }
        }

        public async void SetLogDelayMode()
        {
            // The null check is repeated inside the method, so a call made without the guard does
            // nothing rather than passing null to SetLogDelayModeTask.
            if (_logDelayMode != null)
            {
                IsBusy = true;
                await SetLogDelayModeTask(_logDelayMode);
                IsBusy = false;
            }
        }
        #endregion

        #region Heartbeat
        public async void GetHeartbeat()
        {
            IsBusy = true;
            // Reads the heartbeat setting, with IsBusy raised while it loads.
            await GetHeartbeatTask();
            IsBusy = false;
        }

        public async void SetHeartbeat()
        {
            IsBusy = true;
            // Writes the heartbeat setting, with IsBusy raised during the call.
            await SetHeartbeatTask();
            IsBusy = false;
        }
        #endregion

        #region Glow States
        /// <summary>
        /// Each glow state property stores the value and raises a change notification, so the bound
        /// glow effect updates; the notification is raised even when the value is unchanged.
        /// </summary>
        public Effects.GlowBehavior.GlowState BackupDBGlowState
        {
            get { return _backupDBGlowState; }
            set
            {
                _backupDBGlowState = value;
                NotifyOfPropertyChange(() => BackupDBGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState RestoreDBGlowState
        {
            get { return _restoreDBGlowState; }
            set
            {
                _restoreDBGlowState = value;
                NotifyOfPropertyChange(() => RestoreDBGlowState);
            }
        }

        /// <summary>
        /// The tag user group glow states follow the same store-and-notify pattern; the actions for
        /// those buttons are not in this part of the class.
        /// </summary>
        public Effects.GlowBehavior.GlowState AddTagUserGroupGlowState
        {
            get { return _addTagUserGroupGlowState; }
            set
            {
                _addTagUserGroupGlowState = value;
                NotifyOfPropertyChange(() => AddTagUserGroupGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState DeleteTagUserGroupGlowState
        {
            get { return _deleteTagUserGroupGlowState; }
            set
            {
                _deleteTagUserGroupGlowState = value;
                NotifyOfPropertyChange(() => DeleteTagUserGroupGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState RefreshTagUserGroupGlowState
        {
            get { return _refreshTagUserGroupGlowState; }
            set
            {
                _refreshTagUserGroupGlowState = value;
                NotifyOfPropertyChange(() => RefreshTagUserGroupGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState EditTagUserGroupGlowState
        {
            get { return _editTagUserGroupGlowState; }
            set
            {
                _editTagUserGroupGlowState = value;
                NotifyOfPropertyChange(() => EditTagUserGroupGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState ImportTagUserGroupFromCSVGlowState
        {
            get { return _importTagUserGroupFromCSVGlowState; }
            set
            {
                _importTagUserGroupFromCSVGlowState = value;
                NotifyOfPropertyChange(() => ImportTagUserGroupFromCSVGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState ImportTagUserGroupFromXMLGlowState
        {
            get { return _importTagUserGroupFromXMLGlowState; }
            set
            {
                _importTagUserGroupFromXMLGlowState = value;
                NotifyOfPropertyChange(() => ImportTagUserGroupFromXMLGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState ExportTagUserGroupToCSVGlowState
        {
            get { return _exportTagUserGroupToCSVGlowState; }
            set
            {
                _exportTagUserGroupToCSVGlowState = value;
                NotifyOfPropertyChange(() => ExportTagUserGroupToCSVGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState ExportTagUserGroupToXMLGlowState
        {
            get { return _exportTagUserGroupToXMLGlowState; }
            set
            {
                _exportTagUserGroupToXMLGlowState = value;
                NotifyOfPropertyChange(() => ExportTagUserGroupToXMLGlowState);
            }
        }

        /// <summary>
        /// The user group and output glow states each belong to one of the add, delete, refresh and
        /// edit buttons handled above.
        /// </summary>
        public Effects.GlowBehavior.GlowState AddUserGroupGlowState
        {
            get { return _addUserGroupGlowState; }
            set
            {
                _addUserGroupGlowState = value;
                NotifyOfPropertyChange(() => AddUserGroupGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState DeleteUserGroupGlowState
        {
            get { return _deleteUserGroupGlowState; }
            set
            {
                _deleteUserGroupGlowState = value;
                NotifyOfPropertyChange(() => DeleteUserGroupGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState RefreshUserGroupGlowState
        {
            get { return _refreshUserGroupGlowState; }
            set
            {
                _refreshUserGroupGlowState = value;
                NotifyOfPropertyChange(() => RefreshUserGroupGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState EditUserGroupGlowState
        {
            get { return _editUserGroupGlowState; }
            set
            {
                _editUserGroupGlowState = value;
                NotifyOfPropertyChange(() => EditUserGroupGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState AddOutputGlowState
        {
            get { return _addOutputGlowState; }
            set
            {
                _addOutputGlowState = value;
                NotifyOfPropertyChange(() => AddOutputGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState DeleteOutputGlowState
        {
            get { return _deleteOutputGlowState; }
            set
            {
                _deleteOutputGlowState = value;
                NotifyOfPropertyChange(() => DeleteOutputGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState RefreshOutputGlowState
        {
            get { return _refreshOutputGlowState; }
            set
            {
                _refreshOutputGlowState = value;
                NotifyOfPropertyChange(() => RefreshOutputGlowState);
            }
        }

        public Effects.GlowBehavior.GlowState EditOutputGlowState
        {
            get { return _editOutputGlowState; }
            set
            {
                _editOutputGlowState = value;
                NotifyOfPropertyChange(() => EditOutputGlowState);
            }
        }
        #endregion
    }
}
