/*
 * Assigns a tag, identified by its EPC and TID, to a user group, in a dialog that closes with true
 * on OK and false on Cancel. Four error flags for name, EPC, TID and user group come from the
 * model object. The constructor sets them once, and the model's PropertyChanged events refresh
 * them while the dialog is active. Each flag's setter also raises CanOK. An expandable section
 * reads tags from the reader when it is opened and lists them. ApplySelectedTag copies the chosen
 * tag's EPC and TID into the model and closes the section again. Methods and their Can guards
 * follow Caliburn.Micro's naming convention instead of command objects.
 */
using Caliburn.Micro;
using ClassLibrary;
using Effects;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Properties;
using RRU4DotNet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler;
using static ReaderFunctionsClass.ReaderFunctions;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    internal class WindowAccessManagerAddEditTagUserGroupViewModel : DialogViewModel<bool>
    {
        public string Title { get; }

        public AccessManagerTagUserGroupClass TagUserGroup { get; }

        public bool IsEnabled { get; }

        public string AddEditDeleteButtonText { get; }

        public WindowAccessManagerAddEditTagUserGroupViewModel(AccessManagerTagUserGroupClass tagUserGroup, IEnumerable<AccessManagerUserGroupClass> userGroups, EnumAddEditDelete addEditDelete)
        {
            #region Var

            TagUserGroup = tagUserGroup;
            UserGroups = userGroups;
            // Delete mode turns IsEnabled off, which makes CheckProperty report no errors for any
            // field.
            IsEnabled = addEditDelete != EnumAddEditDelete.Delete;

            #endregion
            #region Check

            // Checks each public property of the model once through reflection. Only Name, EPC,
            // TID and UserGroup change a flag.
            foreach (var property in TagUserGroup.GetType().GetProperties())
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
        /// The handler is attached on activation and detached on deactivation, so the flags follow
        /// the model only while the dialog is active.
        /// </summary>
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            TagUserGroup.PropertyChanged += TagUserGroupPropertyChanged;
            return base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            TagUserGroup.PropertyChanged -= TagUserGroupPropertyChanged;
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        #region Check Error

        private void TagUserGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckProperty(e.PropertyName);
        }

        /// <summary>
        /// Name must be non-blank and free of semicolons. EPC and TID only need to be non-blank,
        /// with no format check. The user group must be set and not Faulty. Every check is skipped
        /// when IsEnabled is false.
        /// </summary>
        private void CheckProperty(string propertyName)
        {
            switch (propertyName)
            {
                case "Name":
                    {
                        NameHasError = IsEnabled && (string.IsNullOrWhiteSpace(TagUserGroup.Name) || TagUserGroup.Name.Contains(";"));
                        break;
                    }
                case "EPC":
                    {
                        EPCAsStringHasError = IsEnabled && string.IsNullOrWhiteSpace(TagUserGroup.EPC);
                        break;
                    }
                case "TID":
                    {
                        TIDAsStringHasError = IsEnabled && string.IsNullOrWhiteSpace(TagUserGroup.TID);
                        break;
                    }
                case "UserGroup":
                    {
                        UserGroupHasError = IsEnabled && (TagUserGroup.UserGroup == null || TagUserGroup.UserGroup.Faulty);
                        break;
                    }
            }
        }

        /// <summary>
        /// Backs NameHasError; starts true like the other flags so OK is blocked before the first
        /// check.
        /// </summary>
        private bool _nameAsStringHasError = true;

        public bool NameHasError
        {
            get
            {
                return _nameAsStringHasError;
            }
            set
            {
                if (_nameAsStringHasError != value)
                {
                    _nameAsStringHasError = value;
                    NotifyOfPropertyChange();
                    // Raising CanOK here makes Caliburn.Micro re-read the guard and enable or
                    // disable OK.
                    NotifyOfPropertyChange(() => CanOK);
                }
            }
        }

        private bool _epcAsStringHasError = true;

        public bool EPCAsStringHasError
        {
            get
            {
                return _epcAsStringHasError;
            }
            set
            {
                if (_epcAsStringHasError != value)
                {
                    _epcAsStringHasError = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanOK);
                }
            }
        }

        private bool _tidAsStringHasError = true;

        public bool TIDAsStringHasError
        {
            get
            {
                return _tidAsStringHasError;
            }
            set
            {
                if (_tidAsStringHasError != value)
                {
                    _tidAsStringHasError = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanOK);
                }
            }
        }

        public IEnumerable<AccessManagerUserGroupClass> UserGroups { get; }

        private bool _userGroupHasError = true;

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
                    NotifyOfPropertyChange(() => CanOK);
                }
            }
        }
        #endregion

        private bool _isExpanded;

        /// <summary>
        /// Opening the section, false to true, starts a tag refresh; closing it does nothing
        /// further. RefreshTags is async void, so it returns to this setter at its first incomplete
        /// await and the change notice is not held back by the reader call.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;

                    if (_isExpanded)
                    {
                        RefreshTags();
                    }

                    NotifyOfPropertyChange();
                }            }
        }

        #region RefreshTags

        /// <summary>
        /// True while a read is running; its setter also raises CanRefreshTags.
        /// </summary>
        private bool _refreshTagsIsBusy;

        public bool RefreshTagsIsBusy
        {
            get
            {
                return _refreshTagsIsBusy;
            }
            set
            {
                if (_refreshTagsIsBusy != value)
                {
                    _refreshTagsIsBusy = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanRefreshTags);
                }
            }
        }

        /// <summary>
        /// Guard for RefreshTags, so a second refresh cannot be started from the view while one is
        /// running.
        /// </summary>
        public bool CanRefreshTags
        {
            get
            {
                return !_refreshTagsIsBusy;
            }
        }

        /// <summary>
        /// Async void so it can be called from the IsExpanded setter and bound as a Caliburn.Micro
        /// action. It brackets the read with the busy flag.
        /// </summary>
        public async void RefreshTags()
        {
            RefreshTagsIsBusy = true;
            await RefreshTagsAsync();
            RefreshTagsIsBusy = false;
        }

        /// <summary>
        /// Reads the TID bank of the tags in the field and rebuilds Tags. The read succeeds only
        /// with no reader error, no timeout, and a result flag of NOERROR or MORETHANONETAGINFIELD;
        /// the glow state then shows OK, and otherwise Error.
        /// </summary>
        private async Task RefreshTagsAsync()
        {
            var tags = new List<TagWithDataClass>();
            var result = await SyncReadDataUntilEndOfBankAnyTask(0, tTagMemoryBank.TID, 0, 255);
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR && result.Timeout == false && (result.ResultData.ResultFlag == tResultFlag.NOERROR || result.ResultData.ResultFlag == tResultFlag.MORETHANONETAGINFIELD))
            {
                // Tags reporting any tag error are skipped; the others are all listed.
                foreach (var tag in result.ResultData.EPCList.Where(x => x.enTagErrorCode == tTagErrorCode.NOERROR))
                {
                    var ok = false;
                    // Only data with at least seven words is tested. The first two words are
                    // joined into 32 bits. For example, words 0x1200 and 0x3412 give 0x12003412;
                    // masking with 0xFFF000 gives 0x3000 and the low twelve bits give 0x412, so ok
                    // is true.
                    if (tag.rguwData.Length > 6)
                    {
                        var tempTID = (((uint)tag.rguwData[0]) << 16) + tag.rguwData[1];
                        if ((tempTID & 0xFFF000) == 0x3000)
                        {
                            if ((tempTID & 0xFFF) == 0x412 || (tempTID & 0xFFF) == 0x414)
                            {
                                ok = true;
                            }
                        }
                    }

                    {
                        var tagWithData = new TagWithDataClass(tag.pEPC, tag.ubPort);
                        // When ok is true only the first six words are kept; otherwise every word
                        // read is added. Each word becomes a TagDataClass with 0 as its first
                        // argument.
                        foreach (var temp in ok ? tag.rguwData.Take(6) : tag.rguwData)
                        {
                            tagWithData.Data.Add(new TagDataClass(0, temp));
                        }
                        tags.Add(tagWithData);
                    }
                }

                RefreshTagsGlowState = GlowBehavior.GlowState.OK;
            }
            else
            {
                RefreshTagsGlowState = GlowBehavior.GlowState.Error;
            }

            // Tags is replaced on every refresh, and an empty list is set when the read fails. The
            // Tag selection is not changed here.
            Tags = tags;
        }

        private GlowBehavior.GlowState _refreshTagsGlowState;

        /// <summary>
        /// Raises a change on every set, even when the state is the same.
        /// </summary>
        public GlowBehavior.GlowState RefreshTagsGlowState
        {
            get
            {
                return _refreshTagsGlowState;
            }
            set
            {
                _refreshTagsGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        List<TagWithDataClass> _tags = new List<TagWithDataClass>();

        /// <summary>
        /// The list itself does not report changes, so a refresh must assign a new list for the
        /// view to update.
        /// </summary>
        public List<TagWithDataClass> Tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
                NotifyOfPropertyChange();
            }
        }

        private TagWithDataClass _tag;
        
        public TagWithDataClass Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                // Both sides are cast to TagClass, so the == that TagClass supplies (reference
                // equality if it defines none) decides whether a new selection counts as a change
                // and raises CanApplySelectedTag.
                if ((TagClass)_tag != (TagClass)value)
                {
                    _tag = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanApplySelectedTag);
                }
            }
        }

        #endregion

        #region OK

        /// <summary>
        /// Guard for OK: true only when all four error flags are clear.
        /// </summary>
        public bool CanOK
        {
            get
            {
                return !_nameAsStringHasError && !_epcAsStringHasError && !_tidAsStringHasError && !_userGroupHasError;
            }
        }

        /// <summary>
        /// Nothing is kept in this view model, so OK only closes with true.
        /// </summary>
        public void OK()
        {
            TryClose(true);
        }

        #endregion
        #region Cancel

        /// <summary>
        /// Closes with false; anything already written to the model stays.
        /// </summary>
        public void Cancel()
        {
            TryClose(false);
        }

        #endregion
        #region ApplySelectedTag

        /// <summary>
        /// Guard for ApplySelectedTag: true whenever a tag is selected.
        /// </summary>
        public bool CanApplySelectedTag
        {
            get
            {
                return _tag != null;
            }
        }

        /// <summary>
        /// Copies the selected tag's EPC text and its data text into the model's EPC and TID, then
        /// closes the tag section. The EPC and TID flags are refreshed only if the model raises
        /// PropertyChanged for those properties while the dialog is active.
        /// </summary>
        public void ApplySelectedTag()
        {
            if (_tag != null)
            {
                TagUserGroup.EPC = _tag.EPCAsString;
                TagUserGroup.TID = _tag.DataAsString;
                IsExpanded = false;
            }
        }

        #endregion
    }
}
