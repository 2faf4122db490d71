/*
 * Backs a dialog that adds, edits or deletes a user group and closes with true on OK or false on
 * cancel. The constructor runs the check for every property of the group once and takes title and
 * button text from the resource named after the action. While active it listens to the group's
 * property changes and rechecks the name, and the OK command is enabled only while the name has no
 * error.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Properties;
using ClassLibrary;
using System.Windows.Input;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    internal class WindowAccessManagerAddEditUserGroupViewModel : DialogViewModel<bool>
    {
        /// <summary>
        /// Starts true so OK stays disabled until a check runs; the constructor recomputes it at
        /// once.
        /// </summary>
        private bool _nameHasError = true;

        public string Title { get; }

        public AccessManagerUserGroupClass UserGroup { get; }

        public bool IsEnabled { get; }

        public string AddEditDeleteButtonText { get; }


        public bool NameHasError
        {
            get => _nameHasError;
            set {
                if (_nameHasError != value)
                {
                    _nameHasError = value;
                    NotifyOfPropertyChange(nameof(NameHasError));
                }
            }
        }

        public WindowAccessManagerAddEditUserGroupViewModel(AccessManagerUserGroupClass userGroup, EnumAddEditDelete addEditDelete)
        {
            UserGroup = userGroup;
            // Delete mode disables editing and also turns off the name check.
            IsEnabled = (addEditDelete != EnumAddEditDelete.Delete);

            // Every property name goes through CheckProperty, but only Name changes anything.
            foreach (PropertyInfo property in UserGroup.GetType().GetProperties())
            {
                CheckProperty(property.Name);
            }

            // Both texts come from the resource named after the enum value, so title and button
            // share one string.
            Title = Resources.ResourceManager.GetString(addEditDelete.ToString());
            AddEditDeleteButtonText = Resources.ResourceManager.GetString(addEditDelete.ToString());
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            var task = base.OnActivateAsync(cancellationToken);
            // Subscribed on activation and removed on deactivation, so the group's event does not
            // keep calling an inactive dialog.
            UserGroup.PropertyChanged += UserGroupPropertyChanged;
            return task;
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            UserGroup.PropertyChanged -= UserGroupPropertyChanged;
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        private void UserGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckProperty(e.PropertyName);
        }

        private void CheckProperty(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(AccessManagerUserGroupClass.Name):
                    // Example: in edit mode a name "A;B", a blank name or a group marked Faulty
                    // sets the error; in delete mode the flag is false.
                    NameHasError = (IsEnabled && (UserGroup.Faulty || string.IsNullOrWhiteSpace(UserGroup.Name) || UserGroup.Name.Contains(@";")));
                    break;
            }
        }


        private RelayCommand _okCommand;
        public ICommand OKCommand
        {
            get {
                return _okCommand ?? (_okCommand = new RelayCommand(c =>
                {
                    TryClose(true);
                }, c =>
                {
                    // Reads the backing field, which NameHasError keeps in step with each check.
                    return (!_nameHasError);
                }));
            }
        }

        private RelayCommand _cancelCommand;
        public ICommand CancelCommand
        {
            get {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(c =>
                {
                    TryClose(false);
                }));
            }
        }
    }
}
