/*
 * Backs a dialog that shows the valid and invalid entries of a tag user group import and closes
 * with true on OK or false on cancel. The two lists are stored exactly as the caller passes them,
 * so the caller and the view share the same list objects.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Contracts;
using ClassLibrary;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    internal class WindowAccessManagerImportTagUserGroupFromFileViewModel : DialogViewModel<bool>
    {
        public List<AccessManagerImportTagUserGroupClass> ValidTagUserGroups { get; }

        public List<AccessManagerImportTagUserGroupClass> InvalidTagUserGroups { get; }


        public WindowAccessManagerImportTagUserGroupFromFileViewModel(List<AccessManagerImportTagUserGroupClass> validTagUserGroups, List<AccessManagerImportTagUserGroupClass> invalidTagUserGroups)
        {
            ValidTagUserGroups = validTagUserGroups;
            InvalidTagUserGroups = invalidTagUserGroups;
        }


        private RelayCommand _okCommand;
        public ICommand OKCommand
        {
            get {
                // OK has no enable condition, so the import can be confirmed even when every entry
                // is invalid.
                return _okCommand ?? (_okCommand = new RelayCommand(c =>
                {
                    TryClose(true);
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
