/*
 * Abstract base that joins the app's AppClass with the ILicenseManagement contract. It holds the
 * license state (hardware key, license key, key and license types, numeric and text license data,
 * demo data, release key) as properties that raise change notifications, plus a glow state for
 * four of the operations. Subclasses implement the six asynchronous operations and are expected to
 * write results into these properties; the base class calls none of the operations itself.
 */
using ReaderStartV3LicenseManagement;
using System.Threading.Tasks;
using static Effects.GlowBehavior;

namespace ReaderStartV3.Classes
{
    internal abstract class AppLicenseManagementClass : AppClass, ILicenseManagement
    {
        #region Private Fields

        /// <summary>
        /// Backing fields with no validation; whatever a setter receives is stored as is.
        /// </summary>
        private string _hardwareKey;
        private string _licenseKey;
        private LicenseKeyType _licenseKeyType;
        private LicenseType _licenseType;
        private string _licenseDataText;
        private uint _licenseData;
        private uint _licenseDataDemo;
        private string _releaseKey;
        private GlowState _getHardwareKeyGlowState;
        private GlowState _getLicenseKeyGlowState;
        private GlowState _setLicenseKeyGlowState;
        private GlowState _getReleaseKeyGlowState;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// All six operations are abstract and return Task, so each subclass decides how the work
        /// is done and awaited.
        /// </summary>
        public abstract Task GetHardwareKey();

        public abstract Task GetLicenseKey();

        public abstract Task SetLicenseKey();

        public abstract Task GetReleaseKey();

        public abstract Task ActivateLicense();

        public abstract Task ReleaseLicense();

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// String != compares by value, so assigning equal text, or null over null, raises no
        /// notification.
        /// </summary>
        public string HardwareKey
        {
            get => _hardwareKey;
            set
            {
                if (_hardwareKey != value)
                {
                    _hardwareKey = value;
                    NotifyOfPropertyChange(nameof(HardwareKey));
                }
            }
        }

        public string LicenseKey
        {
            get => _licenseKey;
            set
            {
                if (_licenseKey != value)
                {
                    _licenseKey = value;
                    NotifyOfPropertyChange(nameof(LicenseKey));
                }
            }
        }

        /// <summary>
        /// Enum comparison means assigning the current key type again is ignored.
        /// </summary>
        public LicenseKeyType LicenseKeyType
        {
            get => _licenseKeyType;
            set
            {
                if (_licenseKeyType != value)
                {
                    _licenseKeyType = value;
                    NotifyOfPropertyChange(nameof(LicenseKeyType));
                }
            }
        }

        public LicenseType LicenseType
        {
            get => _licenseType;
            set
            {
                if (_licenseType != value)
                {
                    _licenseType = value;
                    NotifyOfPropertyChange(nameof(LicenseType));
                }
            }
        }

        /// <summary>
        /// LicenseData and LicenseDataText are stored independently; setting one does not update
        /// the other.
        /// </summary>
        public uint LicenseData
        {
            get => _licenseData;
            set
            {
                if (_licenseData != value)
                {
                    _licenseData = value;
                    NotifyOfPropertyChange(nameof(LicenseData));
                }
            }
        }

        public string LicenseDataText
        {
            get => _licenseDataText;
            set
            {
                if (_licenseDataText != value)
                {
                    _licenseDataText = value;
                    NotifyOfPropertyChange(nameof(LicenseDataText));
                }
            }
        }

        /// <summary>
        /// Kept separate from LicenseData, so the demo value and the regular value can differ at
        /// the same time.
        /// </summary>
        public uint LicenseDataDemo
        {
            get => _licenseDataDemo;
            set
            {
                if (_licenseDataDemo != value)
                {
                    _licenseDataDemo = value;
                    NotifyOfPropertyChange(nameof(LicenseDataDemo));
                }
            }
        }

        /// <summary>
        /// Same change-only notification rule as the other string properties.
        /// </summary>
        public string ReleaseKey
        {
            get => _releaseKey;
            set
            {
                if (_releaseKey != value)
                {
                    _releaseKey = value;
                    NotifyOfPropertyChange(nameof(ReleaseKey));
                }
            }
        }

        /// <summary>
        /// Unlike the value properties, the four glow states notify on every set, so assigning the
        /// same state again still raises a notification.
        /// </summary>
        public GlowState GetHardwareKeyGlowState
        {
            get => _getHardwareKeyGlowState;
            set
            {
                _getHardwareKeyGlowState = value;
                NotifyOfPropertyChange(nameof(GetHardwareKeyGlowState));
            }
        }

        public GlowState GetLicenseKeyGlowState
        {
            get => _getLicenseKeyGlowState;
            set
            {
                _getLicenseKeyGlowState = value;
                NotifyOfPropertyChange(nameof(GetLicenseKeyGlowState));
            }
        }

        /// <summary>
        /// Pairs with the SetLicenseKey operation.
        /// </summary>
        public GlowState SetLicenseKeyGlowState
        {
            get => _setLicenseKeyGlowState;
            set
            {
                _setLicenseKeyGlowState = value;
                NotifyOfPropertyChange(nameof(SetLicenseKeyGlowState));
            }
        }

        /// <summary>
        /// There is no glow state for ActivateLicense or ReleaseLicense; only four of the six
        /// operations have one.
        /// </summary>
        public GlowState GetReleaseKeyGlowState
        {
            get => _getReleaseKeyGlowState;
            set
            {
                _getReleaseKeyGlowState = value;
                NotifyOfPropertyChange(nameof(GetReleaseKeyGlowState));
            }
        }

        #endregion Public Properties
    }
}
