/*
 * Extends the tag-to-user-group row with validation flags for rows being imported. Each flag
 * raises a property-change notification only when its value actually changes, so bound views can
 * mark the affected cells. The flags are independent: setting one never touches another, and the
 * row's own values are edited through the inherited properties.
 */
using ReaderStartV3.Utilities;

namespace ReaderStartV3.Classes
{
    public class AccessManagerImportTagUserGroupClass : AccessManagerTagUserGroupClass
    {
        /// <summary>
        /// Each flag starts false. The guarded setter skips the notification when the same value is
        /// assigned again, so repeated validation passes cause no extra UI updates.
        /// </summary>
        private bool _nameHasError = false;
        public bool NameHasError
        {
            get { return _nameHasError; }
            set
            {
                if (_nameHasError != value)
                {
                    _nameHasError = value;
                    NotifyOfPropertyChange(nameof(NameHasError));
                }
            }
        }

        private bool _nameNotUnique = false;
        public bool NameNotUnique
        {
            get { return _nameNotUnique; }
            set
            {
                if (_nameNotUnique != value)
                {
                    _nameNotUnique = value;
                    NotifyOfPropertyChange(nameof(NameNotUnique));
                }
            }
        }

        private bool _epcAndTIDNotUnique = false;
        public bool EPCAndTIDNotUnique
        {
            get { return _epcAndTIDNotUnique; }
            set
            {
                if (_epcAndTIDNotUnique != value)
                {
                    _epcAndTIDNotUnique = value;
                    NotifyOfPropertyChange(nameof(EPCAndTIDNotUnique));
                }
            }
        }

        private bool _epcHasError = false;
        public bool EPCHasError
        {
            get { return _epcHasError; }
            set
            {
                if (_epcHasError != value)
                {
                    _epcHasError = value;
                    NotifyOfPropertyChange(nameof(EPCHasError));
                }
            }
        }

        private bool _tidHasError = false;
        public bool TIDHasError
        {
            get { return _tidHasError; }
            set
            {
                if (_tidHasError != value)
                {
                    _tidHasError = value;
                    NotifyOfPropertyChange(nameof(TIDHasError));
                }
            }
        }

        private bool _idUserGroupHasError = false;
        public bool IdUserGroupHasError
        {
            get { return _idUserGroupHasError; }
            set
            {
                if (_idUserGroupHasError != value)
                {
                    _idUserGroupHasError = value;
                    NotifyOfPropertyChange(nameof(IdUserGroupHasError));
                }
            }
        }

        /// <summary>
        /// Nothing in this class computes this flag, so the code running the import decides when a
        /// row counts as over the tag limit.
        /// </summary>
        private bool _maxTagCountReached = false;
        public bool MaxTagCountReached
        {
            get { return _maxTagCountReached; }
            set
            {
                if (_maxTagCountReached != value)
                {
                    _maxTagCountReached = value;
                    NotifyOfPropertyChange(nameof(MaxTagCountReached));
                }
            }
        }

        /// <summary>
        /// Starts a row with Id 0 and a null EPC, TID and user group. Until UserGroup is assigned,
        /// the base Add and Edit return null for this row instead of SQL.
        /// </summary>
        public AccessManagerImportTagUserGroupClass(string name) : base(0, name, null, null, null)
        { }
    }
}
