/*
 * Edits a read point's name and reading time in a dialog that closes with true on OK and false on
 * Cancel. The name is checked on the model itself: the constructor checks it once, and the model's
 * PropertyChanged events recheck it while the dialog is active. The time and a permanent-reading
 * switch are held here instead. OK merges them into the model's TimeToRead, with 0 standing for
 * permanent reading, so Cancel leaves the stored time unchanged.
 */
using ClassLibrary;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Properties;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    #region WindowAccessManagerAddEditReadPointViewModel

    internal class WindowAccessManagerAddEditReadPointViewModel : DialogViewModel<bool>
    {
        /// <summary>
        /// Starts true so OK stays blocked until the name has been checked.
        /// </summary>
        private bool _nameHasError = true;

        /// <summary>
        /// Holds the edited time; it is written to the model only by OKCommand.
        /// </summary>
        private int _timeToRead;

        /// <summary>
        /// Holds the permanent-reading switch; OK writes it to the model as a time of 0.
        /// </summary>
        private bool _permanentReading;

        public string Title { get; }

        public AccessManagerReadPointClass ReadPoint { get; }

        public bool IsEnabled { get; }

        public string AddEditDeleteButtonText { get; }

        /// <summary>
        /// A cleared entry (null) becomes 1000, not 0, so clearing the field cannot switch to
        /// permanent reading by itself.
        /// </summary>
        public int? TimeToRead
        {
            get
            {
                return _timeToRead;
            }
            set
            {
                #region Check Error

                var temp = value ?? 1000;
                if (_timeToRead != temp)
                {
                    _timeToRead = temp;
                    NotifyOfPropertyChange();
                }

                #endregion
            }
        }

        public bool NameHasError
        {
            get
            {
                return _nameHasError;
            }
            set
            {
                if (_nameHasError != value)
                {
                    _nameHasError = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool PermanentReading
        {
            get
            {
                return _permanentReading;
            }
            set
            {
                if (_permanentReading != value)
                {
                    _permanentReading = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// True only for schema version 1 or higher; PermanentReading is loaded and applied on OK
        /// either way.
        /// </summary>
        public bool ShowPermanentReading { get; }

        public WindowAccessManagerAddEditReadPointViewModel(AccessManagerReadPointClass readPoint, int schemaVersion, EnumAddEditDelete addEditDelete)
        {
            #region Var

            ReadPoint = readPoint;
            ShowPermanentReading = (schemaVersion >= 1);
            // The stored time is split into two values. A stored 0 gives PermanentReading true and
            // TimeToRead 0; a stored 250 gives PermanentReading false and TimeToRead 250.
            TimeToRead = readPoint.TimeToRead;
            PermanentReading = (readPoint.TimeToRead == 0);
            IsEnabled = addEditDelete != EnumAddEditDelete.Delete;

            #endregion
            #region Check

            // Checks each public property of the read point once through reflection; only Name
            // affects a flag.
            foreach (var property in ReadPoint.GetType().GetProperties())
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
        /// The handler is attached only while active and removed in OnDeactivateAsync.
        /// </summary>
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            ReadPoint.PropertyChanged += ReadPointPropertyChanged;
            return base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            ReadPoint.PropertyChanged -= ReadPointPropertyChanged;
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        #region Check Error

        private void ReadPointPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckProperty(e.PropertyName);
        }

        /// <summary>
        /// A name is rejected while IsEnabled when it is null, empty or whitespace, or contains a
        /// semicolon. For example, "Gate 1" passes and "Gate;1" fails.
        /// </summary>
        private void CheckProperty(string propertyName)
        {
            switch (propertyName)
            {
                case "Name":
                    {
                        NameHasError = IsEnabled && (string.IsNullOrWhiteSpace(ReadPoint.Name) || ReadPoint.Name.Contains(";"));
                        break;
                    }
            }
        }

        #endregion

        #region OK

        private RelayCommand _okCommand;

        /// <summary>
        /// Writes the time back only on OK: 0 when PermanentReading is set, otherwise the kept
        /// value. For example, a time of 1000 with the switch off stores 1000, and with the switch
        /// on stores 0. OK can run only when the name is valid.
        /// </summary>
        public ICommand OKCommand =>
            _okCommand ??
            (_okCommand = new RelayCommand(
                delegate
                {
                    ReadPoint.TimeToRead = _permanentReading ? 0 : _timeToRead;
                    TryClose(true);
                },
                delegate
                {
                    return !_nameHasError;
                }));

        #endregion
        #region Cancel

        private RelayCommand _cancelCommand;

        /// <summary>
        /// Closes with false; the read point's TimeToRead keeps its earlier value.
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
