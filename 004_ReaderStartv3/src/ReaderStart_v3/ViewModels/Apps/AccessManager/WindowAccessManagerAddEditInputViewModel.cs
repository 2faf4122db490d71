/*
 * Drives a dialog that adds, edits or deletes an access-manager input, given the input object, the
 * GPIO cards to choose from and the mode. Three error flags, one each for the name, the card and
 * the GPIO input, are set once in the constructor from the current values. They are then kept
 * current from the input's PropertyChanged events while the dialog is active. OK is allowed only
 * when all three flags are clear, and the dialog closes with true for OK or false for Cancel.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Properties;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    internal class WindowAccessManagerAddEditInputViewModel : DialogViewModel<bool>
    {
        /// <summary>
        /// The flags start true, so a check that also yields true leaves a flag unchanged and
        /// raises no notification; the constructor's checks then set the real starting state.
        /// </summary>
        private bool _nameHasError = true;
        private bool _gpioCardHasError = true;
        private bool _gpioInputHasError = true;

        public string Title { get; }

        public AccessManagerInputClass Input { get; }

        public bool IsEnabled { get; }

        public bool NameHasError
        {
            get => _nameHasError;
            set
            {
                if (_nameHasError == value)
                    return;

                _nameHasError = value;

                NotifyOfPropertyChange(nameof(NameHasError));
                // Raising a change for CanOK after each flag change makes the bound OK guard
                // re-read the combined result.
                NotifyOfPropertyChange(() => CanOK);
            }
        }

        public IEnumerable<AccessManagerGPIOCardClass> GPIOCards { get; }

        public bool GPIOCardHasError
        {
            get => _gpioCardHasError;
            set
            {
                if (_gpioCardHasError == value)
                    return;

                _gpioCardHasError = value;

                NotifyOfPropertyChange(nameof(GPIOCardHasError));
                NotifyOfPropertyChange(() => CanOK);
            }
        }

        public bool GPIOInputHasError
        {
            get => _gpioInputHasError;
            set
            {
                if (_gpioInputHasError == value)
                    return;

                _gpioInputHasError = value;

                NotifyOfPropertyChange(nameof(GPIOInputHasError));
                NotifyOfPropertyChange(() => CanOK);
            }
        }

        public string AddEditDeleteButtonText { get; }

        /// <summary>
        /// In Delete mode IsEnabled is false, so every check yields false and OK is available at
        /// once.
        /// </summary>
        public bool CanOK => !_nameHasError && !_gpioCardHasError && !_gpioInputHasError;

        public WindowAccessManagerAddEditInputViewModel(AccessManagerInputClass input, IEnumerable<AccessManagerGPIOCardClass> gpioCards, EnumAddEditDelete addEditDelete)
        {
            Input = input;
            GPIOCards = gpioCards;

            // Delete mode turns validation off, because the item is only being confirmed for
            // removal and not edited.
            IsEnabled = addEditDelete != EnumAddEditDelete.Delete;

            // Passing each of Input's property names through CheckProperty sets the three flags
            // from the initial values; names the switch does not list are ignored.
            foreach (PropertyInfo t in Input.GetType().GetProperties())
                CheckProperty(t.Name);

            // Title and button text both use the resource whose key is the enum member's name, for
            // example Delete, so they show the same string.
            Title = Resources.ResourceManager.GetString(addEditDelete.ToString());
            AddEditDeleteButtonText = Resources.ResourceManager.GetString(addEditDelete.ToString());
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The handler is attached only while the dialog is active and removed on deactivation,
            // so changes to Input are not checked after the dialog closes.
            Input.PropertyChanged += InputPropertyChanged;

            return base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            Input.PropertyChanged -= InputPropertyChanged;

            return base.OnDeactivateAsync(close, cancellationToken);
        }

        private void InputPropertyChanged(object sender, PropertyChangedEventArgs e) => CheckProperty(e.PropertyName);

        private void CheckProperty(string propertyName)
        {
            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (propertyName)
            {
                case nameof(Input.Name):
                    // Example: "Door;1" or "   " marks the name as an error, because a name must
                    // be non-blank and free of semicolons.
                    NameHasError = IsEnabled && (string.IsNullOrWhiteSpace(Input.Name) || Input.Name.Contains(";"));
                    break;
                case nameof(Input.Card):
                    // A missing card, or one whose Faulty flag is set, blocks OK; the GPIO input
                    // below follows the same rule.
                    GPIOCardHasError = IsEnabled && (Input.Card == null || Input.Card.Faulty);
                    break;
                case nameof(Input.Input):
                    GPIOInputHasError = IsEnabled && (Input.Input == null || Input.Input.Faulty);
                    break;
            }
        }

        public void OK() => TryClose(true);

        public void Cancel() => TryClose(false);
    }
}
