/*
 * Adds, edits or deletes one link between a read point and an input in a dialog that closes with
 * true on OK and false on Cancel. The caller supplies the link object plus the read points and
 * inputs to choose from. No value is kept here, so OK only confirms what is already on the object.
 * The constructor sets two error flags from the object's current values, and its PropertyChanged
 * events refresh them between activation and deactivation. Both flags must be clear for OK to run.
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
    #region WindowAccessManagerAddEditReadPointInputViewModel

    internal class WindowAccessManagerAddEditReadPointInputViewModel : DialogViewModel<bool>
    {
        /// <summary>
        /// Starts true so OK is blocked until CheckProperty has looked at the current read point.
        /// </summary>
        private bool _readPointHasError = true;

        private bool _inputHasError = true;

        public string Title { get; }

        public AccessManagerReadPointInputClass ReadPointInput { get; }

        /// <summary>
        /// The choice lists are kept as given, without copying or filtering; an item marked Faulty
        /// can still be picked but then sets the matching error flag.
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

        public IEnumerable<AccessManagerInputClass> Inputs { get; }

        public bool InputHasError
        {
            get
            {
                return _inputHasError;
            }
            set
            {
                if (_inputHasError != value)
                {
                    _inputHasError = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool IsEnabled { get; }

        public string AddEditDeleteButtonText { get; }

        public WindowAccessManagerAddEditReadPointInputViewModel(AccessManagerReadPointInputClass readPointInput, IEnumerable<AccessManagerReadPointClass> readPoints, IEnumerable<AccessManagerInputClass> inputs, EnumAddEditDelete addEditDelete)
        {
            #region Var

            ReadPointInput = readPointInput;
            ReadPoints = readPoints;
            Inputs = inputs;
            // Delete mode turns IsEnabled off, and CheckProperty then clears both error flags.
            IsEnabled = addEditDelete != EnumAddEditDelete.Delete;

            #endregion
            #region Check

            // Checks each public property of the object once by name through reflection. Names
            // other than ReadPoint and Input are ignored, so only those two flags are set here.
            foreach (var property in ReadPointInput.GetType().GetProperties())
            {
                CheckProperty(property.Name);
            }

            #endregion
            #region String

            // Both strings come from the same resource key, the name of the enum member.
            Title = Resources.ResourceManager.GetString(addEditDelete.ToString());
            AddEditDeleteButtonText = Resources.ResourceManager.GetString(addEditDelete.ToString());

            #endregion

        }

        /// <summary>
        /// The handler is attached on activation and detached on deactivation, so the flags follow
        /// the object only while the dialog is active.
        /// </summary>
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            ReadPointInput.PropertyChanged += ReadPointInputPropertyChanged;
            return base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            ReadPointInput.PropertyChanged -= ReadPointInputPropertyChanged;
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        #region Check Error

        private void ReadPointInputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckProperty(e.PropertyName);
        }

        /// <summary>
        /// A null or Faulty read point or input is an error while IsEnabled. For example, in Edit
        /// mode an input whose Faulty is true sets InputHasError and blocks OK even when the read
        /// point is valid.
        /// </summary>
        private void CheckProperty(string propertyName)
        {
            switch (propertyName)
            {
                case "ReadPoint":
                    {
                        ReadPointHasError = IsEnabled && (ReadPointInput.ReadPoint == null || ReadPointInput.ReadPoint.Faulty);
                        break;
                    }
                case "Input":
                    {
                        InputHasError = IsEnabled && (ReadPointInput.Input == null || ReadPointInput.Input.Faulty);
                        break;
                    }
            }
        }

        #endregion

        #region OK

        private RelayCommand _okCommand;

        /// <summary>
        /// The command is created once and cached. It can run only when both flags are false, and
        /// then it closes with true.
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
                    return !_readPointHasError && !_inputHasError;
                }));

        #endregion
        #region Cancel

        private RelayCommand _cancelCommand;

        /// <summary>
        /// Closes with false; nothing on the object is changed here.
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
