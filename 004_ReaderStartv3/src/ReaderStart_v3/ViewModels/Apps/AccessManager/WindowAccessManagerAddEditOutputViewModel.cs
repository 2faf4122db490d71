/*
 * Drives a dialog that adds, edits or deletes an access-manager output, given the output object,
 * the GPIO cards to choose from and the mode. The name, card and GPIO output are checked against
 * the output object itself, at construction and again from its PropertyChanged events while the
 * dialog is active. Duration and Color are different: they are copied into local fields, edited
 * there, and written back only when the OK command runs. Cancel therefore leaves them as they
 * were. The OK command can run only when all three error flags are clear.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using ClassLibrary;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Properties;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    internal class WindowAccessManagerAddEditOutputViewModel : DialogViewModel<bool>
    {
        /// <summary>
        /// Holds the edited duration apart from Output until OK; a null set through Duration is
        /// stored as 0.
        /// </summary>
        private ushort _duration;
        private Color _color;
        /// <summary>
        /// When false, OK stores 0 as the output's colour whatever Color holds, so 0 stands for "no
        /// colour".
        /// </summary>
        private bool _setColor;
        /// <summary>
        /// The error flags start true so the constructor's checks, not these defaults, decide the
        /// first state; a check that also yields true raises no notification.
        /// </summary>
        private bool _nameHasError = true;
        private bool _gpioCardHasError = true;
        private bool _gpioOutputHasError = true;
        private RelayCommand _okCommand;
        private RelayCommand _cancelCommand;

        public string Title { get; }

        public AccessManagerOutputClass Output { get; }

        public IEnumerable<AccessManagerGPIOCardClass> GPIOCards { get; }

        public bool IsEnabled { get; }

        public ushort? Duration
        {
            get => _duration;
            set
            {
                var value2 = value ?? 0;

                if (_duration == value2)
                    return;

                _duration = value2;

                NotifyOfPropertyChange();
            }
        }

        public Color Color
        {
            get => _color;
            set
            {
                if (_color == value)
                    return;

                _color = value;

                NotifyOfPropertyChange();
            }
        }

        public bool SetColor
        {
            get => _setColor;
            set
            {
                if (_setColor == value)
                    return;

                _setColor = value;

                NotifyOfPropertyChange();
            }
        }

        public bool NameHasError
        {
            get => _nameHasError;
            set
            {
                if (_nameHasError == value)
                    return;

                _nameHasError = value;

                NotifyOfPropertyChange();
            }
        }

        public bool GPIOCardHasError
        {
            get => _gpioCardHasError;
            set
            {
                if (_gpioCardHasError == value)
                    return;

                _gpioCardHasError = value;

                NotifyOfPropertyChange();
            }
        }

        public bool GPIOOutputHasError
        {
            get => _gpioOutputHasError;
            set
            {
                if (_gpioOutputHasError == value)
                    return;

                _gpioOutputHasError = value;

                NotifyOfPropertyChange();
            }
        }

        public string AddEditDeleteButtonText { get; }

        /// <summary>
        /// The command is built on first use and reused afterwards. Its can-execute test needs all
        /// three error flags clear, and in Delete mode all of them are forced false.
        /// </summary>
        public ICommand OKCommand => _okCommand ?? (_okCommand = new RelayCommand(
                                                       _ =>
                                                       {
                                                           Output.Duration = _duration;
                                                           // Packs the colour as 0xRRGGBB; for example R=255,
                                                           // G=128, B=0 gives 0xFF8000, which is 16744448.
                                                           Output.Color = _setColor ? (uint)((_color.R << 16) | (_color.G << 8) | _color.B) : 0;

                                                           TryClose(true);
                                                       },
                                                       _ => !_nameHasError && !_gpioCardHasError && !_gpioOutputHasError));

        /// <summary>
        /// Closes with false and skips the write-back of Duration and Color.
        /// </summary>
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(_ => TryClose(false)));

        public WindowAccessManagerAddEditOutputViewModel(AccessManagerOutputClass output, IEnumerable<AccessManagerGPIOCardClass> gpioCards, EnumAddEditDelete addEditDelete)
        {
            Output = output;
            GPIOCards = gpioCards;

            Duration = output.Duration;
            // Unpacks 0xRRGGBB by shifting and truncating each part to its low byte; for example
            // 0xFF8000 gives R=255, G=128, B=0, and any bits above the lowest 24 are dropped.
            Color = Color.FromRgb((byte)(output.Color >> 16), (byte)(output.Color >> 8), (byte)output.Color);
            // A stored value of 0 is read as "no colour set", matching how OK writes 0 when
            // SetColor is off.
            SetColor = output.Color != 0;

            IsEnabled = addEditDelete != EnumAddEditDelete.Delete;

            // Running every property name of Output through CheckProperty sets the three flags
            // from the initial values; names outside the switch have no effect.
            foreach (PropertyInfo t in Output.GetType().GetProperties())
                CheckProperty(t.Name);

            Title = Resources.ResourceManager.GetString(addEditDelete.ToString());
            AddEditDeleteButtonText = Resources.ResourceManager.GetString(addEditDelete.ToString());
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The handler exists only while the dialog is active and is detached on deactivation,
            // so changes made to Output after the dialog closes are not checked.
            Output.PropertyChanged += OutputPropertyChanged;

            return base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            Output.PropertyChanged -= OutputPropertyChanged;

            return base.OnDeactivateAsync(close, cancellationToken);
        }

        private void OutputPropertyChanged(object sender, PropertyChangedEventArgs e) => CheckProperty(e.PropertyName);

        private void CheckProperty(string propertyName)
        {
            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (propertyName)
            {
                case nameof(Output.Name):
                    // A name that is empty, only whitespace, or contains ';' is an error, unless
                    // Delete mode has turned validation off.
                    NameHasError = IsEnabled && (string.IsNullOrWhiteSpace(Output.Name) || Output.Name.Contains(";"));
                    break;
                case nameof(Output.Card):
                    // A missing card, or one whose Faulty flag is set, blocks OK; the GPIO output
                    // below follows the same rule.
                    GPIOCardHasError = IsEnabled && (Output.Card == null || Output.Card.Faulty);
                    break;
                case nameof(Output.Output):
                    GPIOOutputHasError = IsEnabled && (Output.Output == null || Output.Output.Faulty);
                    break;
            }
        }
    }
}
