/*
 * Holds the inputs, button states and actions for a tab that runs single-tag and all-tags
 * operations through a shared reader. Text boxes bind to string properties whose setters parse hex
 * into the numeric, word-list or CEPC fields that the operation tasks read. Setters raise change
 * notifications for dependent Can* guards, so buttons enable or disable as the selection or data
 * validity changes. Each action sets IsBusy, awaits its task and clears IsBusy. Actions that touch
 * every tag in the field first ask for Yes/No confirmation. The tab is shown only when the unlock
 * password has been entered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using Caliburn.Micro;
using Effects;
using MahApps.Metro.Controls;
using ReaderHelperClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using RRU4DotNet;

namespace ReaderStartV3.ViewModels
{
    [Export(typeof(TabViewModelClass))]
    internal sealed partial class TabTestGen2FunctionsViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        #region Fields

        /// <summary>
        /// The constructor subscribes this instance here, so Caliburn messages are delivered to it
        /// on the UI thread.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Shows the Yes/No confirmation dialogs that guard the actions acting on all tags in the
        /// field.
        /// </summary>
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// Its UnlockPasswordEntered flag decides whether the tab is visible.
        /// </summary>
        private readonly ApplicationSettings _applicationSettings;

        /// <summary>
        /// Backing field for IsBusy. Each action sets it true before awaiting its task and false
        /// afterwards.
        /// </summary>
        private bool _isBusy;
        private bool _showTab;
        /// <summary>
        /// The currently selected tag, or null when nothing is selected. The Tag setter re-raises
        /// every guard that depends on it.
        /// </summary>
        private TagWithDataAndTypeClass? _tag;
        private BindableCollection<TagWithDataAndTypeClass> _tags;

        /// <summary>
        /// Parsed form of NewEPCAsString, rebuilt by that setter on every text change. It starts as
        /// a CEPC built from null until the text is first set.
        /// </summary>
        private CEPC _newEPC = new CEPC(null);
        private string _newEPCAsString = string.Empty;

        private bool _autoIncrement;
        /// <summary>
        /// Each numeric field in this group is kept in step with its hex string twin by that
        /// property's setter, and both start at zero.
        /// </summary>
        private uint _password;
        private string _passwordAsString = "0";
        private uint _newPassword;
        private string _newPasswordAsString = "0";
        private uint _newKillPassword;
        private string _newKillPasswordAsString = "0";

        /// <summary>
        /// Read and write use separate bank selections, so a read does not change where the next
        /// write goes. Both default to the EPC bank.
        /// </summary>
        private MemoryBankClass _memoryBankWrite = MemoryBankClass.MemoryBankEPC;
        private MemoryBankClass _memoryBankRead = MemoryBankClass.MemoryBankEPC;

        private uint _memoryAddressRead;
        private string _memoryAddressReadAsString = "0";
        /// <summary>
        /// The word count for reads. The WordCount setter maps a null input to 0.
        /// </summary>
        private byte _wordCount;
        private uint _memoryAddressWrite;
        private string _memoryAddressWriteAsString = "0";

        /// <summary>
        /// Data words parsed from the hex text. The initial value is parsed from "0" so it matches
        /// the initial _dataAsString.
        /// </summary>
        private List<ushort> _data = new List<ushort>(ReaderHelper.HexToUshortList("0"));
        private string _dataAsString = "0";
        /// <summary>
        /// UTF-8 view of the same bytes as _dataAsString. It stays null until either data setter
        /// runs.
        /// </summary>
        private string? _dataAsStringUTF8;
        private bool _dataAsStringHasError;
        private List<ushort> _dataMask = new List<ushort>(ReaderHelper.HexToUshortList("0"));
        private string _dataMaskAsString = "0";
        private bool _dataMaskAsStringHasError;
        /// <summary>
        /// Reentrancy flag. DataAsString and DataAsStringUTF8 each set the other, and while this is
        /// true the inner setter skips its conversion back. Without it the two setters would bounce
        /// values between them and could overwrite the user's text.
        /// </summary>
        private bool _dataSetFromInside;

        /// <summary>
        /// Lock action settings, one per area. Each starts at NoChange.
        /// </summary>
        private LockKillPasswordClass _lockKillPassword = LockKillPasswordClass.NoChange;
        private LockAccessPasswordClass _lockAccessPassword = LockAccessPasswordClass.NoChange;
        private LockEPCMemoryBankClass _lockEPCMemoryBank = LockEPCMemoryBankClass.NoChange;
        private LockTIDMemoryBankClass _lockTIDMemoryBank = LockTIDMemoryBankClass.NoChange;
        private LockUserMemoryBankClass _lockUserMemoryBank = LockUserMemoryBankClass.NoChange;

        #region Glow states

        /// <summary>
        /// Each action button has its own glow state field, exposed through a property below.
        /// </summary>
        private GlowBehavior.GlowState _syncGetEPCsGlowState;

        private GlowBehavior.GlowState _applySelectedEPCGlowState;

        private GlowBehavior.GlowState _writeEPCSpecificGlowState;

        private GlowBehavior.GlowState _writeEPCGlowState;

        private GlowBehavior.GlowState _setPasswordSpecificGlowState;

        private GlowBehavior.GlowState _setKillPasswordSpecificGlowState;

        private GlowBehavior.GlowState _readDataSpecificGlowState;

        private GlowBehavior.GlowState _readDataUntilEndOfBankSpecificGlowState;

        private GlowBehavior.GlowState _writeDataSpecificGlowState;

        private GlowBehavior.GlowState _writeMaskedDataSpecificGlowState;

        private GlowBehavior.GlowState _readDataAnyGlowState;

        private GlowBehavior.GlowState _readDataUntilEndOfBankAnyGlowState;

        private GlowBehavior.GlowState _writeDataAnyGlowState;

        private GlowBehavior.GlowState _writeMaskedDataAnyGlowState;

        private GlowBehavior.GlowState _lockSpecificGlowState;

        private GlowBehavior.GlowState _lockAnyGlowState;

        private GlowBehavior.GlowState _killSpecificGlowState;

        private GlowBehavior.GlowState _killAnyGlowState;

        #endregion

        #endregion

        #region Public properties

        /// <summary>
        /// The short tab label, taken from resources.
        /// </summary>
        public override string Abbreviation { get; set; } = Properties.Resources.AbbreviationTestGen2Functions;

        public IGlobalReader GlobalReader { get; }

        /// <summary>
        /// Raises a notification only on a real change, so setting the same busy state twice causes
        /// no extra UI updates.
        /// </summary>
        public override bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Set once in the constructor from the application settings.
        /// </summary>
        public override bool ShowTab
        {
            get => _showTab;
            set
            {
                if (_showTab != value)
                {
                    _showTab = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// No equality check here, so assigning any collection, even the same instance, raises a
        /// notification.
        /// </summary>
        public BindableCollection<TagWithDataAndTypeClass> Tags
        {
            get => _tags;
            set
            {
                _tags = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// A selection change can enable or disable every tag-specific action. Each of their guards
        /// is re-raised here so the bound buttons re-query them.
        /// </summary>
        public TagWithDataAndTypeClass? Tag
        {
            get => _tag;
            set
            {
                _tag = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => CanWriteEPCSpecific);
                NotifyOfPropertyChange(() => CanSetPasswordSpecific);
                NotifyOfPropertyChange(() => CanSetKillPasswordSpecific);
                NotifyOfPropertyChange(() => CanReadDataSpecific);
                NotifyOfPropertyChange(() => CanReadDataUntilEndOfBankSpecific);
                NotifyOfPropertyChange(() => CanWriteDataSpecific);
                NotifyOfPropertyChange(() => CanWriteMaskedDataSpecific);
                NotifyOfPropertyChange(() => CanLockSpecific);
                NotifyOfPropertyChange(() => CanKillSpecific);
                NotifyOfPropertyChange(() => CanTagInfo);
            }
        }

        /// <summary>
        /// Whitespace or empty text gives an empty CEPC and never reaches the hex parser. Any other
        /// text is parsed into 16-bit words, so the CEPC always matches what the box shows.
        /// </summary>
        public string NewEPCAsString
        {
            get => _newEPCAsString;
            set
            {
                if (_newEPCAsString != value)
                {
                    _newEPCAsString = value;
                    _newEPC = string.IsNullOrWhiteSpace(_newEPCAsString)
                        ? new CEPC(Array.Empty<ushort>())
                        : new CEPC(ReaderHelper.HexToUshortList(_newEPCAsString, true).ToArray());
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool AutoIncrement
        {
            get => _autoIncrement;
            set
            {
                if (_autoIncrement != value)
                {
                    _autoIncrement = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Parses the text as plain hex digits. A "0x" prefix, spaces, empty text or more than
        /// eight digits make TryParse fail; TryParse then sets _password to 0 and the text is
        /// replaced with "0". For example, "1F" gives 31, and "0x1F" turns the box back to "0".
        /// </summary>
        public string PasswordAsString
        {
            get => _passwordAsString;
            set
            {
                if (_passwordAsString != value)
                {
                    _passwordAsString = value;
                    if (!uint.TryParse(_passwordAsString, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _password))
                    {
                        _passwordAsString = _password.ToString("X");
                    }
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Same parse-or-reset rule as PasswordAsString: invalid hex leaves _newPassword at 0 and
        /// the text at "0".
        /// </summary>
        public string NewPasswordAsString
        {
            get => _newPasswordAsString;
            set
            {
                if (_newPasswordAsString != value)
                {
                    _newPasswordAsString = value;
                    if (!uint.TryParse(_newPasswordAsString, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _newPassword))
                    {
                        _newPasswordAsString = _newPassword.ToString("X");
                    }
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Same parse-or-reset rule as PasswordAsString, applied to the kill password value.
        /// </summary>
        public string NewKillPasswordAsString
        {
            get => _newKillPasswordAsString;
            set
            {
                if (_newKillPasswordAsString != value)
                {
                    _newKillPasswordAsString = value;
                    if (!uint.TryParse(_newKillPasswordAsString, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _newKillPassword))
                    {
                        _newKillPasswordAsString = _newKillPassword.ToString("X");
                    }
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Changing the write bank does not touch the write address or data; those keep their
        /// values.
        /// </summary>
        public MemoryBankClass MemoryBankWrite
        {
            get => _memoryBankWrite;
            set
            {
                if (_memoryBankWrite != value)
                {
                    _memoryBankWrite = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// The bank used by the read actions. It is independent of MemoryBankWrite.
        /// </summary>
        public MemoryBankClass MemoryBankRead
        {
            get => _memoryBankRead;
            set
            {
                if (_memoryBankRead != value)
                {
                    _memoryBankRead = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// The write address is entered in hex, so "10" becomes 16. Text that fails to parse resets
        /// both the number and the text to 0.
        /// </summary>
        public string MemoryAddressWriteAsString
        {
            get => _memoryAddressWriteAsString;
            set
            {
                if (_memoryAddressWriteAsString != value)
                {
                    _memoryAddressWriteAsString = value;
                    if (!uint.TryParse(_memoryAddressWriteAsString, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _memoryAddressWrite))
                    {
                        _memoryAddressWriteAsString = _memoryAddressWrite.ToString("X");
                    }
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Same hex parse-or-reset rule as the write address, stored in _memoryAddressRead.
        /// </summary>
        public string MemoryAddressReadAsString
        {
            get => _memoryAddressReadAsString;
            set
            {
                if (_memoryAddressReadAsString != value)
                {
                    _memoryAddressReadAsString = value;
                    if (!uint.TryParse(_memoryAddressReadAsString, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _memoryAddressRead))
                    {
                        _memoryAddressReadAsString = _memoryAddressRead.ToString("X");
                    }
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Nullable so an emptied numeric box can bind. Null is stored as 0, so the getter never
        /// returns null.
        /// </summary>
        public byte? WordCount
        {
            get => _wordCount;
            set
            {
                byte wordCount = value.GetValueOrDefault();
                if (_wordCount != wordCount)
                {
                    _wordCount = wordCount;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Blank hex text marks the data as invalid. When the user typed the text, the flag is
        /// raised while the UTF-8 view is set, so that setter does not re-encode. _data is then
        /// rebuilt from the hex. Example: "4142" decodes to "AB". When reached from
        /// DataAsStringUTF8, only the text and error flag are set here, and the caller rebuilds
        /// _data.
        /// </summary>
        public string DataAsString
        {
            get => _dataAsString;
            set
            {
                if (_dataAsString != value)
                {
                    _dataAsString = value;
                    // On the UTF-8 path this check runs after the UTF-8 emptiness check, so
                    // whenever the hex text changes, the hex decides the final error state.
                    DataAsStringHasError = string.IsNullOrWhiteSpace(_dataAsString);
                    if (!_dataSetFromInside)
                    {
                        _dataSetFromInside = true;
                        DataAsStringUTF8 = Encoding.UTF8.GetString(ReaderHelper.HexToByteList(_dataAsString).ToArray());
                        _dataSetFromInside = false;
                        _data = new List<ushort>(ReaderHelper.HexToUshortList(_dataAsString));
                    }
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Empty or null text marks the data as invalid. The text is encoded as UTF-8, and an odd
        /// byte count is padded with one zero byte so the data fills whole 16-bit words. Example:
        /// "ABC" gives 3 bytes, padded to 4, which is two words. The hex is then stored with the
        /// flag raised, so the hex setter does not decode the padded bytes back over the user's
        /// text.
        /// </summary>
        public string? DataAsStringUTF8
        {
            get => _dataAsStringUTF8;
            set
            {
                if (_dataAsStringUTF8 != value)
                {
                    _dataAsStringUTF8 = value;
                    DataAsStringHasError = string.IsNullOrEmpty(_dataAsStringUTF8);
                    if (!_dataSetFromInside)
                    {
                        _dataSetFromInside = true;
                        byte[] bytes = Encoding.UTF8.GetBytes(_dataAsStringUTF8 ?? string.Empty);
                        if (bytes.Length % 2 != 0)
                        {
                            Array.Resize(ref bytes, bytes.Length + 1);
                            bytes[bytes.Length - 1] = 0;
                        }
                        DataAsString = ReaderHelper.ByteListToHex(bytes.ToList());
                        _dataSetFromInside = false;
                        // Rebuilt here, after the flag is cleared, because the inner DataAsString
                        // call skipped it while the flag was set.
                        _data = new List<ushort>(ReaderHelper.HexToUshortList(_dataAsString));
                    }
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Raises the write and masked-write guards for both the specific and the any variants,
        /// since all of them read this flag.
        /// </summary>
        public bool DataAsStringHasError
        {
            get => _dataAsStringHasError;
            set
            {
                if (_dataAsStringHasError != value)
                {
                    _dataAsStringHasError = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanWriteDataSpecific);
                    NotifyOfPropertyChange(() => CanWriteMaskedDataSpecific);
                    NotifyOfPropertyChange(() => CanWriteDataAny);
                    NotifyOfPropertyChange(() => CanWriteMaskedDataAny);
                }
            }
        }

        /// <summary>
        /// Blank mask text is an error. The mask word list is re-parsed on every change, even when
        /// the text is invalid.
        /// </summary>
        public string DataMaskAsString
        {
            get => _dataMaskAsString;
            set
            {
                if (_dataMaskAsString != value)
                {
                    _dataMaskAsString = value;
                    DataMaskAsStringHasError = string.IsNullOrWhiteSpace(_dataMaskAsString);
                    _dataMask = new List<ushort>(ReaderHelper.HexToUshortList(_dataMaskAsString));
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Only the masked write guards depend on the mask, so only those are re-raised.
        /// </summary>
        public bool DataMaskAsStringHasError
        {
            get => _dataMaskAsStringHasError;
            set
            {
                if (_dataMaskAsStringHasError != value)
                {
                    _dataMaskAsStringHasError = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanWriteMaskedDataSpecific);
                    NotifyOfPropertyChange(() => CanWriteMaskedDataAny);
                }
            }
        }

        /// <summary>
        /// Holds the user's choice for the kill password area of a lock operation. Each lock
        /// property follows the same change-only notification pattern.
        /// </summary>
        public LockKillPasswordClass LockKillPassword
        {
            get => _lockKillPassword;
            set
            {
                if (_lockKillPassword != value)
                {
                    _lockKillPassword = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public LockAccessPasswordClass LockAccessPassword
        {
            get => _lockAccessPassword;
            set
            {
                if (_lockAccessPassword != value)
                {
                    _lockAccessPassword = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public LockEPCMemoryBankClass LockEPCMemoryBank
        {
            get => _lockEPCMemoryBank;
            set
            {
                if (_lockEPCMemoryBank != value)
                {
                    _lockEPCMemoryBank = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public LockTIDMemoryBankClass LockTIDMemoryBank
        {
            get => _lockTIDMemoryBank;
            set
            {
                if (_lockTIDMemoryBank != value)
                {
                    _lockTIDMemoryBank = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public LockUserMemoryBankClass LockUserMemoryBank
        {
            get => _lockUserMemoryBank;
            set
            {
                if (_lockUserMemoryBank != value)
                {
                    _lockUserMemoryBank = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        #endregion

        #region Glow state properties

        /// <summary>
        /// None of the glow state setters check for equality, so assigning the same state again
        /// still raises a notification.
        /// </summary>
        public GlowBehavior.GlowState SyncGetEPCsGlowState
        {
            get => _syncGetEPCsGlowState;
            set
            {
                _syncGetEPCsGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState ApplySelectedEPCGlowState
        {
            get => _applySelectedEPCGlowState;
            set
            {
                _applySelectedEPCGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState WriteEPCSpecificGlowState
        {
            get => _writeEPCSpecificGlowState;
            set
            {
                _writeEPCSpecificGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState WriteEPCGlowState
        {
            get => _writeEPCGlowState;
            set
            {
                _writeEPCGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState SetPasswordSpecificGlowState
        {
            get => _setPasswordSpecificGlowState;
            set
            {
                _setPasswordSpecificGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState SetKillPasswordSpecificGlowState
        {
            get => _setKillPasswordSpecificGlowState;
            set
            {
                _setKillPasswordSpecificGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState ReadDataSpecificGlowState
        {
            get => _readDataSpecificGlowState;
            set
            {
                _readDataSpecificGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState ReadDataUntilEndOfBankSpecificGlowState
        {
            get => _readDataUntilEndOfBankSpecificGlowState;
            set
            {
                _readDataUntilEndOfBankSpecificGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState WriteDataSpecificGlowState
        {
            get => _writeDataSpecificGlowState;
            set
            {
                _writeDataSpecificGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState WriteMaskedDataSpecificGlowState
        {
            get => _writeMaskedDataSpecificGlowState;
            set
            {
                _writeMaskedDataSpecificGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState ReadDataAnyGlowState
        {
            get => _readDataAnyGlowState;
            set
            {
                _readDataAnyGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState ReadDataUntilEndOfBankAnyGlowState
        {
            get => _readDataUntilEndOfBankAnyGlowState;
            set
            {
                _readDataUntilEndOfBankAnyGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState WriteDataAnyGlowState
        {
            get => _writeDataAnyGlowState;
            set
            {
                _writeDataAnyGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState WriteMaskedDataAnyGlowState
        {
            get => _writeMaskedDataAnyGlowState;
            set
            {
                _writeMaskedDataAnyGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState LockSpecificGlowState
        {
            get => _lockSpecificGlowState;
            set
            {
                _lockSpecificGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState LockAnyGlowState
        {
            get => _lockAnyGlowState;
            set
            {
                _lockAnyGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState KillSpecificGlowState
        {
            get => _killSpecificGlowState;
            set
            {
                _killSpecificGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState KillAnyGlowState
        {
            get => _killAnyGlowState;
            set
            {
                _killAnyGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        #endregion

        /// <summary>
        /// MEF supplies all four dependencies through this constructor when it builds the exported
        /// tab.
        /// </summary>
        [ImportingConstructor]
        public TabTestGen2FunctionsViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager,
            ApplicationSettings applicationSettings, IGlobalReader globalReader)
        {
            _eventAggregator = eventAggregator;
            // The subscription uses the UI thread, so message handling can touch bound properties
            // directly.
            _eventAggregator.SubscribeOnUIThread(this);

            _dialogManager = dialogManager;
            _applicationSettings = applicationSettings;

            GlobalReader = globalReader;

            DisplayName = Properties.Resources.TestGen2Functions;

            // ShowTab is computed once here from the settings.
            UpdateShowTab();
        }

        #region Actions

        /// <summary>
        /// A Caliburn action; IsBusy stays true for the whole awaited read.
        /// </summary>
        public async void SyncGetEPCs()
        {
            IsBusy = true;
            await SyncGetEPCsTask();
            IsBusy = false;
        }

        /// <summary>
        /// Copies the selected tag's EPC text into NewEPCAsString, which also rebuilds _newEPC,
        /// then marks the button OK. With no selection it does nothing, and the glow state is left
        /// as it was.
        /// </summary>
        public void ApplySelectedEPC()
        {
            if (_tag != null)
            {
                NewEPCAsString = _tag.EPCAsString;
                ApplySelectedEPCGlowState = GlowBehavior.GlowState.OK;
            }
        }

        /// <summary>
        /// Reads from any tag in the field using the read bank, address and word count fields, with
        /// IsBusy set during the await.
        /// </summary>
        public async void ReadDataAny()
        {
            IsBusy = true;
            await ReadDataAnyTask();
            IsBusy = false;
        }

        /// <summary>
        /// Like ReadDataAny, but the awaited task reads up to the end of the bank.
        /// </summary>
        public async void ReadDataUntilEndOfBankAny()
        {
            IsBusy = true;
            await SyncReadDataUntilEndOfBankAny();
            IsBusy = false;
        }

        /// <summary>
        /// Caliburn guard for WriteDataAny. It is re-queried when DataAsStringHasError changes,
        /// because that setter raises this property.
        /// </summary>
        public bool CanWriteDataAny => !_dataAsStringHasError;

        /// <summary>
        /// A dialog confirms the write to every tag before anything is sent. Any answer other than
        /// Yes returns without touching IsBusy.
        /// </summary>
        public async void WriteDataAny()
        {
            var messageBox = new WindowMessageBoxViewModel(Properties.Resources.AreYouSureToWriteDataToAllTagsInField, null,
                MessageBoxImage.Question, MessageBoxButton.YesNo, false);
            if (await _dialogManager.ShowDialogAsync<MessageBoxResult>(messageBox, (MetroWindow)null, true) == MessageBoxResult.Yes)
            {
                IsBusy = true;
                await WriteDataAsync();
                IsBusy = false;
            }
        }

        /// <summary>
        /// A masked write needs both valid data and a valid mask, so either error disables it.
        /// </summary>
        public bool CanWriteMaskedDataAny => !_dataAsStringHasError && !_dataMaskAsStringHasError;

        /// <summary>
        /// Uses the same all-tags confirmation text as WriteDataAny, then awaits the masked write
        /// with IsBusy set.
        /// </summary>
        public async void WriteMaskedDataAny()
        {
            var messageBox = new WindowMessageBoxViewModel(Properties.Resources.AreYouSureToWriteDataToAllTagsInField, null,
                MessageBoxImage.Question, MessageBoxButton.YesNo, false);
            if (await _dialogManager.ShowDialogAsync<MessageBoxResult>(messageBox, (MetroWindow)null, true) == MessageBoxResult.Yes)
            {
                IsBusy = true;
                await WriteMaskedDataAnyAsync();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Confirms before locking every tag in the field. The lock settings applied come from the
        /// Lock* properties.
        /// </summary>
        public async void LockAny()
        {
            var messageBox = new WindowMessageBoxViewModel(Properties.Resources.AreYouSureToLockAllTagsInField, null,
                MessageBoxImage.Question, MessageBoxButton.YesNo, false);
            if (await _dialogManager.ShowDialogAsync<MessageBoxResult>(messageBox, (MetroWindow)null, true) == MessageBoxResult.Yes)
            {
                IsBusy = true;
                await LockAnyTask();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Confirms before killing every tag in the field. Only a Yes answer runs the kill task.
        /// </summary>
        public async void KillAny()
        {
            var messageBox = new WindowMessageBoxViewModel(Properties.Resources.AreYouSureToKillAllTagsInField, null,
                MessageBoxImage.Question, MessageBoxButton.YesNo, false);
            if (await _dialogManager.ShowDialogAsync<MessageBoxResult>(messageBox, (MetroWindow)null, true) == MessageBoxResult.Yes)
            {
                IsBusy = true;
                await KillAnyTask();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Re-raised by the Tag setter, so the button follows the selection.
        /// </summary>
        public bool CanTagInfo => _tag != null;

        /// <summary>
        /// The null check repeats the guard so a direct call without a selection does nothing. It
        /// also narrows _tag to non-null before it is passed on.
        /// </summary>
        public async void TagInfo()
        {
            if (_tag != null)
            {
                IsBusy = true;
                await FillTagListAsync(_tag);
                IsBusy = false;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The tab is visible only while the unlock password has been entered.
        /// </summary>
        private void UpdateShowTab()
        {
            ShowTab = _applicationSettings.UnlockPasswordEntered;
        }

        #endregion
    }
}
