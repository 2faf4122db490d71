/*
 * Runs an RFID tag authentication and key-handling tab. It inventories tags by reading their TID
 * bank, lets the user pick one, and sends reader commands addressed to that tag's EPC through the
 * static ReaderFunctions tasks. Each public command is an async void entry that sets IsBusy around
 * a private Task. Most tasks check the result in the same order (reader error code, timeout,
 * result flag, then each tag's error code), publish StatusDataClass messages on the event
 * aggregator and set a GlowBehavior state. The selected tag, key ID, hex AES key and parsed
 * password are shared fields that feed the untraceable command, the TAM1 and TAM2 challenges
 * (checked locally with AES), and the key-slot read, write and activate commands. A second group
 * derives a diversified key from a master key and TID or EPC data and can copy it into the AES key
 * field, while the Can* properties gate commands on a selected tag and a 32-character key.
 */
using Effects;
using MahApps.Metro.Controls;
using MahApps.Metro.IconPacks;
using ReaderHelperClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.OEM;
using ReaderStartV3.Properties;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using ReaderFunctionsClass;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Exported to MEF under the TabViewModelClass contract, so an importer of that contract
    /// receives this tab; the importing constructor below supplies its services.
    /// </summary>
    [Export(typeof(TabViewModelClass))]
    class TabAuthenticateViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        private bool _isBusy;
        private bool _showTab;
        private int _selectedTabIndex;
        private TagWithDataClass _tag;
        private List<TagWithDataClass> _tags;
        /// <summary>
        /// Key slot number used in two ways: it is placed in byte 1 of the TAM1 and TAM2 messages,
        /// and it selects the USER-bank word address 192 + keyID * 16 for the key read, write and
        /// activate commands. Key 0 uses word 192 and key 2 uses word 224.
        /// </summary>
        private byte _keyID;
        private string _aesKeyAsString;
        /// <summary>
        /// Starts true because _aesKeyAsString starts null. The TAM1, TAM2, set-key and
        /// activate-key commands stay disabled until a 32-character key is entered or read.
        /// </summary>
        private bool _aesKeyAsStringHasError = true;
        private CryptoSuiteClass _cryptoSuite = CryptoSuiteClass.AES128;
        /// <summary>
        /// The hex text and its parsed value are kept together. _password stays 0 until
        /// PasswordAsString is assigned, which matches the initial text "0".
        /// </summary>
        private string _passwordAsString = "0";
        private uint _password;
        private UntraceableUClass _untraceableU = UntraceableUClass.UntraceableUDeassertU;
        private UntraceableEPCClass _untraceableEPC = UntraceableEPCClass.UntraceableEPCShowMemoryAboveEPC;
        /// <summary>
        /// Only the low five bits are used: UntraceableSpecificTask masks this value with 0x1F
        /// before combining it with the EPC option.
        /// </summary>
        private byte _newEPCLength = 0;
        private UntraceableTIDClass _untraceableTID = UntraceableTIDClass.UntraceableTIDHideNone;
        private UntraceableUserClass _untraceableUser = UntraceableUserClass.UntraceableUserShow;
        private UntraceableRangeClass _untraceableRange = UntraceableRangeClass.UntraceableRangeNormal;
        private TAM2ProfileClass _tam2Profile = TAM2ProfileClass.TAM2ProfileEPC;
        /// <summary>
        /// TAM2 offset and block count are stored as the user enters them.
        /// AuthenticateSpecificTAM2Task divides both by 64 when it packs the message, so the
        /// default of 64 blocks packs to a count field of 0.
        /// </summary>
        private int _tam2Offset = 0;
        private int _tam2BlockCount = 64;
        private TAM2ProtModeClass _tam2ProtMode = TAM2ProtModeClass.TAM2ProtModeCBC;
        /// <summary>
        /// Hex texts for the last TAM1 exchange: the challenge sent, the raw reply, the whole
        /// decrypted reply, and the decrypted reply split into constant, random and challenge
        /// parts. AuthenticateSpecificTAM1Task resets them all at its start.
        /// </summary>
        private string _authenticateTAM1Challenge;
        private string _authenticateTAM1ChallengeReply;
        private string _authenticateTAM1AESDecryptionConstant;
        private string _authenticateTAM1AESDecryptionRandom;
        private string _authenticateTAM1AESDecryptionChallenge;
        private string _authenticateTAM1AESDecryption;
        /// <summary>
        /// One glow state per button. The matching command sets OK or Error when it finishes, and
        /// the inventory read can also set Warning.
        /// </summary>
        private GlowBehavior.GlowState _untraceableSpecificGlowState;
        private GlowBehavior.GlowState _authenticateSpecificTAM1GlowState;
        private GlowBehavior.GlowState _authenticateSpecificTAM2GlowState;
        private GlowBehavior.GlowState _readDataUntilEndOfBankGlowState;
        private GlowBehavior.GlowState _getNXPUCODEAESKeyGlowState;
        private GlowBehavior.GlowState _setNXPUCODEAESKeyGlowState;
        private GlowBehavior.GlowState _activateNXPUCODEAESKeyGlowState;
        private GlowBehavior.GlowState _tam1HSMGlowState;
        private GlowBehavior.GlowState _tam2HSMGlowState;
        /// <summary>
        /// Hex texts for key diversification: the input data (read from TID or EPC), the master key
        /// and the computed diversified key. CalculateDiversifiedKey reads the first two and writes
        /// the third.
        /// </summary>
        private string _diversificationDataAsString;
        private string _masterKeyAsString;
        private string _diversifiedKeyAsString;
        private GlowBehavior.GlowState _getTIDAsDiversificationDataGlowState;
        private GlowBehavior.GlowState _getEPCAsDiversificationDataGlowState;
        private GlowBehavior.GlowState _masterKeyStaticGlowState;
        private GlowBehavior.GlowState _masterKeyRandomGlowState;
        private GlowBehavior.GlowState _calculateDiversifiedKeyGlowState;
        private GlowBehavior.GlowState _copyDiversifiedKeyGlowState;
        private GlowBehavior.GlowState _setNXPUCODEAESDiversifiedKeyGlowState;
        private GlowBehavior.GlowState _activateNXPUCODEAESDiversifiedKeyGlowState;
        /// <summary>
        /// The aggregator carries status messages out of this class and CaliburnMessageClass
        /// messages into HandleAsync. The dialog manager shows confirmations and results.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogManager _dialogManager;
        private readonly ApplicationSettings _applicationSettings;
        private readonly OEMSettings _oemSettings;
        /// <summary>
        /// Two bytes that a decrypted TAM1 or TAM2 reply must start with for authentication to
        /// count as successful. Both tasks compare the first two decrypted bytes with this array.
        /// </summary>
        private readonly byte[] _predefinedConstant = new byte[2] { 0x96, 0xC5 };

        /// <summary>
        /// Always returns the localized resource text. The empty setter discards any value, so the
        /// framework or a binding cannot rename the tab.
        /// </summary>
        public override string DisplayName
        {
            get => Properties.Resources.Authentication;
            set { }
        }

        public override string Abbreviation { get; set; } = Properties.Resources.AbbreviationAuthenticate;

        /// <summary>
        /// Set to true by each command wrapper for the length of its task. It notifies only on a
        /// real change, so nested true/false assignments by a task do not raise extra events.
        /// </summary>
        public override bool IsBusy
        {
            get => this._isBusy;
            set
            {
                if (this._isBusy != value)
                {
                    this._isBusy = value;
                    this.NotifyOfPropertyChange(nameof(this.IsBusy));
                }
            }
        }

        /// <summary>
        /// Drives the tab's visibility. It is recomputed by UpdateShowTab at construction and when
        /// the unlock message arrives.
        /// </summary>
        public override bool ShowTab
        {
            get => this._showTab;
            set
            {
                if (this._showTab != value)
                {
                    this._showTab = value;
                    this.NotifyOfPropertyChange(nameof(this.ShowTab));
                }
            }
        }

        /// <summary>
        /// Holds the inner tab index without raising change notification, so setting it from code
        /// does not move the view.
        /// </summary>
        public int SelectedTabIndex
        {
            get => this._selectedTabIndex;
            set => this._selectedTabIndex = value;
        }

        /// <summary>
        /// ReadDataUntilEndOfBankAnyTask replaces it as a whole list. Unlike most setters here, it
        /// notifies on every assignment, even when the same instance is assigned again.
        /// </summary>
        public List<TagWithDataClass> Tags
        {
            get => this._tags;
            set
            {
                this._tags = value;
                this.NotifyOfPropertyChange(nameof(this.Tags));
            }
        }

        /// <summary>
        /// The selected tag that every "Specific" command addresses by its EPC. Changing it
        /// re-evaluates the Can* guards, which all require a non-null tag.
        /// </summary>
        public TagWithDataClass Tag
        {
            get => this._tag;
            set
            {
                // A new value is accepted when either side is null, or when its EPC text or
                // PortAndProperty differs. A different instance with the same EPC and port is
                // ignored, so the existing object and its TAM2 data stay selected.
                if (this._tag is null || value is null || (this._tag.EPCAsString != value.EPCAsString || this._tag.PortAndProperty != value.PortAndProperty))
                {
                    this._tag = value;
                    this.NotifyOfPropertyChange(nameof(this.Tag));

                    this.NotifyOfPropertyChange(() => this.CanUntraceableSpecific);
                    this.NotifyOfPropertyChange(() => this.CanAuthenticateSpecificTAM1);
                    this.NotifyOfPropertyChange(() => this.CanAuthenticateSpecificTAM2);
                    this.NotifyOfPropertyChange(() => this.CanGetNXPUCODEAESKey);
                    this.NotifyOfPropertyChange(() => this.CanSetNXPUCODEAESKey);
                    this.NotifyOfPropertyChange(() => this.CanActivateNXPUCODEAESKey);
                    this.NotifyOfPropertyChange(() => this.CanGetTIDAsDiversificationData);
                    this.NotifyOfPropertyChange(() => this.CanGetEPCAsDiversificationData);
                }
            }
        }

        /// <summary>
        /// The nullable type lets an empty input box bind. A null value is stored as key 0, and the
        /// getter never returns null.
        /// </summary>
        public byte? KeyID
        {
            get => this._keyID;
            set
            {
                byte keyID = value.GetValueOrDefault();
                if (this._keyID != keyID)
                {
                    this._keyID = keyID;
                    this.NotifyOfPropertyChange(nameof(this.KeyID));
                }
            }
        }

        /// <summary>
        /// Validates on every real change. The key is expected as 32 hex characters, which is 16
        /// bytes for AES-128.
        /// </summary>
        public string AESKeyAsString
        {
            get => this._aesKeyAsString;
            set
            {
                if (_aesKeyAsString != value)
                {
                    this._aesKeyAsString = value;
                    // Only the length is checked: null, all-whitespace or any length other than 32
                    // marks an error. For example, 31 characters disables the key commands, and 32
                    // characters enables them even if they are not valid hex.
                    this.AESKeyAsStringHasError = this._aesKeyAsString is null || string.IsNullOrWhiteSpace(this._aesKeyAsString) || this._aesKeyAsString.Length != 32;
                    this.NotifyOfPropertyChange(nameof(this.AESKeyAsString));
                }
            }
        }

        /// <summary>
        /// The private setter can only be changed through AESKeyAsString. On each change it
        /// notifies the four command guards that depend on a valid key.
        /// </summary>
        public bool AESKeyAsStringHasError
        {
            get => this._aesKeyAsStringHasError;
            private set
            {
                if (this._aesKeyAsStringHasError != value)
                {
                    this._aesKeyAsStringHasError = value;
                    this.NotifyOfPropertyChange(nameof(this.AESKeyAsStringHasError));
                    this.NotifyOfPropertyChange(() => this.CanAuthenticateSpecificTAM1);
                    this.NotifyOfPropertyChange(() => this.CanAuthenticateSpecificTAM2);
                    this.NotifyOfPropertyChange(() => this.CanSetNXPUCODEAESKey);
                    this.NotifyOfPropertyChange(() => this.CanActivateNXPUCODEAESKey);
                }
            }
        }

        /// <summary>
        /// Its Value is passed as a byte to SyncAuthenticateSpecificTask by both TAM1 and TAM2. The
        /// default is AES128.
        /// </summary>
        public CryptoSuiteClass CryptoSuite
        {
            get => this._cryptoSuite;
            set
            {
                if (this._cryptoSuite != value)
                {
                    this._cryptoSuite = value;
                    this.NotifyOfPropertyChange(nameof(this.CryptoSuite));
                }
            }
        }

        /// <summary>
        /// The access password as hex text. Every command that talks to the tag sends the parsed
        /// _password field, not this text.
        /// </summary>
        public string PasswordAsString
        {
            get => this._passwordAsString;
            set
            {
                if (this._passwordAsString != value)
                {
                    this._passwordAsString = value;
                    // AllowHexSpecifier parses plain hex digits without a "0x" prefix, so "1A2B"
                    // gives 6699. Input that is empty, has a prefix, contains other characters or
                    // exceeds eight digits fails to parse.
                    if (!uint.TryParse(this._passwordAsString, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out this._password))
                    {
                        // On a failed parse, TryParse has already set _password to 0, so the text
                        // is reset to "0". The notification below then shows "0" rather than the
                        // rejected text.
                        this._passwordAsString = this._password.ToString("X");
                    }
                    this.NotifyOfPropertyChange(nameof(this.PasswordAsString));
                }
            }
        }

        /// <summary>
        /// Its enum value is reduced to a bool for the untraceable command: true only for AssertU.
        /// </summary>
        public UntraceableUClass UntraceableU
        {
            get => this._untraceableU;
            set
            {
                if (this._untraceableU != value)
                {
                    this._untraceableU = value;
                    this.NotifyOfPropertyChange(nameof(this.UntraceableU));
                }
            }
        }

        /// <summary>
        /// Its enum value supplies the top three bits of the EPC byte built in
        /// UntraceableSpecificTask.
        /// </summary>
        public UntraceableEPCClass UntraceableEPC
        {
            get => this._untraceableEPC;
            set
            {
                if (this._untraceableEPC != value)
                {
                    this._untraceableEPC = value;
                    this.NotifyOfPropertyChange(nameof(this.UntraceableEPC));
                }
            }
        }

        /// <summary>
        /// A null value from an empty box is stored as 0. Values above 31 are accepted here but
        /// lose their upper bits when the command byte is built.
        /// </summary>
        public byte? NewEPCLength
        {
            get => this._newEPCLength;
            set
            {
                byte newEPCLength = value.GetValueOrDefault();
                if (this._newEPCLength != newEPCLength)
                {
                    this._newEPCLength = newEPCLength;
                    this.NotifyOfPropertyChange(nameof(this.NewEPCLength));
                }
            }
        }

        /// <summary>
        /// Cast to a byte and passed unchanged as the TID argument of the untraceable command.
        /// </summary>
        public UntraceableTIDClass UntraceableTID
        {
            get => this._untraceableTID;
            set
            {
                if (this._untraceableTID != value)
                {
                    this._untraceableTID = value;
                    this.NotifyOfPropertyChange(nameof(this.UntraceableTID));
                }
            }
        }

        /// <summary>
        /// Reduced to a bool for the untraceable command: true only for Hide.
        /// </summary>
        public UntraceableUserClass UntraceableUser
        {
            get => this._untraceableUser;
            set
            {
                if (this._untraceableUser != value)
                {
                    this._untraceableUser = value;
                    this.NotifyOfPropertyChange(nameof(this.UntraceableUser));
                }
            }
        }

        /// <summary>
        /// Cast to a byte and passed unchanged as the range argument of the untraceable command.
        /// </summary>
        public UntraceableRangeClass UntraceableRange
        {
            get => this._untraceableRange;
            set
            {
                if (this._untraceableRange != value)
                {
                    this._untraceableRange = value;
                    this.NotifyOfPropertyChange(nameof(this.UntraceableRange));
                }
            }
        }

        /// <summary>
        /// Its Value supplies the high nibble of byte 12 in the TAM2 message. Its Key is shown as
        /// the memory bank label after a successful TAM2 read.
        /// </summary>
        public TAM2ProfileClass TAM2Profile
        {
            get => this._tam2Profile;
            set
            {
                if (this._tam2Profile != value)
                {
                    this._tam2Profile = value;
                    this.NotifyOfPropertyChange(nameof(this.TAM2Profile));
                }
            }
        }

        /// <summary>
        /// A null value is stored as 0, so clearing the box means offset 0. The value is divided by
        /// 64 for the message and by 16 for the displayed word indices.
        /// </summary>
        public int? TAM2Offset
        {
            get => this._tam2Offset;
            set
            {
                int offset = value.GetValueOrDefault();
                if (this._tam2Offset != offset)
                {
                    this._tam2Offset = offset;
                    this.NotifyOfPropertyChange(nameof(this.TAM2Offset));
                }
            }
        }

        /// <summary>
        /// A null value falls back to 64, the field's default, not 0. This keeps the packed count
        /// at (64 / 64 - 1) = 0 instead of going negative.
        /// </summary>
        public int? TAM2BlockCount
        {
            get => this._tam2BlockCount;
            set
            {
                int blockCount = value ?? 64;
                if (this._tam2BlockCount != blockCount)
                {
                    this._tam2BlockCount = blockCount;
                    this.NotifyOfPropertyChange(nameof(this.TAM2BlockCount));
                }
            }
        }

        /// <summary>
        /// Only the low four bits of its Value are packed into byte 14 of the TAM2 message.
        /// </summary>
        public TAM2ProtModeClass TAM2ProtMode
        {
            get => this._tam2ProtMode;
            set
            {
                if (this._tam2ProtMode != value)
                {
                    this._tam2ProtMode = value;
                    this.NotifyOfPropertyChange(nameof(this.TAM2ProtMode));
                }
            }
        }

        /// <summary>
        /// Written by AuthenticateSpecificTAM1Task as space-separated two-digit hex bytes for
        /// display; the task does not read it back.
        /// </summary>
        public string AuthenticateTAM1Challenge
        {
            get => this._authenticateTAM1Challenge;
            set
            {
                if (this._authenticateTAM1Challenge != value)
                {
                    this._authenticateTAM1Challenge = value;
                    this.NotifyOfPropertyChange(nameof(this.AuthenticateTAM1Challenge));
                }
            }
        }

        public string AuthenticateTAM1ChallengeReply
        {
            get => this._authenticateTAM1ChallengeReply;
            set
            {
                if (this._authenticateTAM1ChallengeReply != value)
                {
                    this._authenticateTAM1ChallengeReply = value;
                    this.NotifyOfPropertyChange(nameof(this.AuthenticateTAM1ChallengeReply));
                }
            }
        }

        public string AuthenticateTAM1AESDecryptionConstant
        {
            get => this._authenticateTAM1AESDecryptionConstant;
            set
            {
                if (this._authenticateTAM1AESDecryptionConstant != value)
                {
                    this._authenticateTAM1AESDecryptionConstant = value;
                    this.NotifyOfPropertyChange(nameof(this.AuthenticateTAM1AESDecryptionConstant));
                }
            }
        }

        public string AuthenticateTAM1AESDecryptionRandom
        {
            get => this._authenticateTAM1AESDecryptionRandom;
            set
            {
                if (this._authenticateTAM1AESDecryptionRandom != value)
                {
                    this._authenticateTAM1AESDecryptionRandom = value;
                    this.NotifyOfPropertyChange(nameof(this.AuthenticateTAM1AESDecryptionRandom));
                }
            }
        }

        public string AuthenticateTAM1AESDecryptionChallenge
        {
            get => this._authenticateTAM1AESDecryptionChallenge;
            set
            {
                if (this._authenticateTAM1AESDecryptionChallenge != value)
                {
                    this._authenticateTAM1AESDecryptionChallenge = value;
                    this.NotifyOfPropertyChange(nameof(this.AuthenticateTAM1AESDecryptionChallenge));
                }
            }
        }

        public string AuthenticateTAM1AESDecryption
        {
            get => this._authenticateTAM1AESDecryption;
            set
            {
                if (this._authenticateTAM1AESDecryption != value)
                {
                    this._authenticateTAM1AESDecryption = value;
                    this.NotifyOfPropertyChange(nameof(this.AuthenticateTAM1AESDecryption));
                }
            }
        }

        /// <summary>
        /// Get-only and initialized to false; nothing in this class assigns them, so they always
        /// read false.
        /// </summary>
        public bool AuthenticateAnyTAM1IsBusy { get; } = false;

        public bool AuthenticateAnyTAM2IsBusy { get; } = false;

        /// <summary>
        /// Command entry for the inventory read. IsBusy stays true until the read has finished and
        /// Tags has been replaced.
        /// </summary>
        public async void ReadDataUntilEndOfBankAny()
        {
            this.IsBusy = true;

            await this.ReadDataUntilEndOfBankAnyTask();

            this.IsBusy = false;
        }

        /// <summary>
        /// Glow setters notify on every assignment, even with the same value, unlike the value
        /// setters above. Setting OK twice raises the event twice.
        /// </summary>
        public GlowBehavior.GlowState UntraceableSpecificGlowState
        {
            get => this._untraceableSpecificGlowState;
            set
            {
                this._untraceableSpecificGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.UntraceableSpecificGlowState));
            }
        }
        
        public GlowBehavior.GlowState AuthenticateSpecificTAM1GlowState
        {
            get => this._authenticateSpecificTAM1GlowState;
            set
            {
                this._authenticateSpecificTAM1GlowState = value;
                this.NotifyOfPropertyChange(nameof(this.AuthenticateSpecificTAM1GlowState));
            }
        }

        public GlowBehavior.GlowState AuthenticateSpecificTAM2GlowState
        {
            get => this._authenticateSpecificTAM2GlowState;
            set
            {
                this._authenticateSpecificTAM2GlowState = value;
                this.NotifyOfPropertyChange(nameof(this.AuthenticateSpecificTAM2GlowState));
            }
        }

        public GlowBehavior.GlowState ReadDataUntilEndOfBankGlowState
        {
            get => this._readDataUntilEndOfBankGlowState;
            set
            {
                this._readDataUntilEndOfBankGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.ReadDataUntilEndOfBankGlowState));
            }
        }

        public GlowBehavior.GlowState GetNXPUCODEAESKeyGlowState
        {
            get => this._getNXPUCODEAESKeyGlowState;
            set
            {
                this._getNXPUCODEAESKeyGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.GetNXPUCODEAESKeyGlowState));
            }
        }

        public GlowBehavior.GlowState SetNXPUCODEAESKeyGlowState
        {
            get => this._setNXPUCODEAESKeyGlowState;
            set
            {
                this._setNXPUCODEAESKeyGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.SetNXPUCODEAESKeyGlowState));
            }
        }

        public GlowBehavior.GlowState ActivateNXPUCODEAESKeyGlowState
        {
            get => this._activateNXPUCODEAESKeyGlowState;
            set
            {
                this._activateNXPUCODEAESKeyGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.ActivateNXPUCODEAESKeyGlowState));
            }
        }

        public GlowBehavior.GlowState TAM1HSMGlowState
        {
            get => this._tam1HSMGlowState;
            set
            {
                this._tam1HSMGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.TAM1HSMGlowState));
            }
        }

        public GlowBehavior.GlowState TAM2HSMGlowState
        {
            get => this._tam2HSMGlowState;
            set
            {
                this._tam2HSMGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.TAM2HSMGlowState));
            }
        }

        public string DiversificationDataAsString
        {
            get => this._diversificationDataAsString;
            set
            {
                if (this._diversificationDataAsString != value)
                {
                    this._diversificationDataAsString = value;
                    this.NotifyOfPropertyChange(nameof(this.DiversificationDataAsString));
                }
            }
        }

        public string MasterKeyAsString
        {
            get => this._masterKeyAsString;
            set
            {
                if (this._masterKeyAsString != value)
                {
                    this._masterKeyAsString = value;
                    this.NotifyOfPropertyChange(nameof(this.MasterKeyAsString));
                }
            }
        }

        public string DiversifiedKeyAsString
        {
            get => this._diversifiedKeyAsString;
            set
            {
                if (this._diversifiedKeyAsString != value)
                {
                    this._diversifiedKeyAsString = value;
                    this.NotifyOfPropertyChange(nameof(this.DiversifiedKeyAsString));
                }
            }
        }

        public GlowBehavior.GlowState GetTIDAsDiversificationDataGlowState
        {
            get => this._getTIDAsDiversificationDataGlowState;
            set
            {
                this._getTIDAsDiversificationDataGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.GetTIDAsDiversificationDataGlowState));
            }
        }

        public GlowBehavior.GlowState GetEPCAsDiversificationDataGlowState
        {
            get => this._getEPCAsDiversificationDataGlowState;
            set
            {
                this._getEPCAsDiversificationDataGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.GetEPCAsDiversificationDataGlowState));
            }
        }

        public GlowBehavior.GlowState MasterKeyStaticGlowState
        {
            get => this._masterKeyStaticGlowState;
            set
            {
                this._masterKeyStaticGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.MasterKeyStaticGlowState));
            }
        }

        public GlowBehavior.GlowState MasterKeyRandomGlowState
        {
            get => this._masterKeyRandomGlowState;
            set
            {
                this._masterKeyRandomGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.MasterKeyRandomGlowState));
            }
        }

        public GlowBehavior.GlowState CalculateDiversifiedKeyGlowState
        {
            get => this._calculateDiversifiedKeyGlowState;
            set
            {
                this._calculateDiversifiedKeyGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.CalculateDiversifiedKeyGlowState));
            }
        }

        public GlowBehavior.GlowState CopyDiversifiedKeyGlowState
        {
            get => this._copyDiversifiedKeyGlowState;
            set
            {
                this._copyDiversifiedKeyGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.CopyDiversifiedKeyGlowState));
            }
        }

        public GlowBehavior.GlowState SetNXPUCODEAESDiversifiedKeyGlowState
        {
            get => this._setNXPUCODEAESDiversifiedKeyGlowState;
            set
            {
                this._setNXPUCODEAESDiversifiedKeyGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.SetNXPUCODEAESDiversifiedKeyGlowState));
            }
        }

        public GlowBehavior.GlowState ActivateNXPUCODEAESDiversifiedKeyGlowState
        {
            get => this._activateNXPUCODEAESDiversifiedKeyGlowState;
            set
            {
                this._activateNXPUCODEAESDiversifiedKeyGlowState = value;
                this.NotifyOfPropertyChange(nameof(this.ActivateNXPUCODEAESDiversifiedKeyGlowState));
            }
        }

        /// <summary>
        /// Consulted only in OnActivateAsync, to check IsConnected before an automatic inventory
        /// read.
        /// </summary>
        public IGlobalReader GlobalReader { get; }

        /// <summary>
        /// Called by MEF with the exported services.
        /// </summary>
        [ImportingConstructor]
        public TabAuthenticateViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager, ApplicationSettings applicationSettings, OEMSettings oemSettings, IGlobalReader globalReader)
        {
            this._eventAggregator = eventAggregator;
            // SubscribeOnUIThread means HandleAsync runs on the UI thread, where it can set
            // ShowTab directly.
            this._eventAggregator.SubscribeOnUIThread(this);
            this._dialogManager = dialogManager;
            this._applicationSettings = applicationSettings;
            this._oemSettings = oemSettings;
            this.GlobalReader = globalReader;

            // Sets the initial visibility from current settings, before any unlock message can
            // arrive.
            this.UpdateShowTab();
        }

        private void UpdateShowTab()
        {
            // && binds tighter than ||. The tab shows in development mode regardless of settings,
            // otherwise only when the unlock password has been entered and the OEM settings allow
            // this tab.
            this.ShowTab = GlobalDevelopment.DevelopmentTrue || this._applicationSettings.UnlockPasswordEntered && this._oemSettings.ShowTabAuthenticate;
        }

        /// <summary>
        /// Caliburn pairs this guard with the UntraceableSpecific method by name. It is
        /// re-evaluated when Tag changes.
        /// </summary>
        public bool CanUntraceableSpecific
        {
            get => !(this._tag is null);
        }

        /// <summary>
        /// IsBusy brackets the awaited task, so the busy state covers the reader round trip and all
        /// status publishing.
        /// </summary>
        public async void UntraceableSpecific()
        {
            this.IsBusy = true;

            await this.UntraceableSpecificTask();

            this.IsBusy = false;
        }

        /// <summary>
        /// Sends the untraceable command to the selected tag and reports the outcome. It needs a
        /// non-null _tag, which CanUntraceableSpecific guarantees for button calls.
        /// </summary>
        private async Task UntraceableSpecificTask()
        {
            // The EPC byte packs the enum into bits 5–7 and the length into bits 0–4. For example,
            // enum value 1 and length 6 give 0x20 | 0x06 = 0x26, while length 40 is masked to 8
            // and gives 0x28.
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSyncUntraceableSpecific> taskResult = await ReaderFunctions.SyncUntraceableSpecificTask(this._tag.EPC, this._password, this._untraceableU.Value == UntraceableUClass.UntraceableUEnum.AssertU, (byte)(((int)this._untraceableEPC.Value << 5) | (this._newEPCLength & 0x1F)), (byte)this._untraceableTID.Value, this._untraceableUser.Value == UntraceableUserClass.UntraceableUserEnum.Hide, (byte)this._untraceableRange.Value);

            // The nested checks run in a fixed order. The reader error code is tested first, then
            // the timeout flag, then the command's result flag. Only when all pass are the per-tag
            // entries inspected, and each failing level sets Error and names its own cause.
            if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResult.Timeout)
                {
                    if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        // The glow turns OK as soon as the command itself succeeds. A tag entry
                        // with an error below only adds an error message and does not change the
                        // glow.
                        this.UntraceableSpecificGlowState = GlowBehavior.GlowState.OK;
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncUntraceableSpecific: " + Resources.Successful, Classes.EnumMessageType.Info));
                        foreach (tEPCListEntry epcListEntry in taskResult.ResultData.EPCList)
                        {
                            if (epcListEntry.enTagErrorCode == tTagErrorCode.NOERROR)
                            {
                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + TranslateTagErrorCode.Translate(epcListEntry.enTagErrorCode), Classes.EnumMessageType.Info));
                            }
                            else
                            {
                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + TranslateTagErrorCode.Translate(epcListEntry.enTagErrorCode), Classes.EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        this.UntraceableSpecificGlowState = GlowBehavior.GlowState.Error;
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncUntraceableSpecific: " + TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    this.UntraceableSpecificGlowState = GlowBehavior.GlowState.Error;
                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncUntraceableSpecific: " + Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else
            {
                this.UntraceableSpecificGlowState = GlowBehavior.GlowState.Error;
                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncUntraceableSpecific: " + TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode), Classes.EnumMessageType.Error));
            }
        }

        /// <summary>
        /// Needs a selected tag and a 32-character key, because the reply is decrypted locally with
        /// that key.
        /// </summary>
        public bool CanAuthenticateSpecificTAM1
        {
            get => !(this._tag is null) && !this._aesKeyAsStringHasError;
        }

        /// <summary>
        /// Note that the task also sets IsBusy to false just before showing its result dialog; this
        /// line then sets it to false again.
        /// </summary>
        public async void AuthenticateSpecificTAM1()
        {
            this.IsBusy = true;

            await this.AuthenticateSpecificTAM1Task();

            this.IsBusy = false;
        }

        /// <summary>
        /// Runs a TAM1 challenge-response. It sends key ID and 10 fresh random bytes to the tag,
        /// AES-decrypts the reply with the entered key, and treats authentication as successful
        /// only if the decrypted constant equals _predefinedConstant and the echoed challenge
        /// equals the random bytes sent.
        /// </summary>
        private async Task AuthenticateSpecificTAM1Task()
        {
            byte[] authenticateData = new byte[12]; //0x00,1x00,2x00,3x00,4x00,5x00,6x00,7x00,8x00,9x00,10x00,11x00 --> 0x00,keyID,12x00 --> 0x00,keyID,10xRandomData

            // The random challenge comes from the framework's cryptographic generator, so each run
            // sends different bytes and an old reply cannot match.
            byte[] tam1RandomChallenge = new byte[10];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(tam1RandomChallenge);
            }

            // Byte 0 is 0x00 here, where the TAM2 message uses 0x20. Byte 1 carries the key slot,
            // and bytes 2–11 carry the challenge.
            authenticateData[0] = 0x00;
            authenticateData[1] = this._keyID;
            Array.Copy(tam1RandomChallenge, 0, authenticateData, 2, tam1RandomChallenge.Length);

            // Shows the new challenge and clears the previous run's reply fields, so a failed run
            // does not leave old decryption results on screen.
            this.AuthenticateTAM1Challenge = string.Join(" ", tam1RandomChallenge.Select(c => c.ToString("X2")));
            this.AuthenticateTAM1ChallengeReply = null;
            this.AuthenticateTAM1AESDecryptionConstant = null;
            this.AuthenticateTAM1AESDecryptionRandom = null;
            this.AuthenticateTAM1AESDecryptionChallenge = null;
            this.AuthenticateTAM1AESDecryption = null;

            // The length is given in bits: 12 bytes × 8 = 96.
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSyncAuthenticateSpecific> taskResult = await ReaderFunctions.SyncAuthenticateSpecificTask(this._tag.EPC, this._password, (byte)this._cryptoSuite.Value, (ushort)(8 * authenticateData.Length), authenticateData);

            if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResult.Timeout)
                {
                    if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncAuthenticateSpecific: " + Resources.Successful, Classes.EnumMessageType.Info));
                        foreach (tEPCListEntry epcListEntry in taskResult.ResultData.EPCList)
                        {
                            if (epcListEntry.enTagErrorCode == tTagErrorCode.NOERROR)
                            {
                                // A tag entry without message bytes is reported as NoData and
                                // marks the glow Error. It does not reach the decryption step.
                                if (epcListEntry.stGen2V2Message.rgubMessage != null && epcListEntry.stGen2V2Message.udwMessageLength > 0)
                                {
                                    this.AuthenticateTAM1ChallengeReply = string.Join(" ", epcListEntry.stGen2V2Message.rgubMessage.Select(c => c.ToString("X2")));

                                    // Key conversion, decryption and the result dialogs all run
                                    // inside this try, so a failure in any of them is reported as
                                    // a status error instead of leaving this method.
                                    try
                                    {
                                        byte[] tam1Constant = new byte[2];
                                        byte[] tam1Random = new byte[4];
                                        byte[] tam1Challenge = new byte[10];

                                        // ECB with no padding decrypts each 16-byte block
                                        // independently. The key bytes come from the 32-character
                                        // hex text, giving a 16-byte AES-128 key.
                                        AesManaged aesManaged = new AesManaged()
                                        {
                                            Key = ReaderHelper.HexToByteList(this._aesKeyAsString).ToArray(),
                                            Mode = CipherMode.ECB,
                                            Padding = PaddingMode.None
                                        };

                                        using (aesManaged)
                                        {
                                            // With PaddingMode.None, the reply length must be a
                                            // multiple of 16 bytes; any other length makes
                                            // TransformFinalBlock throw into the catch below.
                                            byte[] decryptedData = aesManaged.CreateDecryptor().TransformFinalBlock(epcListEntry.stGen2V2Message.rgubMessage, 0, epcListEntry.stGen2V2Message.rgubMessage.Length);

                                            // The full decrypted reply is shown even when it is
                                            // too short to split, so the user can still inspect
                                            // it.
                                            this.AuthenticateTAM1AESDecryption = string.Join(" ", decryptedData.Select(c => c.ToString("X2")));

                                            // The reply is expected to start with 2 constant
                                            // bytes, 4 tag random bytes and the 10 echoed
                                            // challenge bytes (16 in total). If it is shorter, the
                                            // three arrays stay zero-filled and the comparison
                                            // below fails.
                                            if (decryptedData.Length >= tam1Constant.Length + tam1Random.Length + tam1Challenge.Length)
                                            {
                                                Array.Copy(decryptedData, 0, tam1Constant, 0, tam1Constant.Length);
                                                Array.Copy(decryptedData, tam1Constant.Length, tam1Random, 0, tam1Random.Length);
                                                Array.Copy(decryptedData, tam1Constant.Length + tam1Random.Length, tam1Challenge, 0, tam1Challenge.Length);

                                                this.AuthenticateTAM1AESDecryptionConstant = string.Join(" ", tam1Constant.Select(c => c.ToString("X2")));
                                                this.AuthenticateTAM1AESDecryptionRandom = string.Join(" ", tam1Random.Select(c => c.ToString("X2")));
                                                this.AuthenticateTAM1AESDecryptionChallenge = string.Join(" ", tam1Challenge.Select(c => c.ToString("X2")));
                                            }

                                            // IsBusy is cleared here, before the awaited modal
                                            // dialogs, so the busy state is off while the result
                                            // window is open.
                                            this.IsBusy = false;

                                            // Both parts must match byte for byte. The tag random
                                            // bytes are displayed but not checked, and a wrong key
                                            // almost never yields the constant and the challenge
                                            // together.
                                            if (tam1Constant.SequenceEqual(this._predefinedConstant) && tam1Challenge.SequenceEqual(tam1RandomChallenge))
                                            {
                                                await this._dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.Authentication, Resources.Successful, PackIconMaterialKind.CheckBold, System.Windows.MessageBoxButton.OK));
                                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + Resources.Authentication + ": " + Resources.Successful, Classes.EnumMessageType.Info));
                                                this.AuthenticateSpecificTAM1GlowState = GlowBehavior.GlowState.OK;
                                            }
                                            else
                                            {
                                                await this._dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.Authentication, Resources.Failed, PackIconMaterialKind.WindowClose, System.Windows.MessageBoxButton.OK));
                                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + Resources.Authentication + ": " + Resources.Failed, Classes.EnumMessageType.Error));
                                                this.AuthenticateSpecificTAM1GlowState = GlowBehavior.GlowState.Error;
                                            }
                                        }
                                    }
                                    catch (Exception evt)
                                    {
                                        // Reports the exception text in the status log. The glow
                                        // turns Error, but no dialog is shown in this path.
                                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncAuthenticateSpecific: " + evt.Message, Classes.EnumMessageType.Error));
                                        this.AuthenticateSpecificTAM1GlowState = GlowBehavior.GlowState.Error;
                                    }
                                }
                                else
                                {
                                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + Resources.NoData, Classes.EnumMessageType.Error));
                                    this.AuthenticateSpecificTAM1GlowState = GlowBehavior.GlowState.Error;
                                }
                            }
                            else
                            {
                                // A tag-level error code from the reader is translated to text,
                                // and the glow turns Error for this entry.
                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + TranslateTagErrorCode.Translate(epcListEntry.enTagErrorCode), Classes.EnumMessageType.Error));
                                this.AuthenticateSpecificTAM1GlowState = GlowBehavior.GlowState.Error;
                            }
                        }
                    }
                    else
                    {
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncAuthenticateSpecific: " + TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                        this.AuthenticateSpecificTAM1GlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncAuthenticateSpecific: " + Resources.Timeout, Classes.EnumMessageType.Error));
                    this.AuthenticateSpecificTAM1GlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncAuthenticateSpecific: " + TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode), Classes.EnumMessageType.Error));
                this.AuthenticateSpecificTAM1GlowState = GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Same guard as TAM1: a selected tag and a 32-character key.
        /// </summary>
        public bool CanAuthenticateSpecificTAM2
        {
            get => !(this._tag is null) && !this._aesKeyAsStringHasError;
        }

        public async void AuthenticateSpecificTAM2()
        {
            this.IsBusy = true;

            await this.AuthenticateSpecificTAM2Task();

            this.IsBusy = false;
        }

        /// <summary>
        /// Runs a TAM2 challenge-response that also returns tag memory. After checking the constant
        /// and the echoed challenge as TAM1 does, it converts the decrypted bytes that follow the
        /// 16-byte header into 16-bit words and appends them to the selected tag's DataTAM2.
        /// </summary>
        private async Task AuthenticateSpecificTAM2Task()
        {
            // The layout is 15 bytes: a 2-byte header, a 10-byte challenge, and 3 bytes describing
            // the memory to return.
            byte[] authenticateData = new byte[15];
            byte[] tam2RandomChallenge = new byte[10];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(tam2RandomChallenge);
            }

            // Byte 0 is 0x20 instead of TAM1's 0x00. Byte 1 holds the key slot.
            authenticateData[0] = 0x20;
            authenticateData[1] = this._keyID;
            Array.Copy(tam2RandomChallenge, 0, authenticateData, 2, tam2RandomChallenge.Length);
            // Byte 12 holds the profile in its high nibble and bits 8–11 of (offset / 64) in its
            // low nibble. Byte 13 holds the low 8 bits of (offset / 64). For example, offset 128
            // gives 2, so byte 12's low nibble is 0 and byte 13 is 0x02.
            authenticateData[12] = (byte)(this._tam2Profile.Value << 4);
            authenticateData[12] |= (byte)((this._tam2Offset / 64 & 0x0F00) >> 8);
            authenticateData[13] = (byte)(this._tam2Offset / 64 & 0x00FF);
            // Byte 14 holds (blockCount / 64 − 1) in its high nibble and the protection mode in
            // its low nibble. For example, 64 gives 0x00, 128 gives 0x10 and 1024 gives 0xF0. A
            // count below 64 gives −1, which the byte cast turns into 0xF0.
            authenticateData[14] = (byte)((this._tam2BlockCount / 64 - 1) << 4);
            authenticateData[14] |= (byte)(this._tam2ProtMode.Value & 0x0F);

            // Clears the previous TAM2 data and resets the bank label before the command is sent,
            // so a failed run shows an empty data list.
            this._tag.DataTAM2.Clear();
            this._tag.DataMemoryBankTAM2 = Resources.Data;

            // 15 bytes × 8 = 120 bits.
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSyncAuthenticateSpecific> taskResult = await ReaderFunctions.SyncAuthenticateSpecificTask(this._tag.EPC, this._password, (byte)this._cryptoSuite.Value, (ushort)(8 * authenticateData.Length), authenticateData);

            if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResult.Timeout)
                {
                    if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncAuthenticateSpecific: " + Resources.Successful, Classes.EnumMessageType.Info));
                        foreach (tEPCListEntry epcListEntry in taskResult.ResultData.EPCList)
                        {
                            if (epcListEntry.enTagErrorCode == tTagErrorCode.NOERROR)
                            {
                                if (epcListEntry.stGen2V2Message.rgubMessage != null && epcListEntry.stGen2V2Message.udwMessageLength > 0)
                                {
                                    try
                                    {
                                        byte[] tam2Constant = new byte[2];
                                        byte[] tam2Random = new byte[4];
                                        byte[] tam2Challenge = new byte[10];

                                        // TAM2 replies are decrypted in CBC mode with an all-zero
                                        // 16-byte IV, unlike TAM1's ECB. The same entered key is
                                        // used.
                                        AesManaged aesManaged = new AesManaged()
                                        {
                                            Key = ReaderHelper.HexToByteList(this._aesKeyAsString).ToArray(),
                                            IV = new byte[16],
                                            Mode = CipherMode.CBC,
                                            Padding = PaddingMode.None
                                        };

                                        using (aesManaged)
                                        {
                                            byte[] decryptedData = aesManaged.CreateDecryptor().TransformFinalBlock(epcListEntry.stGen2V2Message.rgubMessage, 0, epcListEntry.stGen2V2Message.rgubMessage.Length);

                                            // The 16-byte header must be present. A shorter reply
                                            // is reported as an authentication failure without
                                            // comparing anything.
                                            if (decryptedData.Length >= tam2Constant.Length + tam2Random.Length + tam2Challenge.Length)
                                            {
                                                Array.Copy(decryptedData, 0, tam2Constant, 0, tam2Constant.Length);
                                                Array.Copy(decryptedData, tam2Constant.Length, tam2Random, 0, tam2Random.Length);
                                                Array.Copy(decryptedData, tam2Constant.Length + tam2Random.Length, tam2Challenge, 0, tam2Challenge.Length);

                                                if (tam2Constant.SequenceEqual(this._predefinedConstant) && tam2Challenge.SequenceEqual(tam2RandomChallenge))
                                                {
                                                    // The first word gets the index offset / 16, and
                                                    // each following word gets the next index. For
                                                    // example, offset 64 labels the words 4, 5, 6, and
                                                    // so on.
                                                    uint blockIndex = (uint)(this._tam2Offset / 16);
                                                    this._tag.DataMemoryBankTAM2 = Resources.Data + " (" + this._tam2Profile.Key + ")";
                                                    // Only bytes after the 16-byte header are treated as
                                                    // memory. Since the decrypted length is a multiple
                                                    // of 16, what remains has an even count and the
                                                    // pairs below never run past the end.
                                                    byte[] decryptedWords = decryptedData.Skip(tam2Constant.Length).Skip(tam2Random.Length).Skip(tam2Challenge.Length).ToArray();
                                                    for (int i = 0; i < decryptedWords.Length; i += 2)
                                                    {
                                                        // Bytes are read as big-endian pairs: 0x12 followed
                                                        // by 0x34 gives word 0x1234.
                                                        ushort word = (ushort)((decryptedWords[i + 1] & 0xFF) | (decryptedWords[i] << 8));
                                                        this._tag.DataTAM2.Add(new TagDataClass(blockIndex++, word));
                                                    }

                                                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + Resources.Authentication + ": " + Resources.Successful, Classes.EnumMessageType.Info));
                                                    this.AuthenticateSpecificTAM2GlowState = GlowBehavior.GlowState.OK;
                                                }
                                                else
                                                {
                                                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + Resources.Authentication + ": " + Resources.Failed, Classes.EnumMessageType.Error));
                                                    this.AuthenticateSpecificTAM2GlowState = GlowBehavior.GlowState.Error;
                                                }
                                            }
                                            else
                                            {
                                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + Resources.Authentication + ": " + Resources.Failed, Classes.EnumMessageType.Error));
                                                this.AuthenticateSpecificTAM2GlowState = GlowBehavior.GlowState.Error;
                                            }
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        // In TAM2, an exception is shown in a dialog as well as
                                        // logged, which TAM1 does not do.
                                        WindowMessageBoxViewModel windowMessageBoxViewModel = new WindowMessageBoxViewModel(exception);
                                        await this._dialogManager.ShowDialogAsync(windowMessageBoxViewModel);
                                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncAuthenticateSpecific: " + exception.Message, Classes.EnumMessageType.Error));
                                        this.AuthenticateSpecificTAM2GlowState = GlowBehavior.GlowState.Error;
                                    }
                                }
                                else
                                {
                                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + Resources.NoData, Classes.EnumMessageType.Error));
                                    this.AuthenticateSpecificTAM2GlowState = GlowBehavior.GlowState.Error;
                                }
                            }
                            else
                            {
                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + TranslateTagErrorCode.Translate(epcListEntry.enTagErrorCode), Classes.EnumMessageType.Error));
                                this.AuthenticateSpecificTAM2GlowState = GlowBehavior.GlowState.Error;
                            }
                        }
                    }
                    else
                    {
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncAuthenticateSpecific: " + TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                        this.AuthenticateSpecificTAM2GlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncAuthenticateSpecific: " + Resources.Timeout, Classes.EnumMessageType.Error));
                    this.AuthenticateSpecificTAM2GlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncAuthenticateSpecific: " + TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode), Classes.EnumMessageType.Error));
                this.AuthenticateSpecificTAM2GlowState = GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Inventories all tags in the field by reading their TID bank with the arguments 0 and
        /// 255. It builds a fresh list with one TagWithDataClass per reply entry and replaces Tags
        /// with it at the end, even when the read fails.
        /// </summary>
        private async Task ReadDataUntilEndOfBankAnyTask()
        {
            // The new list starts empty, so any failure path below leaves the view with no tags
            // rather than the previous ones.
            List<TagWithDataClass> tags = new List<TagWithDataClass>();
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSyncReadDataUntilEndOfBankAny> taskResult = await ReaderFunctions.SyncReadDataUntilEndOfBankAnyTask(this._password, tTagMemoryBank.TID, 0, 255);

            if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResult.Timeout)
                {
                    if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        foreach (tEPCListEntry epcListEntry in taskResult.ResultData.EPCList)
                        {
                            // Every entry becomes a tag, including entries whose tag error code is
                            // not NOERROR. Those tags simply carry no data.
                            TagWithDataClass newTag = new TagWithDataClass(epcListEntry.pEPC, epcListEntry.ubPort);

                            if (epcListEntry.enTagErrorCode == tTagErrorCode.NOERROR)
                            {
                                // Each returned word is added with 0 as the first TagDataClass
                                // argument.
                                newTag.Data.AddRange(epcListEntry.rguwData.Select(c => new TagDataClass(0, c)));
                            }

                            // Before each add, existing entries that compare equal with == are
                            // flagged as MultipleTag together with the new one. The result depends
                            // on how == is defined for TagWithDataClass.
                            tags.Where(c => c == newTag).Apply(c => { c.MultipleTag = true; newTag.MultipleTag = true; });

                            tags.Add(newTag);
                        }

                        this.ReadDataUntilEndOfBankGlowState = GlowBehavior.GlowState.OK;
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataUntilEndOfBankAny: " + Resources.Successful, Classes.EnumMessageType.Info));
                    }
                    else
                    {
                        // A missing communication standard is also broadcast as a
                        // CaliburnMessageClass on a background thread, so other listeners can
                        // react. The error is still logged below.
                        if (taskResult.ResultData.ResultFlag == tResultFlag.NOSTANDARD)
                        {
                            await this._eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(Caliburn.EnumMessageType.NoCommunicationStandard));
                        }

                        // A NOTAG result shows as Warning only when the ShowNoTagAsWarning setting
                        // is on. Every other failed flag shows Error, and the status message type
                        // is Error either way.
                        this.ReadDataUntilEndOfBankGlowState = taskResult.ResultData.ResultFlag == tResultFlag.NOTAG && this._applicationSettings.ShowNoTagAsWarning ? GlowBehavior.GlowState.Warning : GlowBehavior.GlowState.Error;
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataUntilEndOfBankAny: " + TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    this.ReadDataUntilEndOfBankGlowState = GlowBehavior.GlowState.Error;
                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataUntilEndOfBankAny: " + Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else
            {
                this.ReadDataUntilEndOfBankGlowState = GlowBehavior.GlowState.Error;
                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataUntilEndOfBankAny: " + TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode), Classes.EnumMessageType.Error));
            }

            // Assigned on every path, so listeners always receive a fresh list after a read
            // attempt.
            this.Tags = tags;
        }

        public bool CanGetNXPUCODEAESKey
        {
            get => !(this._tag is null);
        }

        public async void GetNXPUCODEAESKey()
        {
            this.IsBusy = true;

            await this.GetNXPUCODEAESKeyTask();

            this.IsBusy = false;
        }

        /// <summary>
        /// Reads the key slot for _keyID from USER memory and copies it into AESKeyAsString as hex
        /// text. 8 words are 16 bytes, which is 32 hex characters, so a successful read also clears
        /// AESKeyAsStringHasError.
        /// </summary>
        private async Task GetNXPUCODEAESKeyTask()
        {
            string aesKeyAsString = null;
            // The address is 192 + keyID × 16 words; key 1 starts at word 208. The trailing false
            // is passed through to the reader function unchanged.
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSyncReadDataSpecific> taskResult = await ReaderFunctions.SyncReadDataSpecificTask(this._tag.EPC, this._password, tTagMemoryBank.USER, 192 + (uint)(this._keyID * 16), 8, false);

            if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResult.Timeout)
                {
                    if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataSpecific: " + Resources.Successful, Classes.EnumMessageType.Info));
                        // The glow turns OK once the command succeeds, before individual tag
                        // entries are checked; a tag entry with an error or no data only adds an
                        // error message.
                        this.GetNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.OK;

                        foreach (tEPCListEntry epcListEntry in taskResult.ResultData.EPCList)
                        {
                            if (epcListEntry.enTagErrorCode == tTagErrorCode.NOERROR)
                            {
                                if (epcListEntry.rguwData?.Length > 0)
                                {
                                    // If several entries return data, each one overwrites
                                    // aesKeyAsString, so the last one wins.
                                    aesKeyAsString = ReaderHelper.UshortListToHex(epcListEntry.rguwData.ToList());
                                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + Resources.GetKey + ": " + Resources.Successful, Classes.EnumMessageType.Info));
                                }
                                else
                                {
                                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + Resources.NoData, Classes.EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + TranslateTagErrorCode.Translate(epcListEntry.enTagErrorCode), Classes.EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataSpecific: " + TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                        this.GetNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataSpecific: " + Resources.Timeout, Classes.EnumMessageType.Error));
                    this.GetNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataSpecific: " + TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode), Classes.EnumMessageType.Error));
                this.GetNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
            }

            // Assigned on every path. When nothing was read, the key becomes null, which sets
            // AESKeyAsStringHasError and disables the key-dependent commands.
            this.AESKeyAsString = aesKeyAsString;
        }

        /// <summary>
        /// Needs a selected tag and a 32-character key, because the key text is converted to the
        /// words written.
        /// </summary>
        public bool CanSetNXPUCODEAESKey
        {
            get => !(this._tag is null) && !this._aesKeyAsStringHasError;
        }

        public async void SetNXPUCODEAESKey()
        {
            this.IsBusy = true;

            await this.SetNXPUCODEAESKeyTask();

            this.IsBusy = false;
        }

        /// <summary>
        /// Writes the entered key into the same key slot that GetNXPUCODEAESKeyTask reads: 32 hex
        /// characters converted to a ushort array and written starting at word 192 + keyID × 16.
        /// </summary>
        private async Task SetNXPUCODEAESKeyTask()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSyncWriteDataSpecific> taskResult = await ReaderFunctions.SyncWriteDataSpecificTask(this._tag.EPC, this._password, tTagMemoryBank.USER, 192 + (uint)(this._keyID * 16), ReaderHelper.HexToUshortList(this._aesKeyAsString).ToArray());

            if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResult.Timeout)
                {
                    if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        // As with reading, the OK glow reflects the command result; a tag that
                        // reports an error only adds an error message.
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncWriteDataSpecific: " + Resources.Successful, Classes.EnumMessageType.Info));
                        this.SetNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.OK;

                        foreach (tEPCListEntry epcListEntry in taskResult.ResultData.EPCList)
                        {
                            if (epcListEntry.enTagErrorCode == tTagErrorCode.NOERROR)
                            {
                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + Resources.SetKey + ": " + Resources.Successful, Classes.EnumMessageType.Info));
                            }
                            else
                            {
                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntry.pEPC, " ") + ": " + TranslateTagErrorCode.Translate(epcListEntry.enTagErrorCode), Classes.EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncWriteDataSpecific: " + TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                        this.SetNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncWriteDataSpecific: " + Resources.Timeout, Classes.EnumMessageType.Error));
                    this.SetNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncWriteDataSpecific: " + TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode), Classes.EnumMessageType.Error));
                this.SetNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Requires the entered key as well, because activation first checks that the tag's stored
        /// key equals it.
        /// </summary>
        public bool CanActivateNXPUCODEAESKey
        {
            get => !(this._tag is null) && !this._aesKeyAsStringHasError;
        }

        /// <summary>
        /// Asks for confirmation first. Only a Yes answer sets IsBusy and runs the task, so
        /// declining leaves the busy state and glow untouched.
        /// </summary>
        public async void ActivateNXPUCODEAESKey()
        {
            WindowMessageBoxViewModel windowMessageBoxViewModel = new WindowMessageBoxViewModel(Resources.ActivateKey, Resources.AreYouSure, MessageBoxImage.Question, MessageBoxButton.YesNo, false);
            var dialogResult = await this._dialogManager.ShowDialogAsync(windowMessageBoxViewModel);
            if (dialogResult == MessageBoxResult.Yes)
            {
                this.IsBusy = true;

                await this.ActivateNXPUCODEAESKeyTask();

                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Activates a key slot in two reader steps. It reads the 8 words at 192 + keyID × 16, and
        /// only if they equal the entered key does it write the single word 0xE200 at 200 + keyID ×
        /// 16, which is 8 words past the start of the key. Key 0 is written at word 200.
        /// </summary>
        private async Task ActivateNXPUCODEAESKeyTask()
        {
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSyncReadDataSpecific> taskResultSyncReadDataSpecific = await ReaderFunctions.SyncReadDataSpecificTask(this._tag.EPC, this._password, tTagMemoryBank.USER, 192 + (uint)(this._keyID * 16), 8, false);

            if (taskResultSyncReadDataSpecific.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!taskResultSyncReadDataSpecific.Timeout)
                {
                    if (taskResultSyncReadDataSpecific.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataSpecific: " + Resources.Successful, Classes.EnumMessageType.Info));

                        foreach (tEPCListEntry epcListEntrySyncReadDataSpecific in taskResultSyncReadDataSpecific.ResultData.EPCList)
                        {
                            // The read's tag error code decides the branch: NOERROR proceeds to
                            // compare, ERROR_MEMORY_LOCKED reports the key as already activated,
                            // and anything else is reported as a plain tag error.
                            switch (epcListEntrySyncReadDataSpecific.enTagErrorCode)
                            {
                                case tTagErrorCode.NOERROR:
                                    {
                                        // Both the reported word count and the data array must be
                                        // non-empty before the comparison. An entry with no data
                                        // is reported as NoData.
                                        if (epcListEntrySyncReadDataSpecific.ubCountWords > 0 && epcListEntrySyncReadDataSpecific.rguwData?.Length > 0)
                                        {
                                            // The comparison is an ordinal, case-sensitive string
                                            // match, so the entered key must equal the text
                                            // UshortListToHex produces character for character.
                                            // Otherwise the different-keys message is shown and
                                            // nothing is written.
                                            if (ReaderHelper.UshortListToHex(epcListEntrySyncReadDataSpecific.rguwData.ToList()).Equals(this._aesKeyAsString))
                                            {
                                                ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSyncWriteDataSpecific> taskResultSyncWriteDataSpecific = await ReaderFunctions.SyncWriteDataSpecificTask(this._tag.EPC, this._password, tTagMemoryBank.USER, 200 + (uint)(this._keyID * 16), new ushort[] { 0xE200 });

                                                if (taskResultSyncWriteDataSpecific.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                                {
                                                    if (!taskResultSyncWriteDataSpecific.Timeout)
                                                    {
                                                        if (taskResultSyncWriteDataSpecific.ResultData.ResultFlag == tResultFlag.NOERROR)
                                                        {
                                                            await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncWriteDataSpecific: " + Resources.Successful, Classes.EnumMessageType.Info));
                                                            this.ActivateNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.OK;

                                                            foreach (tEPCListEntry epcListEntrySyncWriteDataSpecific in taskResultSyncWriteDataSpecific.ResultData.EPCList)
                                                            {
                                                                switch (epcListEntrySyncWriteDataSpecific.enTagErrorCode)
                                                                {
                                                                    // Both NOERROR and ERROR_MEMORY_LOCKED from the
                                                                    // write are reported as successful activation, with
                                                                    // a dialog and an info message.
                                                                    case tTagErrorCode.NOERROR:
                                                                    case tTagErrorCode.ERROR_MEMORY_LOCKED:
                                                                        await this._dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.ActivateKey + ": " + Resources.Successful, null, MessageBoxImage.Information, MessageBoxButton.OK, false));
                                                                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntrySyncWriteDataSpecific.pEPC, " ") + ": " + Resources.ActivateKey + ": " + Resources.Successful, Classes.EnumMessageType.Info));
                                                                        break;
                                                                    default:
                                                                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntrySyncWriteDataSpecific.pEPC, " ") + ": " + TranslateTagErrorCode.Translate(epcListEntrySyncWriteDataSpecific.enTagErrorCode), Classes.EnumMessageType.Error));
                                                                        break;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncWriteDataSpecific: " + TranslateResultFlag.Translate(taskResultSyncWriteDataSpecific.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                                                            this.ActivateNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncWriteDataSpecific: " + Resources.Timeout, Classes.EnumMessageType.Error));
                                                        this.ActivateNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                                                    }
                                                }
                                                else
                                                {
                                                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncWriteDataSpecific: " + TranslateReaderErrorCode.Translate(taskResultSyncWriteDataSpecific.ReaderErrorCode), Classes.EnumMessageType.Error));
                                                    this.ActivateNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                                                }
                                            }
                                            else
                                            {
                                                await this._dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.CannotActivateDifferentKeys, null, MessageBoxImage.Hand, MessageBoxButton.OK, false));
                                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntrySyncReadDataSpecific.pEPC, " ") + ": " + Resources.CannotActivateDifferentKeys, Classes.EnumMessageType.Error));
                                                this.ActivateNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                                            }
                                        }
                                        else
                                        {
                                            await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntrySyncReadDataSpecific.pEPC, " ") + ": " + Resources.NoData, Classes.EnumMessageType.Error));
                                            this.ActivateNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                                        }
                                        break;
                                    }
                                case tTagErrorCode.ERROR_MEMORY_LOCKED:
                                    await this._dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Resources.KeyAlreadyActivated, null, MessageBoxImage.Hand, MessageBoxButton.OK, false));
                                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntrySyncReadDataSpecific.pEPC, " ") + ": " + Resources.KeyAlreadyActivated, Classes.EnumMessageType.Error));
                                    this.ActivateNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                                    break;
                                default:
                                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Resources.Tag + ": " + EPCToString.FormatNullEPC(epcListEntrySyncReadDataSpecific.pEPC, " ") + ": " + TranslateTagErrorCode.Translate(epcListEntrySyncReadDataSpecific.enTagErrorCode), Classes.EnumMessageType.Error));
                                    this.ActivateNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataSpecific: " + TranslateResultFlag.Translate(taskResultSyncReadDataSpecific.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                        this.ActivateNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataSpecific: " + Resources.Timeout, Classes.EnumMessageType.Error));
                    this.ActivateNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("SyncReadDataSpecific: " + TranslateReaderErrorCode.Translate(taskResultSyncReadDataSpecific.ReaderErrorCode), Classes.EnumMessageType.Error));
                this.ActivateNXPUCODEAESKeyGlowState = GlowBehavior.GlowState.Error;
            }
        }

        public bool CanGetTIDAsDiversificationData
        {
            get => !(this._tag is null);
        }

        /// <summary>
        /// Reads the selected tag's TID bank and stores it as diversification data. This command
        /// does not set IsBusy, and it succeeds only when the reply has exactly one entry.
        /// </summary>
        public async void GetTIDAsDiversificationData()
        {
            // Addressed to the selected tag's EPC. The arguments 0 and 255 match the inventory
            // read.
            var result = await ReaderFunctions.SyncReadDataUntilEndOfBankSpecificTask(this._tag.EPC, this._password, tTagMemoryBank.TID, 0, 255);

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        // Any count other than one, including zero, is reported with the
                        // MoreThanOneTagInField text.
                        if (result.ResultData.EPCList.Length == 1)
                        {
                            if (result.ResultData.EPCList[0].enTagErrorCode == tTagErrorCode.NOERROR)
                            {
                                // Words are written as four hex digits each with no separator;
                                // 0xE280 followed by 0x1160 gives "E2801160". The text goes
                                // through the setter, so the view updates.
                                this.DiversificationDataAsString = string.Join(null, result.ResultData.EPCList[0].rguwData.Select(c => c.ToString("X4")));
                                this.GetTIDAsDiversificationDataGlowState = GlowBehavior.GlowState.OK;
                            }
                            else
                            {
                                // Here the EPC is formatted with pEPC.ToString(" ") and no
                                // command-name prefix. Other methods use EPCToString.FormatNullEPC
                                // instead.
                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("" + result.ResultData.EPCList[0].pEPC.ToString(" ") + ": " + TranslateTagErrorCode.Translate(result.ResultData.EPCList[0].enTagErrorCode), Classes.EnumMessageType.Error));
                                this.GetTIDAsDiversificationDataGlowState = GlowBehavior.GlowState.Error;
                            }
                        }
                        else
                        {
                            await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetTIDAsDiversificationData: " + Resources.MoreThanOneTagInField, Classes.EnumMessageType.Error));
                            this.GetTIDAsDiversificationDataGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetTIDAsDiversificationData: " + TranslateResultFlag.Translate(result.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                        this.GetTIDAsDiversificationDataGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetTIDAsDiversificationData: " + Resources.Timeout, Classes.EnumMessageType.Error));
                    this.GetTIDAsDiversificationDataGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetTIDAsDiversificationData: " + TranslateReaderErrorCode.Translate(result.ReaderErrorCode), Classes.EnumMessageType.Error));
                this.GetTIDAsDiversificationDataGlowState = GlowBehavior.GlowState.Error;
            }
        }

        public bool CanGetEPCAsDiversificationData
        {
            get => !(this._tag is null);
        }

        /// <summary>
        /// Same flow as the TID version, but reads the EPC bank of the selected tag and sets its
        /// own glow.
        /// </summary>
        public async void GetEPCAsDiversificationData()
        {
            var result = await ReaderFunctions.SyncReadDataUntilEndOfBankSpecificTask(this._tag.EPC, this._password, tTagMemoryBank.EPC, 0, 255);

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (result.ResultData.EPCList.Length == 1)
                        {
                            if (result.ResultData.EPCList[0].enTagErrorCode == tTagErrorCode.NOERROR)
                            {
                                // Replaces any diversification data taken from TID earlier, so the
                                // last of the two commands run decides the input.
                                this.DiversificationDataAsString = string.Join(null, result.ResultData.EPCList[0].rguwData.Select(c => c.ToString("X4")));
                                this.GetEPCAsDiversificationDataGlowState = GlowBehavior.GlowState.OK;
                            }
                            else
                            {
                                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("" + result.ResultData.EPCList[0].pEPC.ToString(" ") + ": " + TranslateTagErrorCode.Translate(result.ResultData.EPCList[0].enTagErrorCode), Classes.EnumMessageType.Error));
                                this.GetEPCAsDiversificationDataGlowState = GlowBehavior.GlowState.Error;
                            }
                        }
                        else
                        {
                            await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetEPCAsDiversificationData: " + Resources.MoreThanOneTagInField, Classes.EnumMessageType.Error));
                            this.GetEPCAsDiversificationDataGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetEPCAsDiversificationData: " + TranslateResultFlag.Translate(result.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                        this.GetEPCAsDiversificationDataGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetEPCAsDiversificationData: " + Resources.Timeout, Classes.EnumMessageType.Error));
                    this.GetEPCAsDiversificationDataGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("GetEPCAsDiversificationData: " + TranslateReaderErrorCode.Translate(result.ReaderErrorCode), Classes.EnumMessageType.Error));
                this.GetEPCAsDiversificationDataGlowState = GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Loads the master key from application settings into the field, and sets the glow to OK
        /// without checking the text.
        /// </summary>
        public void MasterKeyStatic()
        {
            this.MasterKeyAsString = this._applicationSettings.MasterKey;
            this.MasterKeyStaticGlowState = GlowBehavior.GlowState.OK;
        }

        /// <summary>
        /// Writes the field back to the settings object. Whether it is persisted depends on
        /// ApplicationSettings.
        /// </summary>
        public void SaveMasterKey()
        {
            this._applicationSettings.MasterKey = this._masterKeyAsString;
        }

        /// <summary>
        /// Creates a 16-byte master key, asking the reader's HSM for random data first. If that
        /// fails, the local cryptographic generator fills the pre-allocated 16-byte array instead.
        /// </summary>
        public async void MasterKeyRandom()
        {
            byte[] randomData = new byte[16];
            var result = await ReaderFunctions.HSMGetRandomDataTask(16);

            // All three checks must pass for the HSM bytes to be used. Any reader error, timeout
            // or bad flag falls back silently, and the glow still turns OK.
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR && !result.Timeout && result.ResultData.ResultFlag == tResultFlag.NOERROR)
            {
                // The HSM result array replaces the local one, so the key length follows what the
                // HSM returned.
                randomData = result.ResultData.RandomData;
            }
            else
            {
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(randomData);
                }
            }

            // Two hex digits per byte with no separator. 16 bytes give a 32-character key, the
            // same format AESKeyAsString expects.
            this.MasterKeyAsString = string.Join(null, randomData.Select(c => c.ToString("X2")));
            this.MasterKeyRandomGlowState = GlowBehavior.GlowState.OK;
        }

        /// <summary>
        /// Derives a key from the master key and the diversification data using the fixed HSM
        /// algorithm below, and shows it as hex. The call is synchronous; the method is async only
        /// to publish the error message.
        /// </summary>
        public async void CalculateDiversifiedKey()
        {
            // Both inputs are hex texts converted to byte lists, so they must be set before this
            // runs.
            var masterKey = ReaderHelper.HexToByteList(this._masterKeyAsString);
            var diversifyData = ReaderHelper.HexToByteList(this._diversificationDataAsString);
            // Starts empty and is filled through the ref parameter only on success. On failure the
            // displayed diversified key is left unchanged.
            byte[] diversifiedKey = Array.Empty<byte>();

            var resultFlag = CRRU4.HSMCalculateDiversifiedKey(tHSMDiversifyAlgorithm.HSM_DIVERSIFY_ALGORITHM_FAST_AES_128_3X_INCREMENTAL_V3, masterKey.ToArray(), diversifyData.ToArray(), ref diversifiedKey);
            if (resultFlag == tResultFlag.NOERROR)
            {
                this.DiversifiedKeyAsString = string.Join(null, diversifiedKey.Select(c => c.ToString("X2")));
                this.CalculateDiversifiedKeyGlowState = GlowBehavior.GlowState.OK;
            }
            else
            {
                await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass("CalculateDiversifiedKey: " + TranslateResultFlag.Translate(resultFlag), Classes.EnumMessageType.Error));
                this.CalculateDiversifiedKeyGlowState = GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Copies through the AESKeyAsString setter, so the 32-character check runs and updates the
        /// key-dependent commands. A null or wrong-length diversified key leaves them disabled.
        /// </summary>
        public void CopyDiversifiedKey()
        {
            this.AESKeyAsString = this.DiversifiedKeyAsString;
            this.CopyDiversifiedKeyGlowState = GlowBehavior.GlowState.OK;
        }

        /// <summary>
        /// Base activation runs first. Then, if a reader is connected and the auto-read setting is
        /// on, the tag list is refreshed by calling the task directly, without setting IsBusy.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            if (this.GlobalReader.IsConnected && this._applicationSettings.AutoTagReadOnTabChange)
            {
                await this.ReadDataUntilEndOfBankAnyTask();
            }
        }

        /// <summary>
        /// Only defers to the base class; nothing on this tab is stopped or cleared on
        /// deactivation.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// The only message type handled is UnlockPasswordEntered, which re-evaluates ShowTab. All
        /// other messages are ignored, and a completed task is returned either way.
        /// </summary>
        public Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            if (caliburnMessage.MessageType == Caliburn.EnumMessageType.UnlockPasswordEntered)
            {
                this.UpdateShowTab();
            }

            return Task.CompletedTask;
        }
    }
}
