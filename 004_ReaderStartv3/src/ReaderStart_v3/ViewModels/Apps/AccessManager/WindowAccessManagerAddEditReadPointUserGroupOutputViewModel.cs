/*
 * Adds, edits or deletes one entry that ties a read point and a user group to an output, in a
 * dialog that closes with true on OK and false on Cancel. The caller supplies the entry plus the
 * read points, user groups and outputs to choose from. Three error flags, one per reference,
 * decide whether OK can run. The constructor sets them from the entry's current values, and the
 * entry's PropertyChanged events refresh them while the dialog is active. Deleting forces all
 * three flags false, so the entry can be confirmed as it stands.
 */
using ClassLibrary;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    #region WindowAccessManagerAddEditReadPointUserGroupOutputViewModel

    internal class WindowAccessManagerAddEditReadPointUserGroupOutputViewModel : DialogViewModel<bool>
    {
        /// <summary>
        /// All three flags start true, so OK is blocked until the constructor's check has cleared
        /// them.
        /// </summary>
        private bool _readPointHasError = true;

        private bool _userGroupHasError = true;

        private bool _outputHasError = true;

        public string Title { get; }

        public AccessManagerReadPointUserGroupOutputClass ReadPointUserGroupOutput { get; }

        /// <summary>
        /// Choice lists for the three pick boxes, kept as passed in and not read by this class.
        /// </summary>
        public IEnumerable<AccessManagerReadPointClass> ReadPoints { get; }

        public bool ReadPointHasError
        {
            get
            {
                return _readPointHasError;
            }
            set
            {
                if (_readPointHasError != value)
                {
                    _readPointHasError = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public IEnumerable<AccessManagerUserGroupClass> UserGroups { get; }

        public bool UserGroupHasError
        {
            get
            {
                return _userGroupHasError;
            }
            set
            {
                if (_userGroupHasError != value)
                {
                    _userGroupHasError = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public IEnumerable<AccessManagerOutputClass> Outputs { get; }

        public bool OutputHasError
        {
            get
            {
                return _outputHasError;
            }
            set
            {
                if (_outputHasError != value)
                {
                    _outputHasError = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool IsEnabled { get; }

        public string AddEditDeleteButtonText { get; }

        public WindowAccessManagerAddEditReadPointUserGroupOutputViewModel(AccessManagerReadPointUserGroupOutputClass readPointUserGroupOutput, IEnumerable<AccessManagerReadPointClass> readPoints, IEnumerable<AccessManagerUserGroupClass> userGroups, IEnumerable<AccessManagerOutputClass> outputs, EnumAddEditDelete addEditDelete)
        {
            #region Var

            ReadPointUserGroupOutput = readPointUserGroupOutput;
            ReadPoints = readPoints;
            UserGroups = userGroups;
            Outputs = outputs;
            // False only for Delete, so CheckProperty reports no errors in that mode.
            IsEnabled = addEditDelete != EnumAddEditDelete.Delete;

            #endregion
            #region Check

            // Runs CheckProperty once for each public property name of the entry. Only UserGroup,
            // ReadPoint and Output change a flag, and the order of the names does not matter
            // because each case writes its own flag.
            foreach (var property in ReadPointUserGroupOutput.GetType().GetProperties())
            {
                CheckProperty(property.Name);
            }

            #endregion
            #region String

            // Title and button text use the same resource key, the enum member's name.
            Title = Resources.ResourceManager.GetString(addEditDelete.ToString());
            AddEditDeleteButtonText = Resources.ResourceManager.GetString(addEditDelete.ToString());

            #endregion

        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDeactivateAsync keeps the handler live only
        /// while the dialog is active.
        /// </summary>
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            ReadPointUserGroupOutput.PropertyChanged += ReadPointUserGroupOutputPropertyChanged;
            return base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            ReadPointUserGroupOutput.PropertyChanged -= ReadPointUserGroupOutputPropertyChanged;
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        #region Check Error

        private void ReadPointUserGroupOutputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckProperty(e.PropertyName);
        }

        /// <summary>
        /// Each reference is an error when it is null or reports Faulty, and only while IsEnabled.
        /// For example, in Add mode with a valid read point and output but no user group,
        /// UserGroupHasError stays true and OK is blocked; in Delete mode the same entry gives all
        /// flags false.
        /// </summary>
        private void CheckProperty(string propertyName)
        {
            switch (propertyName)
            {
                case "UserGroup":
                    {
                        UserGroupHasError = IsEnabled && (ReadPointUserGroupOutput.UserGroup == null || ReadPointUserGroupOutput.UserGroup.Faulty);
                        break;
                    }
                case "ReadPoint":
                    {
                        ReadPointHasError = IsEnabled && (ReadPointUserGroupOutput.ReadPoint == null || ReadPointUserGroupOutput.ReadPoint.Faulty);
                        break;
                    }
                case "Output":
                    {
                        OutputHasError = IsEnabled && (ReadPointUserGroupOutput.Output == null || ReadPointUserGroupOutput.Output.Faulty);
                        break;
                    }
            }
        }

        #endregion

        #region OK

        private RelayCommand _okCommand;

        /// <summary>
        /// Created once on first read. OK needs all three flags false, and then it closes with true
        /// without changing the entry.
        /// </summary>
        public ICommand OKCommand =>
            _okCommand ??
            (_okCommand = new RelayCommand(
                delegate
                {
                    TryClose(true);
                },
                delegate
                {
                    return !_readPointHasError && !_userGroupHasError && !_outputHasError;
                }));

        #endregion
        #region Cancel

        private RelayCommand _cancelCommand;

        /// <summary>
        /// Closes with false and leaves the entry as it is.
        /// </summary>
        public ICommand CancelCommand =>
            _cancelCommand ??
            (_cancelCommand = new RelayCommand(
                delegate
                {
                    TryClose(false);
                }));

        #endregion
    }
    #endregion
}
