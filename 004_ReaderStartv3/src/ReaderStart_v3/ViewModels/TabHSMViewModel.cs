/*
 * Drives a hardware security module through the connected reader from one tab. Hex-string inputs
 * are parsed into byte lists and validated as they are set, and each validation flag raises change
 * notices for the Can guard properties that Caliburn.Micro pairs by name with the action methods.
 * Each action sets IsBusy, then awaits a private task that calls
 * ReaderFunctionsClass.ReaderFunctions. Each task checks the reader error code, then the timeout,
 * then the device result flag, publishes a StatusDataClass to the event aggregator and sets a glow
 * state. Changing a key or a public certificate first wraps keys locally through CRRU4 or runs a
 * get-challenge, sign, authenticate sequence with a PEM file. Aggregator messages reset the HSM
 * type and wrapping algorithm on disconnect, and recompute tab visibility when the unlock password
 * is entered.
 */
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using RRU4DotNet;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Effects;
using Caliburn.Micro;
using ReaderStartV3.OEM;
using ReaderStartV3.Helper;
using ReaderHelperClass;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// MEF exports the class under the TabViewModelClass contract, so it is created and listed with
    /// the other tabs. Implementing IHandle lets the event aggregator deliver CaliburnMessageClass
    /// messages to HandleAsync.
    /// </summary>
    [Export(typeof(TabViewModelClass))]
    internal class TabHSMViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        #region Private members
        // Services
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Read only in UpdateShowTab, where its UnlockPasswordEntered flag gates the tab together
        /// with the OEM setting.
        /// </summary>
        private readonly ApplicationSettings _applicationSettings;
        #endregion

        #region Properties
        public IGlobalReader GlobalReader { get; }
        public override string DisplayName
        {
            // The title is fetched from the localized resources on every read.
            get => Properties.Resources.HighSecurityModule;
            // Assignments are discarded on purpose, so any value a caller or the framework sets
            // never replaces the resource title.
            set { }
        }

        /// <summary>
        /// Starts from the localized resource but, unlike DisplayName, can be overwritten because
        /// the setter is auto-implemented.
        /// </summary>
        public override string Abbreviation { get; set; } = Properties.Resources.AbbreviationHighSecurityModule;

        // Busy
        private bool _isBusy = false;
        /// <summary>
        /// Set to true for the whole duration of every action method and back to false afterwards.
        /// The equality check keeps repeated assignments from raising PropertyChanged.
        /// </summary>
        public override bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange(nameof(IsBusy));
                }
            }
        }

        /// <summary>
        /// Supplies ShowTabHSM, which only counts when the unlock password has been entered and the
        /// development flag is off.
        /// </summary>
        private readonly OEMSettings _oemSettings;

        // Show tab
        private bool _showTab = false;
        /// <summary>
        /// Computed by UpdateShowTab and not derived from any input on this tab. The change notice
        /// lets the host show or hide the tab when the unlock state changes.
        /// </summary>
        public override bool ShowTab
        {
            get => _showTab;
            set
            {
                if (_showTab != value)
                {
                    _showTab = value;
                    NotifyOfPropertyChange(nameof(ShowTab));
                }
            }
        }

        // Entry
        internal enum EnumHSMType : byte
        {
            /// <summary>
            /// The HSM type only decides which route HSMSetWrappingKeyTask takes. HSMT_SAM_AV3
            /// wraps the keys locally and sends them directly. Every other value, including
            /// HSMT_Unknown, goes through the challenge and authentication sequence and so needs a
            /// private key file.
            /// </summary>
            HSMT_A70CM = 0b_0000_0000,
            HSMT_SAM_AV3 = 0b_000_0001,
            HSMT_Unknown = 0b_1111_1111
        }

        /// <summary>
        /// Starts as HSMT_Unknown and is put back to that value by HandleAsync when the reader
        /// disconnects.
        /// </summary>
        private EnumHSMType _hsmType = EnumHSMType.HSMT_Unknown;
        public EnumHSMType HSMType
        {
            get => _hsmType;
            set
            {
                if (_hsmType != value)
                {
                    _hsmType = value;
                    NotifyOfPropertyChange(nameof(HSMType));
                }
            }
        }
        private byte _hsmKeyIndex = 0;
        /// <summary>
        /// Nullable so a cleared numeric input can bind to it; null is stored as 0. The backing
        /// byte limits indexes to 0..255, and the same index is sent for encrypt, decrypt and AES
        /// key wrapping.
        /// </summary>
        public byte? HSMKeyIndex
        {
            get => _hsmKeyIndex;
            set
            {
                var tempValue = value ?? 0;
                if (_hsmKeyIndex != tempValue)
                {
                    _hsmKeyIndex = tempValue;
                    NotifyOfPropertyChange(nameof(HSMKeyIndex));
                }
            }
        }

        /// <summary>
        /// ECB is the default. Both crypto guards are re-raised on change because CBC also requires
        /// a valid IV and ECB does not, so switching mode can enable or disable the buttons even
        /// with no other input changing.
        /// </summary>
        private AESModeClass _aesMode = AESModeClass.AESModeECB;
        public AESModeClass AESMode
        {
            get => _aesMode;
            set
            {
                if (_aesMode != value)
                {
                    _aesMode = value;
                    NotifyOfPropertyChange(nameof(AESMode));
                    NotifyOfPropertyChange(() => CanHSMDecrypt);
                    NotifyOfPropertyChange(() => CanHSMEncrypt);
                }
            }
        }

        /// <summary>
        /// The text and its parsed bytes are updated together in the setter. The tasks send _iv,
        /// while validation is based only on the text length.
        /// </summary>
        private string _ivAsString;
        private List<byte> _iv;
        public string IVAsString
        {
            get => _ivAsString;
            set
            {
                if (_ivAsString != value)
                {
                    _ivAsString = value;
                    _iv = _ivAsString?.HexToByteList();
                    // Exactly 32 hex characters are accepted, which is 16 bytes or one AES block.
                    // A null value gives a null length, which is not equal to 32, so null is
                    // flagged as an error. For example, 32 characters pass, and 30 or 34
                    // characters fail.
                    IVAsStringHasError = _ivAsString?.Length != 32;
                    NotifyOfPropertyChange(nameof(IVAsString));
                }
            }
        }
        /// <summary>
        /// Starts as an error, so in CBC mode both crypto actions stay disabled until an IV of the
        /// right length is typed.
        /// </summary>
        private bool _ivAsStringHasError = true;
        public bool IVAsStringHasError
        {
            get => _ivAsStringHasError;
            set
            {
                if (_ivAsStringHasError != value)
                {
                    _ivAsStringHasError = value;
                    NotifyOfPropertyChange(nameof(IVAsStringHasError));
                    NotifyOfPropertyChange(() => CanHSMDecrypt);
                    NotifyOfPropertyChange(() => CanHSMEncrypt);
                }
            }
        }

        private string _ciphertextAsString;
        private List<byte> _ciphertext;
        public string CiphertextAsString
        {
            get => _ciphertextAsString;
            set
            {
                if (_ciphertextAsString != value)
                {
                    _ciphertextAsString = value;
                    _ciphertext = _ciphertextAsString?.HexToByteList();
                    // Valid only if non-null, non-empty and a whole number of 16-byte blocks. For
                    // null text, null > 0 is false, so the negation gives true and the ||
                    // short-circuits before .Length is read. Example: 64 characters give 32 bytes,
                    // two blocks, which is valid; 48 characters leave a remainder of 16 under %
                    // 32, which is an error.
                    CiphertextAsStringHasError = !(_ciphertextAsString?.Length > 0) || _ciphertextAsString.Length % 32 != 0;
                    NotifyOfPropertyChange(nameof(CiphertextAsString));
                }
            }
        }
        /// <summary>
        /// Starts as an error, so decrypt is disabled until ciphertext is entered or produced by a
        /// successful encrypt.
        /// </summary>
        private bool _ciphertextAsStringHasError = true;
        public bool CiphertextAsStringHasError
        {
            get => _ciphertextAsStringHasError;
            set
            {
                if (_ciphertextAsStringHasError != value)
                {
                    _ciphertextAsStringHasError = value;
                    NotifyOfPropertyChange(nameof(CiphertextAsStringHasError));
                    // Only decrypt consumes the ciphertext, so only its guard is re-raised.
                    NotifyOfPropertyChange(() => CanHSMDecrypt);
                }
            }
        }

        private string _plaintextAsString;
        private List<byte> _plaintext;
        public string PlaintextAsString
        {
            get => _plaintextAsString;
            set
            {
                if (_plaintextAsString != value)
                {
                    _plaintextAsString = value;
                    _plaintext = _plaintextAsString?.HexToByteList();
                    // Same rule as the ciphertext: non-null, non-empty and a multiple of 32 hex
                    // characters. No padding is added anywhere here, so the plaintext must already
                    // fill whole AES blocks. For example, 32 characters pass and 40 fail.
                    PlaintextAsStringHasError = !(_plaintextAsString?.Length > 0) || _plaintextAsString.Length % 32 != 0;
                    NotifyOfPropertyChange(nameof(PlaintextAsString));
                }
            }
        }
        /// <summary>
        /// Starts as an error, so encrypt is disabled until plaintext is entered or returned by a
        /// successful decrypt.
        /// </summary>
        private bool _plaintextAsStringHasError = true;
        public bool PlaintextAsStringHasError
        {
            get => _plaintextAsStringHasError;
            set
            {
                if (_plaintextAsStringHasError != value)
                {
                    _plaintextAsStringHasError = value;
                    NotifyOfPropertyChange(nameof(PlaintextAsStringHasError));
                    // Only encrypt consumes the plaintext, so only its guard is re-raised.
                    NotifyOfPropertyChange(() => CanHSMEncrypt);
                }
            }
        }

        private string _diversificationDataAsString;
        private List<byte> _diversificationData;
        public string DiversificationDataAsString
        {
            get => _diversificationDataAsString;
            set
            {
                if (_diversificationDataAsString != value)
                {
                    _diversificationDataAsString = value;
                    _diversificationData = _diversificationDataAsString?.HexToByteList();
                    // Must be shorter than 62 characters and of even length, so at most 60
                    // characters or 30 bytes. Null makes null < 62 false, and the negation flags
                    // it as an error. Examples: "0102" is 2 bytes and valid; "012" is odd and an
                    // error; 62 characters are an error.
                    DiversificationDataAsStringHasError = !(_diversificationDataAsString?.Length < 62) || _diversificationDataAsString.Length % 2 != 0;
                    NotifyOfPropertyChange(nameof(DiversificationDataAsString));
                }
            }
        }
        /// <summary>
        /// Starts as valid, unlike the other inputs, so both crypto actions are allowed before
        /// diversification data has ever been entered; _diversificationData is then null and is
        /// passed as null.
        /// </summary>
        private bool _diversificationDataAsStringHasError = false;
        public bool DiversificationDataAsStringHasError
        {
            get => _diversificationDataAsStringHasError;
            set
            {
                if (_diversificationDataAsStringHasError != value)
                {
                    _diversificationDataAsStringHasError = value;
                    NotifyOfPropertyChange(nameof(DiversificationDataAsStringHasError));
                    // Encrypt and decrypt both send diversification data, so both guards are
                    // re-raised.
                    NotifyOfPropertyChange(() => CanHSMEncrypt);
                    NotifyOfPropertyChange(() => CanHSMDecrypt);
                }
            }
        }

        /// <summary>
        /// Defaults to 1 byte. A null from the input becomes 0, and the value is passed unchanged
        /// to the reader because there is no range check or guard for random data.
        /// </summary>
        private uint _randomDataLength = 1;
        public uint? RandomDataLength
        {
            get => _randomDataLength;
            set
            {
                var tempValue = value ?? 0;
                if (_randomDataLength != tempValue)
                {
                    _randomDataLength = tempValue;
                    NotifyOfPropertyChange(nameof(RandomDataLength));
                }
            }
        }

        /// <summary>
        /// Display-only output of HSMGetRandomDataTask; it is not parsed into bytes or validated.
        /// </summary>
        private string _randomDataAsString;
        public string RandomDataAsString
        {
            get => _randomDataAsString;
            set
            {
                if (_randomDataAsString != value)
                {
                    _randomDataAsString = value;
                    NotifyOfPropertyChange(nameof(RandomDataAsString));
                }
            }
        }

        private string _wrappingKeyAsString;
        private List<byte> _wrappingKey;
        public string WrappingKeyAsString
        {
            get => _wrappingKeyAsString;
            set
            {
                if (_wrappingKeyAsString != value)
                {
                    _wrappingKeyAsString = value;
                    _wrappingKey = _wrappingKeyAsString?.HexToByteList();
                    // The wrapping key for AES key loading must be exactly 32 hex characters (16
                    // bytes); null or any other length is flagged as an error.
                    WrappingKeyAsStringHasError = _wrappingKeyAsString?.Length != 32;
                    NotifyOfPropertyChange(nameof(WrappingKeyAsString));
                }
            }
        }
        private bool _wrappingKeyAsStringHasError = true;
        public bool WrappingKeyAsStringHasError
        {
            get => _wrappingKeyAsStringHasError;
            set
            {
                if (_wrappingKeyAsStringHasError != value)
                {
                    _wrappingKeyAsStringHasError = value;
                    NotifyOfPropertyChange(nameof(WrappingKeyAsStringHasError));
                    // Only the AES key loading action uses this key, so only its guard is
                    // re-raised.
                    NotifyOfPropertyChange(() => CanHSMSetAESKey);
                }
            }
        }

        private string _aesKeyAsString;
        private List<byte> _aesKey;
        public string AESKeyAsString
        {
            get => _aesKeyAsString;
            set
            {
                if (_aesKeyAsString != value)
                {
                    _aesKeyAsString = value;
                    _aesKey = _aesKeyAsString?.HexToByteList();
                    // The AES key to be loaded must also be exactly 32 hex characters; null fails
                    // because its length compares as not equal to 32.
                    AESKeyAsStringHasError = _aesKeyAsString?.Length != 32;
                    NotifyOfPropertyChange(nameof(AESKeyAsString));
                }
            }
        }
        private bool _aesKeyAsStringHasError = true;
        public bool AESKeyAsStringHasError
        {
            get => _aesKeyAsStringHasError;
            set
            {
                if (_aesKeyAsStringHasError != value)
                {
                    _aesKeyAsStringHasError = value;
                    NotifyOfPropertyChange(nameof(AESKeyAsStringHasError));
                    NotifyOfPropertyChange(() => CanHSMSetAESKey);
                }
            }
        }

        /// <summary>
        /// Uses Caliburn's Set helper, which stores the value and raises PropertyChanged only when
        /// the new value differs from the old one.
        /// </summary>
        private Array _wrappingAlgorithms;
        public Array WrappingAlgorithms
        {
            get => _wrappingAlgorithms;
            set => Set(ref _wrappingAlgorithms, value, nameof(WrappingAlgorithms));
        }

        /// <summary>
        /// Passed to every local wrapping call and to both the AES key and wrapping key reader
        /// calls. HandleAsync resets it to the enum default on disconnect.
        /// </summary>
        private tHSMWrappingAlgorithm _wrappingAlgorithm;
        public tHSMWrappingAlgorithm WrappingAlgorithm
        {
            get => _wrappingAlgorithm;
            set
            {
                if (_wrappingAlgorithm != value)
                {
                    _wrappingAlgorithm = value;
                    NotifyOfPropertyChange(nameof(WrappingAlgorithm));
                }
            }
        }

        private string _newWrappingKeyAsString;
        private List<byte> _newWrappingKey;
        public string NewWrappingKeyAsString
        {
            get => _newWrappingKeyAsString;
            set
            {
                if (_newWrappingKeyAsString != value)
                {
                    _newWrappingKeyAsString = value;
                    _newWrappingKey = _newWrappingKeyAsString?.HexToByteList();
                    // The new wrapping key must be exactly 32 hex characters; the setter checks
                    // length only.
                    NewWrappingKeyAsStringHasError = _newWrappingKeyAsString?.Length != 32;
                    NotifyOfPropertyChange(nameof(NewWrappingKeyAsString));
                }
            }
        }
        private bool _newWrappingKeyAsStringHasError = true;
        public bool NewWrappingKeyAsStringHasError
        {
            get => _newWrappingKeyAsStringHasError;
            set
            {
                if (_newWrappingKeyAsStringHasError != value)
                {
                    _newWrappingKeyAsStringHasError = value;
                    NotifyOfPropertyChange(nameof(NewWrappingKeyAsStringHasError));
                    // Only the wrapping key change uses this value, so only that guard is
                    // re-raised.
                    NotifyOfPropertyChange(() => CanHSMSetWrappingKey);
                }
            }
        }

        private string _oldWrappingKeyAsString;
        private List<byte> _oldWrappingKey;
        public string OldWrappingKeyAsString
        {
            get => _oldWrappingKeyAsString;
            set
            {
                if (_oldWrappingKeyAsString != value)
                {
                    _oldWrappingKeyAsString = value;
                    _oldWrappingKey = _oldWrappingKeyAsString?.HexToByteList();
                    // The current wrapping key follows the same 32-character rule as the new one.
                    // Both must pass before HSMSetWrappingKey can run on any HSM type.
                    OldWrappingKeyAsStringHasError = _oldWrappingKeyAsString?.Length != 32;
                    NotifyOfPropertyChange(nameof(OldWrappingKeyAsString));
                }
            }
        }
        private bool _oldWrappingKeyAsStringHasError = true;
        public bool OldWrappingKeyAsStringHasError
        {
            get => _oldWrappingKeyAsStringHasError;
            set
            {
                if (_oldWrappingKeyAsStringHasError != value)
                {
                    _oldWrappingKeyAsStringHasError = value;
                    NotifyOfPropertyChange(nameof(OldWrappingKeyAsStringHasError));
                    // Re-raises the wrapping key guard so the button reflects the old key's
                    // validity immediately.
                    NotifyOfPropertyChange(() => CanHSMSetWrappingKey);
                }
            }
        }

        private string _privateCertificate;
        public string PrivateCertificate
        {
            get => _privateCertificate;
            set
            {
                if (_privateCertificate != value)
                {
                    _privateCertificate = value;
                    // Validity is only whether the file exists at the moment the path is set;
                    // File.Exists returns false for null or empty paths. The file is read much
                    // later inside a try block, so a file removed in between is reported as an
                    // exception message.
                    PrivateCertificateHasError = !File.Exists(_privateCertificate);
                    NotifyOfPropertyChange(nameof(PrivateCertificate));
                }
            }
        }
        private bool _privateCertificateHasError = true;
        public bool PrivateCertificateHasError
        {
            get => _privateCertificateHasError;
            set
            {
                if (_privateCertificateHasError != value)
                {
                    _privateCertificateHasError = value;
                    NotifyOfPropertyChange(nameof(PrivateCertificateHasError));
                    // Only matters for HSM types other than HSMT_SAM_AV3, because the guard
                    // ignores the private key there.
                    NotifyOfPropertyChange(() => CanHSMSetWrappingKey);
                }
            }
        }

        private string _oldPrivateCertificate;
        public string OldPrivateCertificate
        {
            get => _oldPrivateCertificate;
            set
            {
                if (_oldPrivateCertificate != value)
                {
                    _oldPrivateCertificate = value;
                    // The private key used to authenticate before a public certificate is
                    // replaced. It uses the same existence check, made only when the path is set.
                    OldPrivateCertificateHasError = !File.Exists(_oldPrivateCertificate);
                    NotifyOfPropertyChange(nameof(OldPrivateCertificate));
                }
            }
        }
        private bool _oldPrivateCertificateHasError = true;
        public bool OldPrivateCertificateHasError
        {
            get => _oldPrivateCertificateHasError;
            set
            {
                if (_oldPrivateCertificateHasError != value)
                {
                    _oldPrivateCertificateHasError = value;
                    NotifyOfPropertyChange(nameof(OldPrivateCertificateHasError));
                    // Re-raises the guard of the public certificate action, which needs both this
                    // file and the new public file.
                    NotifyOfPropertyChange(() => CanHSMSetPublicCertificate);
                }
            }
        }

        private string _newPublicCertificate;
        public string NewPublicCertificate
        {
            get => _newPublicCertificate;
            set
            {
                if (_newPublicCertificate != value)
                {
                    _newPublicCertificate = value;
                    // The public certificate file that will be sent to the HSM. Only its existence
                    // is checked here, and its content is read when the action runs.
                    NewPublicCertificateHasError = !File.Exists(_newPublicCertificate);
                    NotifyOfPropertyChange(nameof(NewPublicCertificate));
                }
            }
        }
        private bool _newPublicCertificateHasError = true;
        public bool NewPublicCertificateHasError
        {
            get => _newPublicCertificateHasError;
            set
            {
                if (_newPublicCertificateHasError != value)
                {
                    _newPublicCertificateHasError = value;
                    NotifyOfPropertyChange(nameof(NewPublicCertificateHasError));
                    // Re-raises the same guard as the old private key flag, since both files are
                    // required together.
                    NotifyOfPropertyChange(() => CanHSMSetPublicCertificate);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, the glow state setters have no equality check and raise
        /// PropertyChanged on every assignment, so a second OK after an OK still notifies the view.
        /// Each glow state starts as None and is set only to OK or Error by its task.
        /// </summary>
        private Effects.GlowBehavior.GlowState _hsmDecryptGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState HSMDecryptGlowState
        {
            get => _hsmDecryptGlowState;
            set
            {
                _hsmDecryptGlowState = value;
                NotifyOfPropertyChange(nameof(HSMDecryptGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _hsmEncryptGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState HSMEncryptGlowState
        {
            get => _hsmEncryptGlowState;
            set
            {
                _hsmEncryptGlowState = value;
                NotifyOfPropertyChange(nameof(HSMEncryptGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _hsmGetRandomDataGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState HSMGetRandomDataGlowState
        {
            get => _hsmGetRandomDataGlowState;
            set
            {
                _hsmGetRandomDataGlowState = value;
                NotifyOfPropertyChange(nameof(HSMGetRandomDataGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _hsmSetAESKeyGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState HSMSetAESKeyGlowState
        {
            get => _hsmSetAESKeyGlowState;
            set
            {
                _hsmSetAESKeyGlowState = value;
                NotifyOfPropertyChange(nameof(HSMSetAESKeyGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _hsmSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState HSMSetWrappingKeyGlowState
        {
            get => _hsmSetWrappingKeyGlowState;
            set
            {
                _hsmSetWrappingKeyGlowState = value;
                NotifyOfPropertyChange(nameof(HSMSetWrappingKeyGlowState));
            }
        }

        private Effects.GlowBehavior.GlowState _hsmSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.None;
        public Effects.GlowBehavior.GlowState HSMSetPublicCertificateGlowState
        {
            get => _hsmSetPublicCertificateGlowState;
            set
            {
                _hsmSetPublicCertificateGlowState = value;
                NotifyOfPropertyChange(nameof(HSMSetPublicCertificateGlowState));
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// MEF supplies all four dependencies. SubscribeOnUIThread makes the aggregator call
        /// HandleAsync on the UI thread. Both settings fields must be assigned before UpdateShowTab
        /// runs because it reads them, so that call has to stay last.
        /// </summary>
        [ImportingConstructor]
        public TabHSMViewModel(IEventAggregator eventAggregator, 
            ApplicationSettings applicationSettings, 
            OEMSettings oemSettings,
            IGlobalReader globalReader)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.SubscribeOnUIThread(this);
            _applicationSettings = applicationSettings;
            _oemSettings = oemSettings;
            GlobalReader = globalReader;
            UpdateShowTab();
        }
        #endregion

        #region Private methods
        private void UpdateShowTab()
        {
            // && binds tighter than ||, so this means development OR (unlocked AND OEM allows the
            // tab). Example: development off, unlocked, OEM flag false gives a hidden tab;
            // development on shows the tab regardless of the other two.
            ShowTab = GlobalDevelopment.DevelopmentTrue || _applicationSettings.UnlockPasswordEntered && _oemSettings.ShowTabHSM;
        }
        #endregion

        #region Public Methods
        #region HSMDecrypt
        /// <summary>
        /// ECB ignores the IV flag, CBC needs a valid IV, and any other non-null mode yields false.
        /// Ciphertext and diversification data must also be valid. Example: CBC with a 30-character
        /// IV gives false even with valid ciphertext. The guard reads the backing flags, so it
        /// stays current only through the notices the flag setters raise.
        /// </summary>
        public bool CanHSMDecrypt =>
            _aesMode is not null &&
            (
                _aesMode == AESModeClass.AESModeECB ||
                _aesMode == AESModeClass.AESModeCBC && !_ivAsStringHasError
            ) && !_ciphertextAsStringHasError && !_diversificationDataAsStringHasError;

        /// <summary>
        /// Bound by name as the Caliburn action guarded by CanHSMDecrypt. IsBusy brackets the
        /// awaited task so the view can show activity while the reader works.
        /// </summary>
        public async void HSMDecrypt()
        {
            IsBusy = true;
            await HSMDecryptTask();
            IsBusy = false;
        }

        private async Task HSMDecryptTask()
        {
            string plaintext = null;
            // The IV is sent only in CBC mode, and in ECB it is passed as null even if IV text was
            // entered. The ciphertext and diversification lists are copied to arrays, and a null
            // list stays null through the ?. operator.
            var result = await ReaderFunctionsClass.ReaderFunctions.HSMDecryptTask(_hsmKeyIndex, _aesMode.Value, _ciphertext?.ToArray(), _aesMode == AESModeClass.AESModeCBC ? _iv?.ToArray() : null, _diversificationData?.ToArray());
            // The checks go in order: reader communication error, then timeout, then the device's
            // own result flag. ResultData is read only after the first two pass, and each failure
            // level publishes its own error text.
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        // Each byte is written as two uppercase hex digits with no separator,
                        // matching the form the input setters count. Example: bytes 0x0A, 0xFF
                        // become "0AFF".
                        plaintext = string.Join(string.Empty, result.ResultData.Plaintext.Select(c => c.ToString("X2")));
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMDecrypt: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Info));
                        HSMDecryptGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMDecrypt: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Error));
                        HSMDecryptGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMDecrypt: {Properties.Resources.Timeout}", EnumMessageType.Error));
                    HSMDecryptGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMDecrypt: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}", EnumMessageType.Error));
                HSMDecryptGlowState = Effects.GlowBehavior.GlowState.Error;
            }
            // Assigned after every branch, so a failure stores null. That clears the plaintext box
            // and, through the setter's null check, sets PlaintextAsStringHasError, which disables
            // encrypt until new plaintext arrives.
            PlaintextAsString = plaintext;
        }
        #endregion

        #region HSMEncrypt
        /// <summary>
        /// Mirrors CanHSMDecrypt but checks the plaintext instead of the ciphertext. The IV rule is
        /// the same: it is required for CBC and ignored for ECB.
        /// </summary>
        public bool CanHSMEncrypt =>
            _aesMode is not null &&
            (
                _aesMode == AESModeClass.AESModeECB ||
                _aesMode == AESModeClass.AESModeCBC && !_ivAsStringHasError
            ) && !_plaintextAsStringHasError && !_diversificationDataAsStringHasError;
        /// <summary>
        /// Caliburn action paired with CanHSMEncrypt; IsBusy stays true for the whole reader round
        /// trip.
        /// </summary>
        public async void HSMEncrypt()
        {
            IsBusy = true;
            await HSMEncryptTask();
            IsBusy = false;
        }

        private async Task HSMEncryptTask()
        {
            string ciphertext = null;
            // Uses the same argument order as decrypt, with the plaintext in place of the
            // ciphertext and the IV again sent only in CBC mode.
            var result = await ReaderFunctionsClass.ReaderFunctions.HSMEncryptTask(_hsmKeyIndex, _aesMode.Value, _plaintext?.ToArray(), _aesMode == AESModeClass.AESModeCBC ? _iv?.ToArray() : null, _diversificationData?.ToArray());
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        // Unseparated uppercase hex, so a result of whole blocks passes the
                        // ciphertext setter's multiple-of-32 check and can be decrypted straight
                        // away.
                        ciphertext = string.Join(string.Empty, result.ResultData.Ciphertext.Select(c => c.ToString("X2")));
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMEncrypt: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Info));
                        HSMEncryptGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMEncrypt: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Error));
                        HSMEncryptGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMEncrypt: {Properties.Resources.Timeout}", EnumMessageType.Error));
                    HSMEncryptGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMEncrypt: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}", EnumMessageType.Error));
                HSMEncryptGlowState = Effects.GlowBehavior.GlowState.Error;
            }
            // A failure stores null here, which clears the ciphertext and disables decrypt through
            // CiphertextAsStringHasError.
            CiphertextAsString = ciphertext;
        }
        #endregion

        #region HSMGetRandomData
        /// <summary>
        /// No Can guard exists for this action, so it stays enabled whatever RandomDataLength
        /// holds.
        /// </summary>
        public async void HSMGetRandomData()
        {
            IsBusy = true;
            await HSMGetRandomDataTask();
            IsBusy = false;
        }

        private async Task HSMGetRandomDataTask()
        {
            string randomData = null;
            // The requested length goes through as a uint, including 0 when the input was cleared.
            var result = await ReaderFunctionsClass.ReaderFunctions.HSMGetRandomDataTask(_randomDataLength);
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        // Bytes are separated by spaces for readability, since this text is never
                        // parsed back. Example: 0x01, 0xAB become "01 AB".
                        randomData = string.Join(" ", result.ResultData.RandomData.Select(c => c.ToString("X2")));
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMGetRandomData: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Info));
                        HSMGetRandomDataGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMGetRandomData: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Error));
                        HSMGetRandomDataGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMGetRandomData: {Properties.Resources.Timeout}", EnumMessageType.Error));
                    HSMGetRandomDataGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMGetRandomData: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}", EnumMessageType.Error));
                HSMGetRandomDataGlowState = Effects.GlowBehavior.GlowState.Error;
            }

            // Null on any failure clears the previous random data from the view.
            RandomDataAsString = randomData;
        }
        #endregion

        #region HSMSetAESKey
        /// <summary>
        /// Both the AES key and its wrapping key must be exactly 32 hex characters; the wrapping
        /// algorithm and key index are not checked.
        /// </summary>
        public bool CanHSMSetAESKey => !_aesKeyAsStringHasError && !_wrappingKeyAsStringHasError;
        public async void HSMSetAESKey()
        {
            // The same condition is checked again so that a call that bypasses the guard does
            // nothing. After it passes, both byte lists are copied to arrays.
            if (!_aesKeyAsStringHasError && !_wrappingKeyAsStringHasError)
            {
                IsBusy = true;
                await HSMSetAESKeyTask(_aesKey.ToArray(), _wrappingKey.ToArray());
                IsBusy = false;
            }
        }

        private async Task HSMSetAESKeyTask(IEnumerable<byte> aesKey, IEnumerable<byte> wrappingKey)
        {
            // Both output arrays start empty and are filled through ref by the local wrap call.
            // Only these wrapped buffers, never the raw key bytes, are passed to the reader call.
            byte[] aesKeyA = Array.Empty<byte>();
            byte[] wrappingKeyA = Array.Empty<byte>();
            // The key is wrapped locally with the chosen algorithm and key index. Only a NOERROR
            // result from this step leads to contacting the reader.
            if (CRRU4.HSMWrapAESKey(_wrappingAlgorithm, _hsmKeyIndex, aesKey.ToArray(), wrappingKey.ToArray(), ref aesKeyA, ref wrappingKeyA) == tResultFlag.NOERROR)
            {
                // The same key index and algorithm used for wrapping are sent along with both
                // wrapped buffers, so the device receives matching parameters.
                var result = await ReaderFunctionsClass.ReaderFunctions.HSMSetAESKeyTask(_hsmKeyIndex, aesKeyA, wrappingKeyA, _wrappingAlgorithm);
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!result.Timeout)
                    {
                        if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetAESKey: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Info));
                            HSMSetAESKeyGlowState = Effects.GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetAESKey: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Error));
                            HSMSetAESKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetAESKey: {Properties.Resources.Timeout}", EnumMessageType.Error));
                        HSMSetAESKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetAESKey: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}", EnumMessageType.Error));
                    HSMSetAESKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                // The local wrapping step failed before the reader was contacted, so the message
                // is labelled with the wrap step rather than with the set action.
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMWrapAESKey: {Properties.Resources.Error}", EnumMessageType.Error));
                HSMSetAESKeyGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }
        #endregion

        #region HSMSetWrappingKey
        /// <summary>
        /// Opens a .pem-filtered dialog owned by the main window. Only a true result assigns the
        /// path, whose setter then re-checks that the file exists; cancel leaves the previous path
        /// and error flag as they were.
        /// </summary>
        public void BrowsePrivateCertificate()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog { Filter = $"{Properties.Resources.PrivateKeyFile}|*.pem" };

            bool? result = openFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);
            if (result == true)
            {
                PrivateCertificate = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Both wrapping keys must be valid. A SAM AV3 type needs no private key file, and any
        /// other type, including HSMT_Unknown, needs an existing one. Example: Unknown type with no
        /// file gives false; SAM AV3 with no file gives true.
        /// </summary>
        public bool CanHSMSetWrappingKey =>
            !_newWrappingKeyAsStringHasError && !_oldWrappingKeyAsStringHasError &&
            (
                _hsmType == EnumHSMType.HSMT_SAM_AV3 ||
                !_privateCertificateHasError
            );
        public async void HSMSetWrappingKey()
        {
            // Repeats the guard so a direct call cannot start with invalid keys or a missing key
            // file.
            if (!_newWrappingKeyAsStringHasError && !_oldWrappingKeyAsStringHasError && (_hsmType == EnumHSMType.HSMT_SAM_AV3 || !_privateCertificateHasError))
            {
                IsBusy = true;
                await HSMSetWrappingKeyTask(_newWrappingKey.ToArray(), _oldWrappingKey.ToArray(), _privateCertificate);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Chooses between two routes by _hsmType. The keys arrive as already-copied byte
        /// sequences, and the private key path is only read on the challenge route.
        /// </summary>
        private async Task HSMSetWrappingKeyTask(IEnumerable<byte> newWrappingKey, IEnumerable<byte> oldWrappingKey, string privateCertificateFile)
        {
            if (_hsmType == EnumHSMType.HSMT_SAM_AV3)
            {
                byte[] newWrappingKeyA = Array.Empty<byte>();
                byte[] oldWrappingKeyA = Array.Empty<byte>();
                // SAM AV3 route: both keys are wrapped locally with HSMWrapWrappingKey and sent
                // directly, with no challenge or authentication step.
                if (CRRU4.HSMWrapWrappingKey(_wrappingAlgorithm, newWrappingKey.ToArray(), oldWrappingKey.ToArray(), ref newWrappingKeyA, ref oldWrappingKeyA) == tResultFlag.NOERROR)
                {
                    // The same reader call is used by both routes, always with the wrapped buffers
                    // and the selected algorithm.
                    var result = await ReaderFunctionsClass.ReaderFunctions.HSMSetWrappingKeyTask(newWrappingKeyA, oldWrappingKeyA, _wrappingAlgorithm);
                    if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (!result.Timeout)
                        {
                            if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetWrappingKey: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Info));
                                HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.OK;
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetWrappingKey: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Error));
                                HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetWrappingKey: {Properties.Resources.Timeout}", EnumMessageType.Error));
                            HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetWrappingKey: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}", EnumMessageType.Error));
                        HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    // Local wrapping failed, so the reader is never contacted on this route.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMWrapWrappingKey: {Properties.Resources.Error}", EnumMessageType.Error));
                    HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                // Challenge route for every type other than SAM AV3. Step one asks the reader for
                // a challenge, and nothing is signed or sent unless this call passes all three
                // checks.
                var resultFirst = await ReaderFunctionsClass.ReaderFunctions.HSMGetChallengeTask();
                if (resultFirst.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!resultFirst.Timeout)
                    {
                        if (resultFirst.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            // The try block covers reading the key file and every later step, so a
                            // missing or unreadable file, or any exception from signing,
                            // authenticating or wrapping, ends as a published error message.
                            try
                            {
                                // The whole PEM text is read and handed to the signer as UTF-8
                                // bytes, not as a parsed key object.
                                string privateCertificate = File.ReadAllText(privateCertificateFile);
                                byte[] signedChallengeA = Array.Empty<byte>();
                                // Signs the reader's challenge with the private key and fills
                                // signedChallengeA through ref. A non-NOERROR result stops the
                                // sequence before authentication.
                                if (CRRU4.HSMSignChallenge(resultFirst.ResultData.Challenge, System.Text.Encoding.UTF8.GetBytes(privateCertificate), ref signedChallengeA) == tResultFlag.NOERROR)
                                {
                                    // Step three sends the signature. Keys are wrapped and sent
                                    // only after this authentication succeeds.
                                    var resultSecond = await ReaderFunctionsClass.ReaderFunctions.HSMAuthenticateTask(signedChallengeA);
                                    if (resultSecond.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                    {
                                        if (!resultSecond.Timeout)
                                        {
                                            if (resultSecond.ResultData.ResultFlag == tResultFlag.NOERROR)
                                            {
                                                byte[] newWrappingKeyA = Array.Empty<byte>();
                                                byte[] oldWrappingKeyA = Array.Empty<byte>();
                                                // This route uses HSMWrapKey, a different local wrap
                                                // function from the SAM AV3 route, with the
                                                // algorithm as the last argument.
                                                if (CRRU4.HSMWrapKey(newWrappingKey.ToArray(), oldWrappingKey.ToArray(), ref newWrappingKeyA, ref oldWrappingKeyA, _wrappingAlgorithm) == tResultFlag.NOERROR)
                                                {
                                                    var result = await ReaderFunctionsClass.ReaderFunctions.HSMSetWrappingKeyTask(newWrappingKeyA, oldWrappingKeyA, _wrappingAlgorithm);
                                                    if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                                    {
                                                        if (!result.Timeout)
                                                        {
                                                            if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                                                            {
                                                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetWrappingKey: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Info));
                                                                HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.OK;
                                                            }
                                                            else
                                                            {
                                                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetWrappingKey: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Error));
                                                                HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetWrappingKey: {Properties.Resources.Timeout}", EnumMessageType.Error));
                                                            HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetWrappingKey: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}", EnumMessageType.Error));
                                                        HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                                                    }
                                                }
                                                else
                                                {
                                                    // Each error message is prefixed with the step that
                                                    // failed (get challenge, sign, authenticate, wrap or
                                                    // set), so the status shows where the sequence
                                                    // stopped. Every failure sets the same glow state to
                                                    // Error.
                                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMWrapKey: {Properties.Resources.Error}", EnumMessageType.Error));
                                                    HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                                                }
                                            }
                                            else
                                            {
                                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMAuthenticate: {TranslateResultFlag.Translate(resultSecond.ResultData.ResultFlag)}", EnumMessageType.Error));
                                                HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                                            }
                                        }
                                        else
                                        {
                                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMAuthenticate: {Properties.Resources.Timeout}", EnumMessageType.Error));
                                            HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                                        }
                                    }
                                    else
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMAuthenticate: {TranslateReaderErrorCode.Translate(resultSecond.ReaderErrorCode)}", EnumMessageType.Error));
                                        HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                                    }
                                }
                                else
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSignChallenge: {Properties.Resources.Error}", EnumMessageType.Error));
                                    HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                            catch (Exception e)
                            {
                                // Catches anything thrown inside the try block and publishes the
                                // exception's message. Errors raised by the get-challenge call
                                // itself happen before the try block and are not caught here.
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetWrappingKey: {e.Message}", EnumMessageType.Error));
                                HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMGetChallenge: {TranslateResultFlag.Translate(resultFirst.ResultData.ResultFlag)}", EnumMessageType.Error));
                            HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMGetChallenge: {Properties.Resources.Timeout}", EnumMessageType.Error));
                        HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMGetChallenge: {TranslateReaderErrorCode.Translate(resultFirst.ReaderErrorCode)}", EnumMessageType.Error));
                    HSMSetWrappingKeyGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
        }
        #endregion

        #region HSMSetPublicCertificate
        /// <summary>
        /// Same dialog pattern as BrowsePrivateCertificate, but it fills OldPrivateCertificate,
        /// which authorizes replacing the public certificate.
        /// </summary>
        public void BrowseOldPrivateCertificate()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog { Filter = $"{Properties.Resources.PrivateKeyFile}|*.pem" };

            bool? result = openFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);
            if (result == true)
            {
                OldPrivateCertificate = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Filters to .pub files. On OK the path goes through NewPublicCertificate, whose setter
        /// checks that the file exists.
        /// </summary>
        public void BrowseNewPublicCertificate()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog { Filter = $"{Properties.Resources.PublicKeyFile}|*.pub" };

            bool? result = openFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);
            if (result == true)
            {
                NewPublicCertificate = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Depends only on both files existing and not on the HSM type, because this action always
        /// uses the challenge route.
        /// </summary>
        public bool CanHSMSetPublicCertificate => !_oldPrivateCertificateHasError && !_newPublicCertificateHasError;
        /// <summary>
        /// The guard is checked again before the busy flag is set; the two paths are passed in and
        /// read by the task.
        /// </summary>
        public async void HSMSetPublicCertificate()
        {
            if (!_oldPrivateCertificateHasError && !_newPublicCertificateHasError)
            {
                IsBusy = true;
                await HSMSetPublicCertificateTask(_oldPrivateCertificate, _newPublicCertificate);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Always runs the challenge route: get a challenge, sign it with the old private key,
        /// authenticate, then send the new public certificate.
        /// </summary>
        private async Task HSMSetPublicCertificateTask(string oldPrivateCertificateFile, string newPublicCertificateFile)
        {
            var resultFirst = await ReaderFunctionsClass.ReaderFunctions.HSMGetChallengeTask();
            if (resultFirst.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!resultFirst.Timeout)
                {
                    if (resultFirst.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        try
                        {
                            // Both files are read before anything is signed. If either read
                            // throws, the catch reports it and no authentication is sent to the
                            // reader.
                            string oldPrivateCertificate = File.ReadAllText(oldPrivateCertificateFile);
                            string newPublicCertificate = File.ReadAllText(newPublicCertificateFile);
                            byte[] signedChallengeA = Array.Empty<byte>();
                            // The old private key proves the right to replace the certificate; its
                            // UTF-8 bytes and the reader's challenge produce the signature.
                            if (CRRU4.HSMSignChallenge(resultFirst.ResultData.Challenge, System.Text.Encoding.UTF8.GetBytes(oldPrivateCertificate), ref signedChallengeA) == tResultFlag.NOERROR)
                            {
                                var resultSecond = await ReaderFunctionsClass.ReaderFunctions.HSMAuthenticateTask(signedChallengeA);
                                if (resultSecond.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                {
                                    if (!resultSecond.Timeout)
                                    {
                                        if (resultSecond.ResultData.ResultFlag == tResultFlag.NOERROR)
                                        {
                                            // The new certificate file's text is sent unchanged as
                                            // UTF-8 bytes; no parsing or format check happens
                                            // here.
                                            var result = await ReaderFunctionsClass.ReaderFunctions.HSMSetPublicCertificateTask(System.Text.Encoding.UTF8.GetBytes(newPublicCertificate));
                                            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                            {
                                                if (!result.Timeout)
                                                {
                                                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                                                    {
                                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetPublicCertificate: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Info));
                                                        HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.OK;
                                                    }
                                                    else
                                                    {
                                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetPublicCertificate: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", EnumMessageType.Error));
                                                        HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.Error;
                                                    }
                                                }
                                                else
                                                {
                                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetPublicCertificate: {Properties.Resources.Timeout}", EnumMessageType.Error));
                                                    HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.Error;
                                                }
                                            }
                                            else
                                            {
                                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetPublicCertificate: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}", EnumMessageType.Error));
                                                HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.Error;
                                            }
                                        }
                                        else
                                        {
                                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMAuthenticate: {TranslateResultFlag.Translate(resultSecond.ResultData.ResultFlag)}", EnumMessageType.Error));
                                            HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.Error;
                                        }
                                    }
                                    else
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMAuthenticate: {Properties.Resources.Timeout}", EnumMessageType.Error));
                                        HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.Error;
                                    }
                                }
                                else
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMAuthenticate: {TranslateReaderErrorCode.Translate(resultSecond.ReaderErrorCode)}", EnumMessageType.Error));
                                    HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.Error;
                                }
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSignChallenge: {Properties.Resources.Error}", EnumMessageType.Error));
                                HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.Error;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception from the file reads or the signing and reader steps
                            // inside the try block is reported with its message, and the public
                            // certificate glow state is set to Error.
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMSetWrappingKey: {e.Message}", EnumMessageType.Error));
                            HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMGetChallenge: {TranslateResultFlag.Translate(resultFirst.ResultData.ResultFlag)}", EnumMessageType.Error));
                        HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMGetChallenge: {Properties.Resources.Timeout}", EnumMessageType.Error));
                    HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"HSMGetChallenge: {TranslateReaderErrorCode.Translate(resultFirst.ReaderErrorCode)}", EnumMessageType.Error));
                HSMSetPublicCertificateGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }
        #endregion

        #endregion

        #region Overrides
        /// <summary>
        /// Runs on the UI thread because of SubscribeOnUIThread, and all work is synchronous, so it
        /// returns a completed task. Message types other than the two handled cases are ignored.
        /// </summary>
        public Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                // Fully qualified because the using alias at the top maps EnumMessageType to the
                // Classes enum used for status messages.
                case ReaderStartV3.Caliburn.EnumMessageType.ReaderDisconnected:
                    // Resetting to HSMT_Unknown sends a later wrapping key change down the
                    // challenge route. Entered keys, texts and file paths are kept across the
                    // disconnect.
                    HSMType = EnumHSMType.HSMT_Unknown;
                    WrappingAlgorithm = default(tHSMWrappingAlgorithm);
                    break;
                // The unlock password changes one input of UpdateShowTab, so visibility is
                // recomputed right away.
                case ReaderStartV3.Caliburn.EnumMessageType.UnlockPasswordEntered:
                    UpdateShowTab();
                    break;
                default:
                    break;
            }
            return Task.CompletedTask;
        }
        #endregion
    }
}
