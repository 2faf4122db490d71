/*
 * Edits one link between a read point and an antenna in a dialog that closes with true on OK and
 * false on Cancel. The read point and antenna port are validated straight from the model object.
 * The antenna property number is kept in this view model and copied to the model only when OK
 * runs. Two error flags gate the OK command: the constructor sets them once, and the model's
 * PropertyChanged events refresh them while the dialog is active. In Delete mode both flags are
 * forced false, so the entry can be confirmed as shown.
 */
using ClassLibrary;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    #region WindowAccessManagerAddEditReadPointAntennaViewModel

    internal class WindowAccessManagerAddEditReadPointAntennaViewModel : DialogViewModel<bool>
    {
        /// <summary>
        /// Holds the edited antenna property apart from the model; OKCommand is the only place it
        /// is copied back.
        /// </summary>
        private int _antennaProperty;

        /// <summary>
        /// Both error flags start true, so OK stays blocked until the constructor's check has
        /// judged the model's current values.
        /// </summary>
        private bool _readPointHasError = true;

        private bool _antennaHasError = true;

        public string Title { get; }

        public AccessManagerReadPointAntennaClass ReadPointAntenna { get; }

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

        public bool AntennaHasError
        {
            get
            {
                return _antennaHasError;
            }
            set
            {
                if (_antennaHasError != value)
                {
                    _antennaHasError = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Shown to the view as int?, but a cleared entry (null) is stored as 0 through
        /// GetValueOrDefault, so the getter never returns null.
        /// </summary>
        public int? AntennaProperty
        {
            get
            {
                return _antennaProperty;
            }
            set
            {
                #region Check Error

                var temp = value.GetValueOrDefault();
                if (_antennaProperty != temp)
                {
                    _antennaProperty = temp;
                    NotifyOfPropertyChange();
                }
                #endregion
            }
        }

        /// <summary>
        /// True only for schema version 1 or higher; the value is still loaded and written back on
        /// OK when this is false.
        /// </summary>
        public bool ShowAntennaProperty { get; }

        public bool IsEnabled { get; }

        public string AddEditDeleteButtonText { get; }

        public WindowAccessManagerAddEditReadPointAntennaViewModel(AccessManagerReadPointAntennaClass readPointAntenna, IEnumerable<AccessManagerReadPointClass> readPoints, int schemaVersion, EnumAddEditDelete addEditDelete)
        {
            #region Var

            ReadPointAntenna = readPointAntenna;
            ReadPoints = readPoints;
            AntennaProperty = readPointAntenna.AntennaProperty;
            ShowAntennaProperty = schemaVersion >= 1;
            // In Delete mode IsEnabled is false, which makes CheckProperty report no errors, so a
            // delete can always be confirmed.
            IsEnabled = addEditDelete != EnumAddEditDelete.Delete;

            #endregion
            #region Check

            // Runs CheckProperty once for each public property of the model's runtime type. Only
            // ReadPoint and AntennaPort change anything, and this sets both flags before any event
            // subscription exists.
            foreach (var property in ReadPointAntenna.GetType().GetProperties())
            {
                CheckProperty(property.Name);
            }

            #endregion
            #region String

            // Title and button text use the same resource key, the enum member's name (for example
            // Delete), so both show the same string.
            Title = Resources.ResourceManager.GetString(addEditDelete.ToString());
            AddEditDeleteButtonText = Resources.ResourceManager.GetString(addEditDelete.ToString());

            #endregion

        }

        /// <summary>
        /// Subscribes only while active. OnDeactivateAsync removes the same handler, so changes
        /// made to the model after the dialog closes are not checked here.
        /// </summary>
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            ReadPointAntenna.PropertyChanged += ReadPointAntennaPropertyChanged;
            return base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            ReadPointAntenna.PropertyChanged -= ReadPointAntennaPropertyChanged;
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        #region Check Error

        private void ReadPointAntennaPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckProperty(e.PropertyName);
        }

        /// <summary>
        /// A read point or antenna port counts as an error when none is set or the set one reports
        /// Faulty, and only while IsEnabled. Any other property name leaves both flags as they are.
        /// </summary>
        private void CheckProperty(string propertyName)
        {
            switch (propertyName)
            {
                case "ReadPoint":
                    {
                        ReadPointHasError = IsEnabled && (ReadPointAntenna.ReadPoint == null || ReadPointAntenna.ReadPoint.Faulty);
                        break;
                    }
                case "AntennaPort":
                    {
                        AntennaHasError = IsEnabled && (ReadPointAntenna.AntennaPort == null || ReadPointAntenna.AntennaPort.Faulty);
                        break;
                    }
            }
        }

        #endregion

        #region OK

        private RelayCommand _okCommand;

        /// <summary>
        /// The command is built on first read and then reused. canExecute reads the raw flags, so
        /// OK runs only when both a usable read point and a usable antenna port are set; it then
        /// writes the kept antenna property to the model and closes with true.
        /// </summary>
        public ICommand OKCommand =>
            _okCommand ??
            (_okCommand = new RelayCommand(
                delegate
                {
                    ReadPointAntenna.AntennaProperty = _antennaProperty;
                    TryClose(true);
                },
                delegate
                {
                    return !_readPointHasError && !_antennaHasError;
                }));

        #endregion
        #region Cancel

        private RelayCommand _cancelCommand;

        /// <summary>
        /// Closes with false without writing the kept antenna property, so the model keeps its
        /// earlier value.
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
