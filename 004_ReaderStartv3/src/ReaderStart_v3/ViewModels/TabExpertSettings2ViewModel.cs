/*
 * Backs an expert settings tab that reads and writes reader configuration through
 * ReaderFunctionsClass.ReaderFunctions: the default parameter set, copying one parameter set into
 * another, single parameters by config ID, select filter data, and the config password. Most
 * public actions set IsBusy, await a private ...Task method and clear IsBusy again. Each task
 * checks the reader error code, then the timeout flag, then the device result flag, publishes a
 * StatusDataClass message and sets the glow state of the matching button. Text properties parse
 * input in their setters and raise Can... notifications, so Caliburn guards enable buttons only
 * for valid input. Activation reads current values from a connected reader, while deactivation and
 * disconnect cancel a running copy.
 */
using Caliburn.Micro;
using Effects;
using MahApps.Metro.IconPacks;
using Microsoft.Win32;
using RRU4DotNet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Xml;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Exported through MEF as a TabViewModelClass and subscribed to Caliburn messages. Every
    /// reader call here goes through the static ReaderFunctionsClass.ReaderFunctions. The injected
    /// GlobalReader is read only for IsConnected on activation and for the serial number used in
    /// the saved file name.
    /// </summary>
    [Export(typeof(Classes.TabViewModelClass))]
    class TabExpertSettings2ViewModel : Classes.TabViewModelClass, IHandle<Caliburn.CaliburnMessageClass>
    {
        #region private fields
        /// <summary>
        /// Subscribed on the UI thread in the constructor. It publishes a status message after each
        /// reader operation and delivers disconnect and unlock messages to HandleAsync.
        /// </summary>
        private readonly IEventAggregator _eventAggregator; 
        /// <summary>
        /// Shows the result box of a parameter set copy and the exception box of the file load and
        /// save actions.
        /// </summary>
        private readonly Interfaces.IDialogManager _dialogManager;
        /// <summary>
        /// Only UnlockPasswordEntered is read, to decide whether the tab is shown.
        /// </summary>
        private readonly Globals.ApplicationSettings _applicationSettings;

        private bool _isBusy = false;
        private bool _showTab = false;

        /// <summary>
        /// Null until the reader reports its default set; while it is null,
        /// CanSetDefaultParameterSet is false.
        /// </summary>
        private Classes.ParameterSetClass _defaultParameterSet = null;
        /// <summary>
        /// Source and target both start at ParameterSet0, so their values match and
        /// CanCopyParameterSet stays false until two different sets are chosen.
        /// </summary>
        private Classes.ParameterSetClass _copyParameterSetSource = Classes.ParameterSetClass.ParameterSet0;
        private Classes.ParameterSetClass _copyParameterSetTarget = Classes.ParameterSetClass.ParameterSet0;
        /// <summary>
        /// Percentage from 0 to 100 over all reads plus writes of a copy; it is reset to 0 when a
        /// copy ends, whatever the outcome.
        /// </summary>
        private double _copyParameterSetProgress = 0;
        /// <summary>
        /// True from the start of CopyParameterSet until CopyParameterTask returns. Cancel polls
        /// it, and CanCopyParameterSet blocks a second copy while it is set.
        /// </summary>
        private bool _copyParameterSetIsBusy = false;
        /// <summary>
        /// Checked before each parameter read or write in CopyParameterTask. It is cleared at the
        /// start of every copy, so a cancel left from a previous run does not stop the new one.
        /// </summary>
        private bool _copyParameterSetCancel = false;

        private readonly CollectionViewSource _parameterByConfigIDsCollectionViewSource;
        /// <summary>
        /// One entry per tConfigId value, filled in the constructor and not changed afterwards. It
        /// is also searched to test whether typed text equals an entry's Key.
        /// </summary>
        private readonly List<Classes.ParameterByConfigIDClass> _parameterByConfigIDs = new List<Classes.ParameterByConfigIDClass>();
        /// <summary>
        /// The entry picked from the list. When it is null, the get and set actions fall back to
        /// parsing _parameterByConfigIDText.
        /// </summary>
        private Classes.ParameterByConfigIDClass _parameterByConfigID = null;
        /// <summary>
        /// The set the reader reports as active. During a copy it changes as the reader is switched
        /// between the source, target and original sets.
        /// </summary>
        private Classes.ParameterSetClass _activeParameterSet = null;

        /// <summary>
        /// Chooses hex or decimal for both parsing and showing the parameter value.
        /// </summary>
        private bool _parameterByConfigIDValueAsHex = false;
        private string _parameterByConfigIDValueAsText;
        /// <summary>
        /// Starts true, so the set action stays disabled until a value has been entered or read
        /// from the reader.
        /// </summary>
        private bool _parameterByConfigIDValueAsTextHasError = true;
        /// <summary>
        /// The value sent by SetParameterByConfigIDTask. It is written by the parse in
        /// ParameterByConfigIDValueAsText and by a successful read.
        /// </summary>
        private uint _parameterByConfigIDValue;
        private string _parameterByConfigIDText;
        /// <summary>
        /// Starts true. CanGetParameterByConfigID still holds while an entry is selected, because a
        /// selection alone is enough.
        /// </summary>
        private bool _parameterByConfigIDTextHasError = true;

        private bool _selectFilterOn = false;
        private bool _selectMaskDataAsStringHasError = false;
        private string _selectBitPointerAsString;
        private bool _selectBitPointerAsStringHasError;
        /// <summary>
        /// Parsed from SelectBitPointerAsString as hex; it becomes 0 when that text fails to parse.
        /// </summary>
        private uint _selectBitPointer;
        /// <summary>
        /// Mask length in bits as sent to the reader; its rounded-up byte count must match
        /// _selectMaskData.
        /// </summary>
        private byte _selectMaskLength;
        private string _selectMaskDataAsString = string.Empty;

        private string _configPassword = string.Empty;
        private string _newConfigPassword = string.Empty;

        /// <summary>
        /// Bytes decoded from _selectMaskDataAsString by CheckProperty; these are sent as the mask
        /// in SetSelectFilterData.
        /// </summary>
        private List<byte> _selectMaskData = new List<byte>();

        /// <summary>
        /// Each glow state gives one button OK or Error feedback after its last run; all of them
        /// start as None.
        /// </summary>
        private GlowBehavior.GlowState _defaultParameterSetGlowState = GlowBehavior.GlowState.None;
        private GlowBehavior.GlowState _setDefaultParameterSetGlowState = GlowBehavior.GlowState.None;
        private GlowBehavior.GlowState _copyParameterSetGlowState = GlowBehavior.GlowState.None;
        private GlowBehavior.GlowState _getParameterByConfigIDGlowState = GlowBehavior.GlowState.None;
        private GlowBehavior.GlowState _setParameterByConfigIDGlowState = GlowBehavior.GlowState.None;
        private GlowBehavior.GlowState _getSelectFilterDataGlowState = GlowBehavior.GlowState.None;
        private GlowBehavior.GlowState _setSelectFilterDataGlowState = GlowBehavior.GlowState.None;
        private GlowBehavior.GlowState _saveSelectFilterDataGlowState = GlowBehavior.GlowState.None;
        private GlowBehavior.GlowState _loadSelectFilterDataGlowState = GlowBehavior.GlowState.None;
        private GlowBehavior.GlowState _enterConfigPasswordGlowState = GlowBehavior.GlowState.None;
        private GlowBehavior.GlowState _setConfigPasswordGlowState = GlowBehavior.GlowState.None;

        #endregion private fields

        #region public properties
        public override string Abbreviation { get; set; } = Properties.Resources.AbbreviationExpertSettings2;
        public Globals.IGlobalReader GlobalReader { get; }
        /// <summary>
        /// The setter ignores assignments, so the shown name always comes from the resources plus a
        /// fixed " 2" suffix.
        /// </summary>
        public override string DisplayName
        {
            get => Properties.Resources.ExpertSettings + " 2";
            set { }
        }
        /// <summary>
        /// Guarded setter that notifies only on a real change. CopyParameterTask sets and clears it
        /// itself, and it clears it before its result dialog, which is earlier than the outer
        /// CopyParameterSet does.
        /// </summary>
        public override bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange(() => IsBusy);
                }
            }
        }
        /// <summary>
        /// Within this class it is set only by UpdateShowTab, from the application's unlock state.
        /// </summary>
        public override bool ShowTab
        {
            get
            {
                return _showTab;
            }
            set
            {
                if (_showTab != value)
                {
                    _showTab = value;
                    NotifyOfPropertyChange(() => ShowTab);
                }
            }
        }
        /// <summary>
        /// Also refreshes CanSetDefaultParameterSet, which depends on this value being non-null.
        /// </summary>
        public Classes.ParameterSetClass DefaultParameterSet
        {
            get { return _defaultParameterSet; }
            set
            {
                if (_defaultParameterSet != value)
                {
                    _defaultParameterSet = value;
                    NotifyOfPropertyChange(() => DefaultParameterSet);
                    NotifyOfPropertyChange(() => CanSetDefaultParameterSet);
                }
            }
        }
        /// <summary>
        /// Source and target each refresh CanCopyParameterSet, which requires both to be set and to
        /// hold different values.
        /// </summary>
        public Classes.ParameterSetClass CopyParameterSetSource
        {
            get { return _copyParameterSetSource; }
            set
            {
                if (_copyParameterSetSource != value)
                {
                    _copyParameterSetSource = value;
                    NotifyOfPropertyChange(() => CopyParameterSetSource);
                    NotifyOfPropertyChange(() => CanCopyParameterSet);
                }
            }
        }
        public Classes.ParameterSetClass CopyParameterSetTarget
        {
            get { return _copyParameterSetTarget; }
            set
            {
                if (_copyParameterSetTarget != value)
                {
                    _copyParameterSetTarget = value;
                    NotifyOfPropertyChange(() => CopyParameterSetTarget);
                    NotifyOfPropertyChange(() => CanCopyParameterSet);
                }
            }
        }
        /// <summary>
        /// Notifies on every assignment, even when the value is unchanged.
        /// </summary>
        public double CopyParameterSetProgress 
        {
            get { return _copyParameterSetProgress; }
            set 
            {
                _copyParameterSetProgress = value;
                NotifyOfPropertyChange(() => CopyParameterSetProgress);
            }
        }
        /// <summary>
        /// Sorted and grouped view over _parameterByConfigIDs, set up in the constructor.
        /// ParameterByConfigIDText empties its current item with MoveCurrentTo(null) when the text
        /// is invalid.
        /// </summary>
        public ICollectionView ParameterByConfigIDsView => _parameterByConfigIDsCollectionViewSource.View;
        /// <summary>
        /// Unguarded setter. Each assignment re-evaluates both the get and set guards, because
        /// either can be enabled by a selected entry alone.
        /// </summary>
        public Classes.ParameterByConfigIDClass ParameterByConfigID
        {
            get { return _parameterByConfigID; }
            set
            {
                _parameterByConfigID = value;
                NotifyOfPropertyChange(() => ParameterByConfigID);
                NotifyOfPropertyChange(() => CanGetParameterByConfigID);
                NotifyOfPropertyChange(() => CanSetParameterByConfigID);
            }
        }
        /// <summary>
        /// Set on activation, and by CopyParameterTask as it switches the reader between sets.
        /// </summary>
        public Classes.ParameterSetClass ActiveParameterSet
        {
            get { return _activeParameterSet; }
            set
            {
                if(_activeParameterSet != value)
                {
                    _activeParameterSet = value;
                    NotifyOfPropertyChange(() => ActiveParameterSet);
                }
            }
        }
        /// <summary>
        /// The new mode is stored before the text is rebuilt, because the text setter parses with
        /// the current mode. For example, 255 shown as "255" becomes "FF" and parses back to 255 in
        /// hex.
        /// </summary>
        public bool ParameterByConfigIDValueAsHex
        {
            get { return _parameterByConfigIDValueAsHex; }
            set
            {
                if (_parameterByConfigIDValueAsHex != value)
                {
                    _parameterByConfigIDValueAsHex = value;
                    ParameterByConfigIDValueAsText = _parameterByConfigIDValue.ToString(_parameterByConfigIDValueAsHex ? "X" : "D");
                    NotifyOfPropertyChange(() => ParameterByConfigIDValueAsHex);
                }
            }
        }
        /// <summary>
        /// Parses on every change. Hex mode accepts only hex digits, and decimal mode uses
        /// NumberStyles.None, so signs, spaces and separators fail. On failure TryParse leaves
        /// _parameterByConfigIDValue at 0 and the error flag disables the set action: "FF" fails in
        /// decimal mode but gives 255 in hex mode.
        /// </summary>
        public string ParameterByConfigIDValueAsText
        {
            get { return _parameterByConfigIDValueAsText; }
            set
            {
                if (_parameterByConfigIDValueAsText != value)
                {
                    _parameterByConfigIDValueAsText = value;
                    ParameterByConfigIDValueAsTextHasError = !uint.TryParse(_parameterByConfigIDValueAsText, _parameterByConfigIDValueAsHex ? NumberStyles.AllowHexSpecifier : NumberStyles.None, null, out _parameterByConfigIDValue);
                    NotifyOfPropertyChange(() => ParameterByConfigIDValueAsText);
                }
            }
        }
        /// <summary>
        /// Refreshes CanSetParameterByConfigID, which also needs a resolvable config ID.
        /// </summary>
        public bool ParameterByConfigIDValueAsTextHasError
        {
            get { return _parameterByConfigIDValueAsTextHasError; }
            set
            {
                if (_parameterByConfigIDValueAsTextHasError != value)
                {
                    _parameterByConfigIDValueAsTextHasError = value;
                    NotifyOfPropertyChange(() => ParameterByConfigIDValueAsTextHasError);
                    NotifyOfPropertyChange(() => CanSetParameterByConfigID);
                }
            }
        }
        /// <summary>
        /// Validates free text typed for a config ID, which is used whenever no list entry is
        /// selected.
        /// </summary>
        public string ParameterByConfigIDText
        {
            get { return _parameterByConfigIDText; }
            set
            {
                if (_parameterByConfigIDText != value)
                {
                    _parameterByConfigIDText = value;

                    // Text equal to a list entry's Key counts as valid without any parsing.
                    if (_parameterByConfigIDs.FirstOrDefault(c => c.Key == _parameterByConfigIDText) == null)
                    {
                        switch (_parameterByConfigIDText)
                        {
                            // Null text, for example from a cleared box, is an error.
                            case null:
                                ParameterByConfigIDTextHasError = true;
                                break;
                            // Hex form with a 0x prefix: "0x1A" is lowered to "0x1a", the prefix
                            // is removed and the rest parses to 26. More than eight significant
                            // hex digits overflow uint, fail and mark an error.
                            case string s when System.Text.RegularExpressions.Regex.IsMatch(s, "^0x[0-9a-f]+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase):
                                ParameterByConfigIDTextHasError = !uint.TryParse(s.ToLower().Replace("0x", null), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _);
                                break;
                            // Plain decimal digits. A value above uint.MaxValue, such as
                            // "4294967296", fails the parse and marks an error.
                            case string s when System.Text.RegularExpressions.Regex.IsMatch(s, "^[0-9]+$"):
                                ParameterByConfigIDTextHasError = !uint.TryParse(s, out _);
                                break;
                            // Any other text is an error, and the view's current item is cleared
                            // so that no entry stays selected.
                            default:
                                ParameterByConfigIDTextHasError = true;
                                ParameterByConfigIDsView.MoveCurrentTo(null);
                                break;
                        }
                    }
                    else
                    {
                        ParameterByConfigIDTextHasError = false;
                    }

                    NotifyOfPropertyChange(() => ParameterByConfigIDText);
                }
            }
        }
        /// <summary>
        /// Refreshes both guards, since get and set both accept valid text in place of a selected
        /// entry.
        /// </summary>
        public bool ParameterByConfigIDTextHasError
        {
            get { return _parameterByConfigIDTextHasError; }
            set
            {
                if (_parameterByConfigIDTextHasError != value)
                {
                    _parameterByConfigIDTextHasError = value;
                    NotifyOfPropertyChange(() => ParameterByConfigIDTextHasError);
                    NotifyOfPropertyChange(() => CanGetParameterByConfigID);
                    NotifyOfPropertyChange(() => CanSetParameterByConfigID);
                }
            }
        }

        /// <summary>
        /// Starts at SelectFilter0, so the filter guards hold from the start.
        /// </summary>
        private Classes.SelectFilterClass _selectFilter = Classes.SelectFilterClass.SelectFilter0;
        public Classes.SelectFilterClass SelectFilter
        {
            get { return _selectFilter; }
            set
            {
                if (_selectFilter != value)
                {
                    _selectFilter = value;

                    // A change of filter starts a background read of that filter's data, and the
                    // setter does not wait for it. The other select properties are overwritten
                    // when the reply arrives. The enum value is captured before Task.Run, so a
                    // later change of _selectFilter does not alter which filter is read.
                    if (_selectFilter is Classes.SelectFilterClass c)
                    {
                        Classes.EnumSelectFilter selectFilter = c.Value;

                        Task.Run(async () =>
                        {
                            IsBusy = true;

                            await GetSelectFilterDataTask((byte)selectFilter);

                            IsBusy = false;
                        });
                    }

                    NotifyOfPropertyChange(() => SelectFilter);
                }
            }
        }

        private Classes.SelectTargetClass _selectTarget = Classes.SelectTargetClass.SelectTargetS0;
        /// <summary>
        /// Target, action and memory bank each refresh CanSetSelectFilterData, which needs all of
        /// them non-null.
        /// </summary>
        public Classes.SelectTargetClass SelectTarget
        {
            get { return _selectTarget; }
            set
            {
                if (_selectTarget != value)
                {
                    _selectTarget = value;
                    NotifyOfPropertyChange(() => SelectTarget);
                    NotifyOfPropertyChange(() => CanSetSelectFilterData);
                }
            }
        }

        private Classes.SelectActionClass _selectAction = Classes.SelectActionClass.SelectAction000;
        public Classes.SelectActionClass SelectAction
        {
            get { return _selectAction; }
            set
            {
                if (_selectAction != value)
                {
                    _selectAction = value;
                    NotifyOfPropertyChange(() => SelectAction);
                    NotifyOfPropertyChange(() => CanSetSelectFilterData);
                }
            }
        }

        private Classes.MemoryBankClass _selectMemoryBank = Classes.MemoryBankClass.MemoryBankRFU;
        public Classes.MemoryBankClass SelectMemoryBank
        {
            get { return _selectMemoryBank; }
            set
            {
                if (_selectMemoryBank != value)
                {
                    _selectMemoryBank = value;
                    NotifyOfPropertyChange(() => SelectMemoryBank);
                    NotifyOfPropertyChange(() => CanSetSelectFilterData);
                }
            }
        }

        /// <summary>
        /// Sent to the reader as tOnOffFlag.on or 0, and saved to a file as 1 or 0.
        /// </summary>
        public bool SelectFilterOn
        {
            get { return _selectFilterOn; }
            set
            {
                if (_selectFilterOn != value)
                {
                    _selectFilterOn = value;
                    NotifyOfPropertyChange(() => SelectFilterOn);
                    NotifyOfPropertyChange(() => CanGetSelectFilterData);
                    NotifyOfPropertyChange(() => CanSetSelectFilterData);
                    NotifyOfPropertyChange(() => CanSaveSelectFilterData);
                }
            }
        }

        /// <summary>
        /// Always parsed as hex without a prefix: "20" gives a bit pointer of 32, and "0x20" fails.
        /// A failed parse sets the error flag and leaves _selectBitPointer at 0.
        /// </summary>
        public string SelectBitPointerAsString
        {
            get { return _selectBitPointerAsString; }
            set
            {
                if (_selectBitPointerAsString != value)
                {
                    _selectBitPointerAsString = value;
                    SelectBitPointerAsStringHasError = !uint.TryParse(_selectBitPointerAsString, NumberStyles.AllowHexSpecifier, null, out _selectBitPointer);
                    NotifyOfPropertyChange(() => SelectBitPointerAsString);
                }
            }
        }

        public bool SelectBitPointerAsStringHasError
        {
            get { return _selectBitPointerAsStringHasError; }
            set
            {
                if (_selectBitPointerAsStringHasError != value)
                {
                    _selectBitPointerAsStringHasError = value;
                    NotifyOfPropertyChange(() => SelectBitPointerAsStringHasError);
                }
            }
        }

        /// <summary>
        /// Nullable, so an emptied input box maps to 0 bits instead of being rejected. Any change
        /// re-checks the mask data against the new length.
        /// </summary>
        public byte? SelectMaskLength
        {
            get { return _selectMaskLength; }
            set
            {
                byte newValue = value == null ? (byte)0 : value.Value;

                if (_selectMaskLength != newValue)
                {
                    _selectMaskLength = newValue;
                    NotifyOfPropertyChange(() => SelectMaskLength);
                    CheckProperty(nameof(SelectMaskLength));
                }
            }
        }

        /// <summary>
        /// Each change decodes the mask again and re-checks it against the mask length.
        /// </summary>
        public string SelectMaskDataAsString
        {
            get { return _selectMaskDataAsString; }
            set
            {
                if (_selectMaskDataAsString != value)
                {
                    _selectMaskDataAsString = value;
                    NotifyOfPropertyChange(() => SelectMaskDataAsString);
                    CheckProperty(nameof(SelectMaskDataAsString));
                }
            }
        }

        /// <summary>
        /// Shared by the mask length and mask text setters; other property names do nothing.
        /// </summary>
        private void CheckProperty(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(SelectMaskDataAsString):
                case nameof(SelectMaskLength):
                    // Decodes the whole text on each call and replaces _selectMaskData, which is
                    // what SetSelectFilterData sends.
                    _selectMaskData = ReaderHelperClass.ReaderHelper.HexToByteList(_selectMaskDataAsString);
                    int selectMaskDataLength = _selectMaskData.Count;
                    // Rounds bits up to whole bytes: 12 bits need (12 + 7) / 8 = 2 bytes, 16 bits
                    // need 2 and 17 need 3. A length of 0 bits needs a mask that decodes to no
                    // bytes.
                    int selectMaskLength = (_selectMaskLength + 7) / 8;
                    // Any mismatch blocks the set action through CanSetSelectFilterData; for 12
                    // bits, a mask that decodes to one or three bytes is rejected.
                    SelectMaskDataAsStringHasError = selectMaskLength != selectMaskDataLength;
                    break;
            };
        }

        /// <summary>
        /// Private setter, so only CheckProperty decides this flag.
        /// </summary>
        public bool SelectMaskDataAsStringHasError
        {
            get { return _selectMaskDataAsStringHasError; }
            private set
            {
                if (_selectMaskDataAsStringHasError != value)
                {
                    _selectMaskDataAsStringHasError = value;
                    NotifyOfPropertyChange(() => SelectMaskDataAsStringHasError);
                    NotifyOfPropertyChange(() => CanSetSelectFilterData);
                }
            }
        }

        /// <summary>
        /// Sent to the reader by both password actions. It is cleared together with
        /// NewConfigPassword when the tab is deactivated.
        /// </summary>
        public string ConfigPassword
        {
            get { return _configPassword; }
            set
            {
                if (_configPassword != value)
                {
                    _configPassword = value;
                    NotifyOfPropertyChange(() => ConfigPassword);
                }
            }
        }

        public string NewConfigPassword
        {
            get { return _newConfigPassword; }
            set
            {
                if (_newConfigPassword != value)
                {
                    _newConfigPassword = value;
                    NotifyOfPropertyChange(() => NewConfigPassword);
                }
            }
        }

        /// <summary>
        /// Also refreshes CanCopyParameterSet, so the copy guard is false while a copy runs.
        /// </summary>
        public bool CopyParameterSetIsBusy
        {
            get { return _copyParameterSetIsBusy; }
            set
            {
                if (_copyParameterSetIsBusy != value)
                {
                    _copyParameterSetIsBusy = value;
                    NotifyOfPropertyChange(() => CopyParameterSetIsBusy);
                    NotifyOfPropertyChange(() => CanCopyParameterSet);
                }
            }
        }

        /// <summary>
        /// Set by Cancel. CopyParameterTask reads it before each step and again when it chooses its
        /// final message.
        /// </summary>
        public bool CopyParameterSetCancel
        {
            get { return _copyParameterSetCancel; }
            set
            {
                if (_copyParameterSetCancel != value)
                {
                    _copyParameterSetCancel = value;
                    NotifyOfPropertyChange(() => CopyParameterSetCancel);
                }
            }
        }

        /// <summary>
        /// Glow state setters notify on every assignment, so setting OK after an earlier OK still
        /// raises a change, unlike the guarded setters above.
        /// </summary>
        public GlowBehavior.GlowState DefaultParameterSetGlowState
        {
            get { return _defaultParameterSetGlowState; }
            set
            {
                _defaultParameterSetGlowState = value;
                NotifyOfPropertyChange(() => DefaultParameterSetGlowState);
            }
        }

        public GlowBehavior.GlowState SetDefaultParameterSetGlowState
        {
            get { return _setDefaultParameterSetGlowState; }
            set
            {
                _setDefaultParameterSetGlowState = value;
                NotifyOfPropertyChange(() => SetDefaultParameterSetGlowState);
            }
        }

        public GlowBehavior.GlowState CopyParameterSetGlowState
        {
            get { return _copyParameterSetGlowState; }
            set
            {
                _copyParameterSetGlowState = value;
                NotifyOfPropertyChange(() => CopyParameterSetGlowState);
            }
        }

        public GlowBehavior.GlowState GetParameterByConfigIDGlowState
        {
            get { return _getParameterByConfigIDGlowState; }
            set
            {
                _getParameterByConfigIDGlowState = value;
                NotifyOfPropertyChange(() => GetParameterByConfigIDGlowState);
            }
        }

        public GlowBehavior.GlowState SetParameterByConfigIDGlowState
        {
            get { return _setParameterByConfigIDGlowState; }
            set
            {
                _setParameterByConfigIDGlowState = value;
                NotifyOfPropertyChange(() => SetParameterByConfigIDGlowState);
            }
        }

        public GlowBehavior.GlowState GetSelectFilterDataGlowState
        {
            get { return _getSelectFilterDataGlowState; }
            set
            {
                _getSelectFilterDataGlowState = value;
                NotifyOfPropertyChange(() => GetSelectFilterDataGlowState);
            }
        }

        public GlowBehavior.GlowState SetSelectFilterDataGlowState
        {
            get { return _setSelectFilterDataGlowState; }
            set
            {
                _setSelectFilterDataGlowState = value;
                NotifyOfPropertyChange(() => SetSelectFilterDataGlowState);
            }
        }

        public GlowBehavior.GlowState SaveSelectFilterDataGlowState
        {
            get { return _saveSelectFilterDataGlowState; }
            set
            {
                _saveSelectFilterDataGlowState = value;
                NotifyOfPropertyChange(() => SaveSelectFilterDataGlowState);
            }
        }

        public GlowBehavior.GlowState LoadSelectFilterDataGlowState
        {
            get { return _loadSelectFilterDataGlowState; }
            set
            {
                _loadSelectFilterDataGlowState = value;
                NotifyOfPropertyChange(() => LoadSelectFilterDataGlowState);
            }
        }

        public GlowBehavior.GlowState EnterConfigPasswordGlowState
        {
            get { return _enterConfigPasswordGlowState; }
            set
            {
                _enterConfigPasswordGlowState = value;
                NotifyOfPropertyChange(() => EnterConfigPasswordGlowState);
            }
        }

        public GlowBehavior.GlowState SetConfigPasswordGlowState
        {
            get { return _setConfigPasswordGlowState; }
            set
            {
                _setConfigPasswordGlowState = value;
                NotifyOfPropertyChange(() => SetConfigPasswordGlowState);
            }
        }
        #endregion public properties

        #region public methods
        /// <summary>
        /// Builds the config ID list once from the values returned by Enum.GetValues. It wraps the
        /// list in a view sorted by each entry's Sort property and grouped by its Group property,
        /// then sets ShowTab from the current unlock state. The sort and group names are property
        /// paths resolved at runtime, so they must match property names of
        /// ParameterByConfigIDClass.
        /// </summary>
        [ImportingConstructor]
        public TabExpertSettings2ViewModel(IEventAggregator eventAggregator, Interfaces.IDialogManager dialogManager,
            Globals.ApplicationSettings applicationSettings, Globals.IGlobalReader globalReader)
        {
            _eventAggregator = eventAggregator;
            // Subscribing with SubscribeOnUIThread makes HandleAsync run on the UI thread for each
            // published CaliburnMessageClass.
            _eventAggregator.SubscribeOnUIThread(this);

            _dialogManager = dialogManager;
            _applicationSettings = applicationSettings;
            GlobalReader = globalReader;

            foreach (var configID in Enum.GetValues(typeof(tConfigId)))
            {
                _parameterByConfigIDs.Add(new Classes.ParameterByConfigIDClass((tConfigId)configID));
            }

            _parameterByConfigIDsCollectionViewSource = new CollectionViewSource()
            {
                Source = _parameterByConfigIDs
            };

            ParameterByConfigIDsView.SortDescriptions.Add(new SortDescription("Sort", ListSortDirection.Ascending));
            ParameterByConfigIDsView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

            UpdateShowTab();
        }

        /// <summary>
        /// Called from the constructor and whenever an UnlockPasswordEntered message arrives.
        /// </summary>
        private void UpdateShowTab()
        {
            ShowTab = _applicationSettings.UnlockPasswordEntered;
        }

        #region default parameter set

        /// <summary>
        /// Caliburn guard for SetDefaultParameterSet.
        /// </summary>
        public bool CanSetDefaultParameterSet => _defaultParameterSet is not null;

        /// <summary>
        /// Writes the chosen set as the default, then reads it back, so DefaultParameterSet and its
        /// glow reflect what the reader now reports.
        /// </summary>
        public async void SetDefaultParameterSet()
        {
            if (_defaultParameterSet is Classes.ParameterSetClass c)
            {
                byte parameterSet = c.Value;

                IsBusy = true;

                await SetDefaultParameterSetTask(parameterSet);
                await GetDefaultParameterSetTask();

                IsBusy = false;
            }
        }

        /// <summary>
        /// Maps the reader's set number onto ParameterSets0To7; a number outside that list leaves
        /// DefaultParameterSet null, which disables the set action. A reader error only publishes a
        /// message and leaves the glow state as it was.
        /// </summary>
        private async Task GetDefaultParameterSetTask()
        {
            var taskResultGetDefaultParameterSet = await ReaderFunctionsClass.ReaderFunctions.GetDefaultParameterSetTask();

            if(taskResultGetDefaultParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (taskResultGetDefaultParameterSet.Timeout == false)
                {
                    DefaultParameterSet = Classes.ParameterSetClass.ParameterSets0To7.SingleOrDefault(c => c.Value == taskResultGetDefaultParameterSet.ResultData.ParameterSet);
                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"GetDefaultParameterSet: " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                    DefaultParameterSetGlowState = GlowBehavior.GlowState.OK;
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"GetDefaultParameterSet: " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                    DefaultParameterSetGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"GetDefaultParameterSet: " + Helper.TranslateReaderErrorCode.Translate(taskResultGetDefaultParameterSet.ReaderErrorCode), Classes.EnumMessageType.Error));
            }
        }

        /// <summary>
        /// Makes three checks in order, as the other reader tasks here do: the reader error code,
        /// then the timeout flag, then the device's result flag. The status is Successful and the
        /// glow OK only when all three pass.
        /// </summary>
        private async Task SetDefaultParameterSetTask(byte parameterSet)
        {
            var taskResultSetDefaultParameterSet = await ReaderFunctionsClass.ReaderFunctions.SetDefaultParameterSetTask(parameterSet);

            if (taskResultSetDefaultParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (taskResultSetDefaultParameterSet.Timeout == false)
                {
                    if (taskResultSetDefaultParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"SetDefaultParameterSet({parameterSet}): " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                        SetDefaultParameterSetGlowState = GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"SetDefaultParameterSet({parameterSet}): " + Helper.TranslateResultFlag.Translate(taskResultSetDefaultParameterSet.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                        SetDefaultParameterSetGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"SetDefaultParameterSet({parameterSet}): " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                    SetDefaultParameterSetGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"SetDefaultParameterSet({parameterSet}): " + Helper.TranslateReaderErrorCode.Translate(taskResultSetDefaultParameterSet.ReaderErrorCode), Classes.EnumMessageType.Error));
                SetDefaultParameterSetGlowState = GlowBehavior.GlowState.Error;
            }
        }

        #endregion default parameter set

        #region copy parameter set

        /// <summary>
        /// True only when no copy runs and source and target are both set and differ; with source 2
        /// and target 2 it is false.
        /// </summary>
        public bool CanCopyParameterSet => !_copyParameterSetIsBusy && _copyParameterSetSource is not null && _copyParameterSetTarget is not null && _copyParameterSetSource.Value != _copyParameterSetTarget.Value;

        /// <summary>
        /// Resets the cancel flag before marking the copy busy, so a cancel left from a previous
        /// run does not end this one at its first step. CopyParameterSetIsBusy stays true for the
        /// whole CopyParameterTask, including its result dialog call.
        /// </summary>
        public async void CopyParameterSet()
        {
            if (_copyParameterSetSource is Classes.ParameterSetClass s)
            {
                byte parameterSetSource = s.Value;

                if (_copyParameterSetTarget is Classes.ParameterSetClass t)
                {
                    byte parameterSetTarget = t.Value;

                    IsBusy = true;

                    CopyParameterSetCancel = false;
                    CopyParameterSetIsBusy = true;

                    await CopyParameterTask(parameterSetSource, parameterSetTarget);

                    CopyParameterSetIsBusy = false;
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Copies each readable parameter of one set into another. It reads the active set,
        /// switches the reader to the source, reads each config ID into a dictionary, switches to
        /// the target, writes the collected values, saves the active set, then switches back to the
        /// set that was active before. A failure stops the later steps and records a message in
        /// info. The outcome is reported at the end as a dialog, a status message and the copy
        /// glow.
        /// </summary>
        private async Task CopyParameterTask(byte parameterSetSource, byte parameterSetTarget)
        {
            int currentParameter = 0;
            bool error = false;
            string info = null;

            IsBusy = true;

            var parameterDictionary = new Dictionary<tConfigId, uint>();
            Classes.ParameterSetClass currentParameterSet = null;
            // Each config ID counts once for reading and once for writing. With 40 IDs there are
            // 80 steps, and each successful step adds 1.25 percent.
            var totalParameter = 2 * Enum.GetNames(typeof(tConfigId)).Length;

            var taskResultGetActiveParameterSet = await ReaderFunctionsClass.ReaderFunctions.GetActiveParameterSetTask();

            if (taskResultGetActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (taskResultGetActiveParameterSet.Timeout == false)
                {
                    // Remembered so the reader can be returned to its original active set. If the
                    // reported number is not in ParameterSets0To7, it stays null and no switch
                    // back happens.
                    currentParameterSet = Classes.ParameterSetClass.ParameterSets0To7.FirstOrDefault(c => c.Value == taskResultGetActiveParameterSet.ResultData.ParameterSet);

                    var taskResultSetActiveParameterSet = await ReaderFunctionsClass.ReaderFunctions.SetActiveParameterSetTask(parameterSetSource);

                    if (taskResultSetActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (taskResultSetActiveParameterSet.Timeout == false)
                        {
                            if (taskResultSetActiveParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                            {
                                ActiveParameterSet = _copyParameterSetSource;

                                // TakeWhile is evaluated before each element, so a cancel or an
                                // error stops the loop before the next read rather than after all
                                // IDs.
                                foreach (tConfigId configID in Enum.GetValues(typeof(tConfigId)).Cast<tConfigId>().TakeWhile(_ => _copyParameterSetCancel == false && error == false))
                                {
                                    var taskResultGetParameterByConfigID = await ReaderFunctionsClass.ReaderFunctions.GetParameterByConfigIDTask(configID);

                                    if (taskResultGetParameterByConfigID.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                    {
                                        if (taskResultGetParameterByConfigID.Timeout == false)
                                        {
                                            if (taskResultGetParameterByConfigID.ResultData.ResultFlag == tResultFlag.NOERROR)
                                            {
                                                // Only reads with a NOERROR result flag are stored,
                                                // so IDs the reader rejects in the source set are
                                                // not written to the target.
                                                parameterDictionary.Add(configID, taskResultGetParameterByConfigID.ResultData.Value);
                                                CopyParameterSetProgress = ++currentParameter * 100.0 / totalParameter;
                                            }
                                            else
                                            {
                                                currentParameter++;
                                                CopyParameterSetProgress = ++currentParameter * 100.0 / totalParameter;
                                            }
                                        }
                                        else
                                        {
                                            error = true;
                                            // A timeout or reader error aborts the copy: error
                                            // ends the loop and skips each later step.
                                            info = $"GetParameterByConfigID({configID}): " + Properties.Resources.Timeout;
                                        }
                                    }
                                    else
                                    {
                                        error = true;
                                        info = $"GetParameterByConfigID({configID}): " + Helper.TranslateReaderErrorCode.Translate(taskResultGetParameterByConfigID.ReaderErrorCode);
                                    }
                                }

                                // Moves on to the target set only if all reads finished without a
                                // cancel or an error.
                                if (_copyParameterSetCancel == false && error == false)
                                {
                                    taskResultSetActiveParameterSet = await ReaderFunctionsClass.ReaderFunctions.SetActiveParameterSetTask(parameterSetTarget);

                                    if (taskResultSetActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                    {
                                        if (taskResultSetActiveParameterSet.Timeout == false)
                                        {
                                            if (taskResultSetActiveParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                                            {
                                                ActiveParameterSet = Classes.ParameterSetClass.ParameterSets0To7.FirstOrDefault(c => c.Value == parameterSetTarget);

                                                // Writes in the order the values were read. A
                                                // failing write stops the rest, leaving the target
                                                // partly written and not saved.
                                                foreach (var configID in parameterDictionary.TakeWhile(_ => _copyParameterSetCancel == false && error == false))
                                                {
                                                    var taskResultSetParameterByConfigID = await ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(configID.Key, configID.Value);

                                                    if (taskResultSetParameterByConfigID.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                                    {
                                                        if (taskResultSetParameterByConfigID.Timeout == false)
                                                        {
                                                            if (taskResultSetParameterByConfigID.ResultData.ResultFlag == tResultFlag.NOERROR)
                                                            {
                                                                CopyParameterSetProgress = ++currentParameter * 100.0 / totalParameter;
                                                            }
                                                            else
                                                            {
                                                                error = true;
                                                                info = $"SetParameterByConfigID({configID.Key}, {configID.Value}): " + Helper.TranslateResultFlag.Translate(taskResultSetParameterByConfigID.ResultData.ResultFlag);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            error = true;
                                                            info = $"SetParameterByConfigID({configID.Key}, {configID.Value}): " + Properties.Resources.Timeout;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        error = true;
                                                        info = $"SetParameterByConfigID({configID.Key}, {configID.Value}): " + Helper.TranslateReaderErrorCode.Translate(taskResultSetParameterByConfigID.ReaderErrorCode);
                                                    }
                                                }

                                                // The set is saved only after all writes succeed.
                                                // The switch back to the original set follows
                                                // whether or not the save succeeded.
                                                if (_copyParameterSetCancel == false && error == false)
                                                {
                                                    var taskResultSaveActiveParameterSet = await ReaderFunctionsClass.ReaderFunctions.SaveActiveParameterSetTask();

                                                    if (taskResultSaveActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                                    {
                                                        if (taskResultSaveActiveParameterSet.Timeout == false)
                                                        {
                                                            if (taskResultSaveActiveParameterSet.ResultData.ResultFlag != tResultFlag.NOERROR)
                                                            {
                                                                error = true;
                                                                info = $"SaveActiveParameterSet: " + Helper.TranslateResultFlag.Translate(taskResultSaveActiveParameterSet.ResultData.ResultFlag);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            error = true;
                                                            info = $"SaveActiveParameterSet: " + Properties.Resources.Timeout;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        error = true;
                                                        info = $"SaveActiveParameterSet: " + Helper.TranslateReaderErrorCode.Translate(taskResultSaveActiveParameterSet.ReaderErrorCode);
                                                    }

                                                    // On success ActiveParameterSet becomes the original
                                                    // set again, so the restore check at the end does
                                                    // nothing.
                                                    if (currentParameterSet is not null)
                                                    {
                                                        taskResultSetActiveParameterSet = await ReaderFunctionsClass.ReaderFunctions.SetActiveParameterSetTask(currentParameterSet.Value);

                                                        if (taskResultSetActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                                        {
                                                            if (taskResultSetActiveParameterSet.Timeout == false)
                                                            {
                                                                if (taskResultSetActiveParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                                                                {
                                                                    ActiveParameterSet = currentParameterSet;
                                                                }
                                                                else
                                                                {
                                                                    error = true;
                                                                    info = $"SetActiveParameterSet({currentParameterSet.Value}): " + Helper.TranslateResultFlag.Translate(taskResultSetActiveParameterSet.ResultData.ResultFlag);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                error = true;
                                                                info = $"SetActiveParameterSet({currentParameterSet.Value}): " + Properties.Resources.Timeout;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            error = true;
                                                            info = $"SetActiveParameterSet({currentParameterSet.Value}): " + Helper.TranslateReaderErrorCode.Translate(taskResultSetActiveParameterSet.ReaderErrorCode);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                error = true;
                                                info = $"SetActiveParameterSet({parameterSetTarget}): " + Helper.TranslateResultFlag.Translate(taskResultSetActiveParameterSet.ResultData.ResultFlag);
                                            }
                                        }
                                        else
                                        {
                                            error = true;
                                            info = $"SetActiveParameterSet({parameterSetTarget}): " + Properties.Resources.Timeout;
                                        }
                                    }
                                    else
                                    {
                                        error = true;
                                        info = $"SetActiveParameterSet({parameterSetTarget}): " + Helper.TranslateReaderErrorCode.Translate(taskResultSetActiveParameterSet.ReaderErrorCode);
                                    }
                                }
                            }
                            else
                            {
                                error = true;
                                info = $"SetActiveParameterSet({parameterSetSource}): " + Helper.TranslateResultFlag.Translate(taskResultSetActiveParameterSet.ResultData.ResultFlag);
                            }
                        }
                        else
                        {
                            error = true;
                            info = $"SetActiveParameterSet({parameterSetSource}): " + Properties.Resources.Timeout;
                        }
                    }
                    else
                    {
                        error = true;
                        info = $"SetActiveParameterSet({parameterSetSource}): " + Helper.TranslateReaderErrorCode.Translate(taskResultSetActiveParameterSet.ReaderErrorCode);
                    }
                }
                else
                {
                    error = true;
                    info = $"GetActiveParameterSet: " + Properties.Resources.Timeout;
                }
            }
            else
            {
                error = true;
                info = $"GetActiveParameterSet: " + Helper.TranslateReaderErrorCode.Translate(taskResultGetActiveParameterSet.ReaderErrorCode);
            }

            // Handles each path that left the reader on another set, such as a cancel, a failed
            // read or write, or a failed switch back; a null ActiveParameterSet also counts as
            // different. This restore does not change error or info, and its own failure is not
            // reported.
            if (currentParameterSet is not null && ActiveParameterSet?.Value != currentParameterSet.Value)
            {
                var taskResultRestoreActiveParameterSet = await ReaderFunctionsClass.ReaderFunctions.SetActiveParameterSetTask(currentParameterSet.Value);

                if (taskResultRestoreActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR && taskResultRestoreActiveParameterSet.Timeout == false && taskResultRestoreActiveParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                {
                    ActiveParameterSet = currentParameterSet;
                }
            }

            // IsBusy is cleared before the result dialog is awaited, while CopyParameterSetIsBusy
            // stays true until this task returns.
            CopyParameterSetProgress = 0;
            IsBusy = false;

            // A cancel takes precedence: a copy that was cancelled reports the cancel even if an
            // error was also recorded.
            if (_copyParameterSetCancel == true)
            {
                await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Properties.Resources.CopyParameterSet + ": " + Properties.Resources.CanceledByUser, null, MessageBoxImage.Error, MessageBoxButton.OK, false));
                await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(Properties.Resources.CopyParameterSet + ": " + Properties.Resources.CanceledByUser, Classes.EnumMessageType.Info));
                CopyParameterSetGlowState = GlowBehavior.GlowState.Error;
            }
            else if (error == true)
            {
                await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(info, null, MessageBoxImage.Error, MessageBoxButton.OK, false));
                await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(Properties.Resources.CopyParameterSet + ": " + info, Classes.EnumMessageType.Error));
                CopyParameterSetGlowState = GlowBehavior.GlowState.Error;
            }
            else
            {
                await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(Properties.Resources.CopyParameterSet + ": " + Properties.Resources.Successful));
                await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(Properties.Resources.CopyParameterSet + ": " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                CopyParameterSetGlowState = GlowBehavior.GlowState.OK;
            }
        }

        #endregion copy parameter set

        #region GetParameter SetParameter

        /// <summary>
        /// A valid typed text or a selected entry is enough, since either one resolves a config ID.
        /// </summary>
        public bool CanGetParameterByConfigID => _parameterByConfigIDTextHasError == false || _parameterByConfigID != null;

        public async void GetParameterByConfigID()
        {
            IsBusy = true;

            await GetParameterByConfigIDTask();

            IsBusy = false;
        }

        /// <summary>
        /// Resolves the config ID from the selected entry first, then from the typed text. It reads
        /// that ID's value into the value text in the current hex or decimal mode.
        /// </summary>
        private async Task GetParameterByConfigIDTask()
        {
            bool asHex = false;
            tConfigId? configId = null;

            if (_parameterByConfigID is Classes.ParameterByConfigIDClass c)
            {
                configId = c.Value;
            }
            else
            {
                switch (_parameterByConfigIDText)
                {
                    // Null or empty text leaves configId null, which ends in an error glow without
                    // a status message.
                    case string s when s?.Length > 0:

                        switch (_parameterByConfigIDText)
                        {
                            // Hex text sets asHex, so an ID without a name is echoed in hex in the
                            // status text.
                            case string s2 when System.Text.RegularExpressions.Regex.IsMatch(s2, "^0x[0-9a-f]+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase):
                                if (uint.TryParse(s2.ToLower().Replace("0x", null), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint configID1))
                                {
                                    // The cast accepts any uint, so numbers that are not named
                                    // tConfigId values are still sent to the reader.
                                    configId = (tConfigId)configID1;
                                    asHex = true;
                                }
                                break;
                            case string s3 when System.Text.RegularExpressions.Regex.IsMatch(s3, "^[0-9]+$") && uint.TryParse(s3, out uint configID2):
                                configId = (tConfigId)configID2;
                                break;
                        }

                        break;
                }
            }

            if (configId is tConfigId configID)
            {
                string statusText;

                // Named IDs are shown by name and others as a number. For example, typed "0x1A"
                // gives GetParameterByConfigID(0x0000001A), and typed "26" gives
                // GetParameterByConfigID(26) when 26 is not a named value.
                if (Enum.IsDefined(typeof(tConfigId), configID))
                {
                    statusText = $"GetParameterByConfigID({configID})";
                }
                else
                {
                    statusText = $"GetParameterByConfigID(" + (asHex ? $"0x{(uint)configID:X8}" : $"{(uint)configID}") + ")";
                }

                var taskResultGetParameterByConfigID = await ReaderFunctionsClass.ReaderFunctions.GetParameterByConfigIDTask(configID);

                if (taskResultGetParameterByConfigID.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (taskResultGetParameterByConfigID.Timeout == false)
                    {
                        if (taskResultGetParameterByConfigID.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            // The field is set first and the text is rebuilt from it. The text
                            // setter then parses it back to the same number and clears the value
                            // error.
                            _parameterByConfigIDValue = taskResultGetParameterByConfigID.ResultData.Value;
                            ParameterByConfigIDValueAsText = _parameterByConfigIDValue.ToString(_parameterByConfigIDValueAsHex ? "X" : "D");
                            await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(statusText + ": " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                            GetParameterByConfigIDGlowState = GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(statusText + ": " + Helper.TranslateResultFlag.Translate(taskResultGetParameterByConfigID.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                            GetParameterByConfigIDGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(statusText + ": " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                        GetParameterByConfigIDGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(statusText + ": " + Helper.TranslateReaderErrorCode.Translate(taskResultGetParameterByConfigID.ReaderErrorCode), Classes.EnumMessageType.Error));
                    GetParameterByConfigIDGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                GetParameterByConfigIDGlowState = GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Needs a resolvable config ID and a value text that parsed without error.
        /// </summary>
        public bool CanSetParameterByConfigID => (_parameterByConfigIDTextHasError == false || _parameterByConfigID != null) && _parameterByConfigIDValueAsTextHasError == false;

        /// <summary>
        /// Writes the ID, then reads the same ID back, so the value box shows what the reader
        /// stored.
        /// </summary>
        public async void SetParameterByConfigID()
        {
            IsBusy = true;

            await SetParameterByConfigIDTask();
            await GetParameterByConfigIDTask();

            IsBusy = false;
        }

        /// <summary>
        /// Resolves the config ID the same way as GetParameterByConfigIDTask and sends
        /// _parameterByConfigIDValue. After a successful write the active parameter set is saved. A
        /// failed save is only reported and does not change the set glow, which is already OK.
        /// </summary>
        private async Task SetParameterByConfigIDTask()
        {
            bool asHex = false;
            tConfigId? configId = null;

            if (_parameterByConfigID is Classes.ParameterByConfigIDClass c)
            {
                configId = c.Value;
            }
            else
            {
                switch (_parameterByConfigIDText)
                {
                    case string s when s?.Length > 0:

                        switch (_parameterByConfigIDText)
                        {
                            case string s2 when System.Text.RegularExpressions.Regex.IsMatch(s2, "^0x[0-9a-f]+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase):
                                if (uint.TryParse(s2.ToLower().Replace("0x", null), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint configID1))
                                {
                                    configId = (tConfigId)configID1;
                                    asHex = true;
                                }
                                break;
                            case string s3 when System.Text.RegularExpressions.Regex.IsMatch(s3, "^[0-9]+$") && uint.TryParse(s3, out uint configID2):
                                configId = (tConfigId)configID2;
                                break;
                        }

                        break;
                }
            }

            // If no config ID resolves, nothing is sent and neither a status message nor a glow is
            // set.
            if (configId is tConfigId configID)
            {
                string statusText;

                if (Enum.IsDefined(typeof(tConfigId), configID))
                {
                    // The value is echoed in the current mode: 255 appears as 0xFF in hex mode and
                    // as 255 in decimal mode.
                    statusText = $"SetParameterByConfigID({configID}, " + (_parameterByConfigIDValueAsHex ? $"0x{_parameterByConfigIDValue:X}" : $"{_parameterByConfigIDValue}") + ")";
                }
                else
                {
                    statusText = $"SetParameterByConfigID(" + (asHex ? $"0x{(uint)configID:X8}" : $"{(uint)configID}") + ", " + (_parameterByConfigIDValueAsHex ? $"0x{_parameterByConfigIDValue:X}" : $"{_parameterByConfigIDValue}") + ")";
                }

                var taskResultSetParameterByConfigID = await ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(configID, _parameterByConfigIDValue);

                if (taskResultSetParameterByConfigID.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (taskResultSetParameterByConfigID.Timeout == false)
                    {
                        if (taskResultSetParameterByConfigID.ResultData.ResultFlag == tResultFlag.NOERROR)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(statusText + ": " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                            SetParameterByConfigIDGlowState = GlowBehavior.GlowState.OK;

                            var taskResultSaveActiveParameterSet = await ReaderFunctionsClass.ReaderFunctions.SaveActiveParameterSetTask();

                            if (taskResultSaveActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
                            {
                                if (taskResultSaveActiveParameterSet.Timeout == false)
                                {
                                    if (taskResultSaveActiveParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SaveActiveParameterSet: " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                                    }
                                    else
                                    {
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SaveActiveParameterSet: " + Helper.TranslateResultFlag.Translate(taskResultSaveActiveParameterSet.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                                    }
                                }
                                else
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SaveActiveParameterSet: " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SaveActiveParameterSet: " + Helper.TranslateReaderErrorCode.Translate(taskResultSaveActiveParameterSet.ReaderErrorCode), Classes.EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(statusText + ": " + Helper.TranslateResultFlag.Translate(taskResultSetParameterByConfigID.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                            SetParameterByConfigIDGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(statusText + ": " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                        SetParameterByConfigIDGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(statusText + ": " + Helper.TranslateReaderErrorCode.Translate(taskResultSetParameterByConfigID.ReaderErrorCode), Classes.EnumMessageType.Error));
                    SetParameterByConfigIDGlowState = GlowBehavior.GlowState.Error;
                }
            }
        }

        #endregion GetParameter SetParameter

        #region GetSelectFilterData SetSelectFilterData SaveSelectFilterData LoadSelectFilterData

        /// <summary>
        /// Needs only a selected filter.
        /// </summary>
        public bool CanGetSelectFilterData => _selectFilter is not null;

        public async void GetSelectFilterData()
        {
            if (_selectFilter is Classes.SelectFilterClass c)
            {
                Classes.EnumSelectFilter selectFilter = c.Value;

                IsBusy = true;

                await GetSelectFilterDataTask((byte)selectFilter);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Copies a successful reply into the select properties through their setters, so
        /// validation and guard notifications run just as they do for user input.
        /// </summary>
        private async Task GetSelectFilterDataTask(byte selectFilter)
        {
            var taskResultGetSelectFilterData = await ReaderFunctionsClass.ReaderFunctions.GetSelectFilterDataTask(selectFilter);

            if (taskResultGetSelectFilterData.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (taskResultGetSelectFilterData.Timeout == false)
                {
                    if (taskResultGetSelectFilterData.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        // Memory banks are matched by byte value across the two enum types. An
                        // unknown bank leaves SelectMemoryBank null, which disables the set
                        // action.
                        SelectMemoryBank = Classes.MemoryBankClass.MemoryBanks.FirstOrDefault(c => (byte)c.Value == (byte)taskResultGetSelectFilterData.ResultData.TagMemoryBank);

                        SelectFilterOn = taskResultGetSelectFilterData.ResultData.OnOffFlag == tOnOffFlag.on;

                        // The length is set before the mask text. CheckProperty runs after each,
                        // so the error flag is final only once the mask text has been assigned.
                        SelectMaskLength = taskResultGetSelectFilterData.ResultData.MaskBitLength;
                        
                        // Cleared first, so a filter with zero mask bits shows an empty mask
                        // instead of the previous filter's mask.
                        SelectMaskDataAsString = string.Empty;

                        if (taskResultGetSelectFilterData.ResultData.MaskBitLength != 0)
                        {
                            SelectMaskDataAsString = ReaderHelperClass.ReaderHelper.ByteListToHex(taskResultGetSelectFilterData.ResultData.MaskData.ToList());
                        }

                        // Action and target are matched by integer value; unmatched values become
                        // null and disable the set action.
                        SelectAction = Classes.SelectActionClass.SelectActions.FirstOrDefault(c => (int)c.Value == taskResultGetSelectFilterData.ResultData.Action);

                        SelectTarget = Classes.SelectTargetClass.SelectTargets.FirstOrDefault(c => (int)c.Value == taskResultGetSelectFilterData.ResultData.Target);

                        RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructGetSelectFilterData data = taskResultGetSelectFilterData.ResultData;

                        // Formatted as hex because SelectBitPointerAsString parses hex, so 32
                        // round-trips as "20".
                        SelectBitPointerAsString = data.BitPointer.ToString("X");

                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"GetSelectFilterData({selectFilter}): " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                        GetSelectFilterDataGlowState = GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"GetSelectFilterData({selectFilter}): " + Helper.TranslateResultFlag.Translate((taskResultGetSelectFilterData.ResultData.ResultFlag)), Classes.EnumMessageType.Error));
                        GetSelectFilterDataGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"GetSelectFilterData({selectFilter}): " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                    GetSelectFilterDataGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"GetSelectFilterData({selectFilter}): " + Helper.TranslateReaderErrorCode.Translate(taskResultGetSelectFilterData.ReaderErrorCode), Classes.EnumMessageType.Error));
                GetSelectFilterDataGlowState = GlowBehavior.GlowState.Error;
            }
        }
        /// <summary>
        /// Requires filter, target, action and memory bank to be set and the mask to match its bit
        /// length.
        /// </summary>
        public bool CanSetSelectFilterData => _selectFilter is not null && _selectTarget is not null && _selectAction is not null && _selectMemoryBank is not null && _selectMaskDataAsStringHasError == false;

        /// <summary>
        /// Sends the current select settings, then reads the same filter back, so the view shows
        /// what the reader accepted.
        /// </summary>
        public async void SetSelectFilterData()
        {
            if (_selectFilter is Classes.SelectFilterClass s)
            {
                Classes.EnumSelectFilter selectFilter = s.Value;

                if (_selectTarget is Classes.SelectTargetClass t)
                {
                    Classes.EnumSelectTarget selectTarget = t.Value;

                    if (_selectAction is Classes.SelectActionClass a)
                    {
                        Classes.EnumSelectAction selectAction = a.Value;

                        if (_selectMemoryBank is Classes.MemoryBankClass m)
                        {
                            Classes.EnumMemoryBank memoryBank = m.Value;

                            IsBusy = true;

                            // A filter that is off is sent as tOnOffFlag value 0. The enums are
                            // narrowed to byte, and the memory bank enum is converted to the
                            // reader's tTagMemoryBank by value.
                            await SetSelectFilterDataTask((byte)selectFilter, _selectFilterOn ? tOnOffFlag.on : 0, (byte)selectTarget, (byte)selectAction, (tTagMemoryBank)memoryBank, _selectBitPointer, _selectMaskLength, _selectMaskData.ToArray());
                            await GetSelectFilterDataTask((byte)selectFilter);

                            IsBusy = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After a successful set the active parameter set is saved. As with the parameter write,
        /// save failures are reported but leave the set glow OK.
        /// </summary>
        private async Task SetSelectFilterDataTask(byte filter, tOnOffFlag onOff, byte target, byte action, tTagMemoryBank memoryBank, uint bitPointer, byte maskLength, byte[] maskData)
        {
            var taskResultSetSelectFilterData = await ReaderFunctionsClass.ReaderFunctions.SetSelectFilterDataTask(filter, onOff, target, action, memoryBank, bitPointer, maskLength, maskData);

            if (taskResultSetSelectFilterData.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (taskResultSetSelectFilterData.Timeout == false)
                {
                    if (taskResultSetSelectFilterData.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"SetSelectFilterData({filter}): " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                        SetSelectFilterDataGlowState = GlowBehavior.GlowState.OK;

                        var taskResultSaveActiveParameterSet = await ReaderFunctionsClass.ReaderFunctions.SaveActiveParameterSetTask();

                        if (taskResultSaveActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (taskResultSaveActiveParameterSet.Timeout == false)
                            {
                                if (taskResultSaveActiveParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SaveActiveParameterSet: " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                                }
                                else
                                {
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SaveActiveParameterSet: " + Helper.TranslateResultFlag.Translate(taskResultSaveActiveParameterSet.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                                }
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SaveActiveParameterSet: " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SaveActiveParameterSet: " + Helper.TranslateReaderErrorCode.Translate(taskResultSaveActiveParameterSet.ReaderErrorCode), Classes.EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"SetSelectFilterData({filter}): " + Helper.TranslateResultFlag.Translate(taskResultSetSelectFilterData.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                        SetSelectFilterDataGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"SetSelectFilterData({filter}): " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                    SetSelectFilterDataGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass($"SetSelectFilterData({filter}): " + Helper.TranslateReaderErrorCode.Translate(taskResultSetSelectFilterData.ReaderErrorCode), Classes.EnumMessageType.Error));
                SetSelectFilterDataGlowState = GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Needs only a selected filter; target, action and bank are checked inside
        /// SaveSelectFilterData.
        /// </summary>
        public bool CanSaveSelectFilterData => _selectFilter is not null;

        /// <summary>
        /// Writes the current select settings to an XML file the user picks. Nothing is read from
        /// the reader, so the values now shown in the tab are what get stored.
        /// </summary>
        public async void SaveSelectFilterData()
        {
            if (_selectFilter is Classes.SelectFilterClass s)
            {
                Classes.EnumSelectFilter selectFilter = s.Value;

                if (_selectTarget is Classes.SelectTargetClass t)
                {
                    Classes.EnumSelectTarget selectTarget = t.Value;

                    if (_selectAction is Classes.SelectActionClass a)
                    {
                        Classes.EnumSelectAction selectAction = a.Value;

                        if (_selectMemoryBank is Classes.MemoryBankClass m)
                        {
                            Classes.EnumMemoryBank selectMemoryBank = m.Value;

                            // The default name is the reader serial number, or "Reader" when it is
                            // blank, followed by the filter number; with a blank serial and filter
                            // 3 it is Reader_SelectFilter3.
                            string fileName = string.Format("{0}_SelectFilter{1}", string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? "Reader" : GlobalReader.ReaderSerialNumber, (byte)selectFilter).ReplaceInvalidChars('_');

                            var d = new SaveFileDialog()
                            {
                                FileName = fileName,
                                Filter = "XML|*.xml"
                            };

                            if (d.ShowDialog(Application.Current.MainWindow) == true)
                            {
                                IsBusy = true;

                                try
                                {
                                    // The layout written here is what LoadSelectFilterData reads:
                                    // numeric enum values, On as 1 or 0, and BitPointer and
                                    // SelectMask as hex text marked with a Format attribute of
                                    // Hex.
                                    using (var writer = XmlWriter.Create(d.FileName, App.XmlWriterSettingsUser))
                                    {
                                        await writer.WriteStartElementAsync(null, "SelectFilterConfiguration", null);

                                        await writer.WriteElementStringAsync(null, "SelectFilter", null, ((int)selectFilter).ToString());
                                        await writer.WriteElementStringAsync(null, "Target", null, ((int)selectTarget).ToString());
                                        await writer.WriteElementStringAsync(null, "Action", null, ((int)selectAction).ToString());
                                        // The memory bank is written as its byte value and the
                                        // others as int; all of them are read back through
                                        // Enum.TryParse.
                                        await writer.WriteElementStringAsync(null, "MemoryBank", null, ((byte)selectMemoryBank).ToString());
                                        await writer.WriteElementStringAsync(null, "On", null, (_selectFilterOn ? 1 : 0).ToString());

                                        await writer.WriteStartElementAsync(null, "BitPointer", null);
                                        await writer.WriteAttributeStringAsync(null, "Format", null, "Hex");
                                        await writer.WriteStringAsync(_selectBitPointer.ToString("X"));
                                        await writer.WriteEndElementAsync();

                                        // Invariant culture keeps the mask length a plain number
                                        // whatever the user's locale.
                                        await writer.WriteElementStringAsync(null, "SelectMaskLength", null, _selectMaskLength.ToString(CultureInfo.InvariantCulture));

                                        await writer.WriteStartElementAsync(null, "SelectMask", null);
                                        await writer.WriteAttributeStringAsync(null, "Format", null, "Hex");
                                        // The mask text is saved exactly as typed, not re-encoded
                                        // from _selectMaskData.
                                        await writer.WriteStringAsync(_selectMaskDataAsString);
                                        await writer.WriteEndElementAsync();

                                        await writer.WriteEndElementAsync();

                                        await writer.FlushAsync();
                                    }

                                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(Properties.Resources.SaveSelectFilterDataToFile + ": " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                                    SaveSelectFilterDataGlowState = GlowBehavior.GlowState.OK;
                                }
                                catch (Exception ex)
                                {
                                    // IsBusy is cleared before the exception dialog is awaited.
                                    IsBusy = false;
                                    await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(ex));
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(ex.Message, Classes.EnumMessageType.Error));
                                    SaveSelectFilterDataGlowState = GlowBehavior.GlowState.Error;
                                }

                                IsBusy = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the select properties from a file written by SaveSelectFilterData; nothing is sent
        /// to the reader. Each element is optional, and a missing, empty or unparsable element
        /// keeps the current value.
        /// </summary>
        public async void LoadSelectFilterData()
        {
            var d = new OpenFileDialog()
            {
                Filter = "XML|*.xml"
            };

            if (d.ShowDialog(Application.Current.MainWindow) == true)
            {
                IsBusy = true;

                try
                {
                    var xmlDocument = new XmlDocument();
                    // With no resolver, external references in the file are not fetched while it
                    // loads.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.Load(d.FileName);

                    // Matches only a root element of this name; any other root reports
                    // NoValidFile.
                    var nodeSelectFilterConfiguration = xmlDocument.SelectSingleNode("SelectFilterConfiguration");

                    if (nodeSelectFilterConfiguration != null)
                    {
                        XmlNode node;

                        #region SelectFilter

                        node = nodeSelectFilterConfiguration.SelectSingleNode("SelectFilter");

                        if (node != null)
                        {
                            switch (node.InnerText)
                            {
                                case string s5 when s5?.Length > 0:

                                    // Enum.TryParse accepts both names and numbers, so the saved
                                    // number parses back. This value is not passed through
                                    // IsDefined, so a number matching no filter makes
                                    // FirstOrDefault give null.
                                    if (Enum.TryParse(s5, out Classes.EnumSelectFilter selectFilter))
                                    {
                                        // Assigned to the field rather than the property, so the
                                        // setter's background read from the reader does not start
                                        // and overwrite the values being loaded; only the change
                                        // notification is raised.
                                        _selectFilter = Classes.SelectFilterClass.SelectFilters.FirstOrDefault(d => d.Value == selectFilter);

                                        NotifyOfPropertyChange(() => SelectFilter);
                                    }

                                    break;
                            }
                        }

                        #endregion SelectFilter

                        #region Target

                        node = nodeSelectFilterConfiguration.SelectSingleNode("Target");

                        if (node != null)
                        {
                            switch (node.InnerText)
                            {
                                case string s5 when s5?.Length > 0:

                                    // IsDefined rejects numbers that parse but match no defined
                                    // value, such as 99 when no target has that value.
                                    if (Enum.TryParse(s5, out Classes.EnumSelectTarget selectTarget) && Enum.IsDefined(typeof(Classes.EnumSelectTarget), selectTarget))
                                    {
                                        SelectTarget = Classes.SelectTargetClass.SelectTargets.FirstOrDefault(d => d.Value == selectTarget);
                                    }

                                    break;
                            }
                        }

                        #endregion Target

                        #region Action

                        node = nodeSelectFilterConfiguration.SelectSingleNode("Action");

                        if (node != null)
                        {
                            switch (node.InnerText)
                            {
                                case string s5 when s5?.Length > 0:

                                    if (Enum.TryParse(s5, out Classes.EnumSelectAction selectAction) && Enum.IsDefined(typeof(Classes.EnumSelectAction), selectAction))
                                    {
                                        SelectAction = Classes.SelectActionClass.SelectActions.FirstOrDefault(d => d.Value == selectAction);
                                    }

                                    break;
                            }
                        }

                        #endregion Action

                        #region MemoryBank

                        node = nodeSelectFilterConfiguration.SelectSingleNode("MemoryBank");

                        if (node != null)
                        {
                            switch (node.InnerText)
                            {
                                case string s5 when s5?.Length > 0:

                                    if (Enum.TryParse(s5, out Classes.EnumMemoryBank selectMemoryBank) && Enum.IsDefined(typeof(Classes.EnumMemoryBank), selectMemoryBank))
                                    {
                                        SelectMemoryBank = Classes.MemoryBankClass.MemoryBanks.FirstOrDefault(d => d.Value == selectMemoryBank);
                                    }

                                    break;
                            }
                        }

                        #endregion MemoryBank

                        #region On

                        node = nodeSelectFilterConfiguration.SelectSingleNode("On");

                        if (node != null)
                        {
                            switch (node.InnerText)
                            {
                                case string s5 when s5?.Length > 0:

                                    // Accepts true or false as well as the 1 or 0 written by
                                    // SaveSelectFilterData; anything else is ignored.
                                    if (bool.TryParse(s5, out bool selectFilterOn))
                                    {
                                        SelectFilterOn = selectFilterOn;
                                    }
                                    else if (s5 == "1" || s5 == "0")
                                    {
                                        SelectFilterOn = s5 == "1";
                                    }

                                    break;
                            }
                        }

                        #endregion On

                        #region BitPointer

                        node = nodeSelectFilterConfiguration.SelectSingleNode("BitPointer");

                        if (node != null)
                        {
                            switch (node.InnerText)
                            {
                                case string s when s?.Length > 0:

                                    var nodeBitPointerFormat = NumberStyles.Integer;

                                    // Hex is used only when Format is exactly "Hex"; otherwise
                                    // NumberStyles.Integer applies. So "20" means 32 with the
                                    // attribute and 20 without it.
                                    if (node.Attributes?["Format"]?.Value == "Hex")
                                    {
                                        nodeBitPointerFormat = NumberStyles.AllowHexSpecifier;
                                    };

                                    if (uint.TryParse(s, nodeBitPointerFormat, CultureInfo.InvariantCulture, out uint bitPointer))
                                    {
                                        // Formatted back to hex for the text setter, which always
                                        // parses hex.
                                        SelectBitPointerAsString = bitPointer.ToString("X");
                                    }

                                    break;
                            }
                        }

                        #endregion BitPointer

                        #region SelectMaskLength

                        node = nodeSelectFilterConfiguration.SelectSingleNode("SelectMaskLength");

                        if (node != null)
                        {
                            switch (node.InnerText)
                            {
                                case string s when s?.Length > 0:

                                    var nodeSelectMaskLengthFormat = NumberStyles.Integer;

                                    if (node.Attributes?["Format"]?.Value == "Hex")
                                    {
                                        nodeSelectMaskLengthFormat = NumberStyles.AllowHexSpecifier;
                                    };

                                    // byte.TryParse rejects lengths above 255, which keeps the
                                    // current length.
                                    if (byte.TryParse(s, nodeSelectMaskLengthFormat, CultureInfo.InvariantCulture, out byte selectMaskLength))
                                    {
                                        SelectMaskLength = selectMaskLength;
                                    }

                                    break;
                            }
                        }

                        #endregion SelectMaskLength

                        #region SelectMask

                        node = nodeSelectFilterConfiguration.SelectSingleNode("SelectMask");

                        if (node != null)
                        {
                            switch (node.InnerText)
                            {
                                // Only text matching HexStringRegex is accepted. It is set after
                                // the length, so the final CheckProperty compares the loaded mask
                                // with the loaded length.
                                case string s when s?.Length > 0 && ReaderHelperClass.ReaderHelper.HexStringRegex.IsMatch(s):

                                    SelectMaskDataAsString = s;

                                    break;
                            }
                        }

                        #endregion SelectMask

                        // Success is reported once the root element was found, even if some
                        // elements were skipped.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(Properties.Resources.LoadSelectFilterDataFromFile + ": " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                        LoadSelectFilterDataGlowState = GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(Properties.Resources.LoadSelectFilterDataFromFile + ": " + Properties.Resources.NoValidFile, Classes.EnumMessageType.Error));
                    }
                }
                catch (Exception ex)
                {                    
                    // Covers an unreadable or malformed file; IsBusy is cleared before the
                    // exception dialog is awaited.
                    IsBusy = false;
                    await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(ex));
                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass(ex.Message, Classes.EnumMessageType.Error));
                    LoadSelectFilterDataGlowState = GlowBehavior.GlowState.Error;
                }

                IsBusy = false;
            }
        }

        #endregion GetSelectFilterData SetSelectFilterData SaveSelectFilterData LoadSelectFilterData

        #region EnterConfigPassword SetConfigPassword

        /// <summary>
        /// Sends the typed config password to the reader.
        /// </summary>
        public async void EnterConfigPassword()
        {
            IsBusy = true;

            await EnterConfigPasswordTask(_configPassword);

            IsBusy = false;
        }

        private async Task EnterConfigPasswordTask(string configPassword)
        {
            var taskResultEnterConfigPassword = await ReaderFunctionsClass.ReaderFunctions.EnterConfigPasswordTask(configPassword);

            if (taskResultEnterConfigPassword.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (taskResultEnterConfigPassword.Timeout == false)
                {
                    if (taskResultEnterConfigPassword.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        EnterConfigPasswordGlowState = GlowBehavior.GlowState.OK;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("EnterConfigPassword: " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                    }
                    else
                    {
                        EnterConfigPasswordGlowState = GlowBehavior.GlowState.Error;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("EnterConfigPassword: " + Helper.TranslateResultFlag.Translate(taskResultEnterConfigPassword.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    EnterConfigPasswordGlowState = GlowBehavior.GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("EnterConfigPassword: " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else
            {
                EnterConfigPasswordGlowState = GlowBehavior.GlowState.Error;
                await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("EnterConfigPassword: " + Helper.TranslateReaderErrorCode.Translate(taskResultEnterConfigPassword.ReaderErrorCode), Classes.EnumMessageType.Error));
            }
        }

        /// <summary>
        /// Sends the current and new passwords together. The properties are not cleared on success,
        /// only when the tab is deactivated.
        /// </summary>
        public async void SetConfigPassword()
        {
            IsBusy = true;

            await SetConfigPasswordTask(_configPassword, _newConfigPassword);

            IsBusy = false;
        }

        /// <summary>
        /// Makes the same three checks as the other tasks, except that here the glow is set before
        /// the status message is published.
        /// </summary>
        private async Task SetConfigPasswordTask(string configPassword, string newConfigPassword)
        {
            var taskResultSetConfigPassword = await ReaderFunctionsClass.ReaderFunctions.SetConfigPasswordTask(configPassword, newConfigPassword);

            if (taskResultSetConfigPassword.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (taskResultSetConfigPassword.Timeout == false)
                {
                    if (taskResultSetConfigPassword.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        SetConfigPasswordGlowState = GlowBehavior.GlowState.OK;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SetConfigPassword: " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                    }
                    else
                    {
                        SetConfigPasswordGlowState = GlowBehavior.GlowState.Error;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SetConfigPassword: " + Helper.TranslateResultFlag.Translate(taskResultSetConfigPassword.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    SetConfigPasswordGlowState = GlowBehavior.GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SetConfigPassword: " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else
            {
                SetConfigPasswordGlowState = GlowBehavior.GlowState.Error;
                await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("SetConfigPassword: " + Helper.TranslateReaderErrorCode.Translate(taskResultSetConfigPassword.ReaderErrorCode), Classes.EnumMessageType.Error));
            }
        }

        #endregion EnterConfigPassword SetConfigPassword
        #endregion public methods

        #region protected methods

        /// <summary>
        /// On each activation with a connected reader, refreshes the default set, the active set
        /// and the selected filter's data. Without a connection, the previous values stay.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            if (GlobalReader.IsConnected == true)
            {
                IsBusy = true;

                await GetDefaultParameterSetTask();

                var taskResultGetActiveParameterSet = await ReaderFunctionsClass.ReaderFunctions.GetActiveParameterSetTask();

                if (taskResultGetActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (taskResultGetActiveParameterSet.Timeout == false)
                    {
                        // SingleOrDefault gives null for a set number outside ParameterSets0To7.
                        ActiveParameterSet = Classes.ParameterSetClass.ParameterSets0To7.SingleOrDefault(c => c.Value == taskResultGetActiveParameterSet.ResultData.ParameterSet);
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("GetActiveParameterSet: " + Properties.Resources.Successful, Classes.EnumMessageType.Info));
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("GetActiveParameterSet: " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new Classes.StatusDataClass("GetActiveParameterSet: " + Helper.TranslateReaderErrorCode.Translate(taskResultGetActiveParameterSet.ReaderErrorCode), Classes.EnumMessageType.Error));
                }

                // Reads the filter directly rather than through the SelectFilter setter, so no
                // second background read starts.
                if (_selectFilter is not null)
                {
                    await GetSelectFilterDataTask((byte)_selectFilter.Value);
                }

                IsBusy = false;
            }
        }

        /// <summary>
        /// Clears both passwords from the view model and waits for a running copy to stop before
        /// the base deactivation runs.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            ConfigPassword = string.Empty;
            NewConfigPassword = string.Empty;

            await Cancel(true);

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        #endregion protected methods

        #region coroutines

        /// <summary>
        /// Sets the cancel flag only while a copy runs. With waitForEnd, the caller polls every 100
        /// ms until CopyParameterSet clears CopyParameterSetIsBusy. The copy notices the flag only
        /// before its next read or write, so the wait also covers the reader call in progress, the
        /// restore steps and the result dialog call.
        /// </summary>
        private async Task Cancel(bool waitForEnd)
        {
            if (_copyParameterSetIsBusy == true)
            {
                CopyParameterSetCancel = true;

                while (waitForEnd == true && _copyParameterSetIsBusy == true)
                {
                    await Task.Delay(100);
                }
            }
        }

        #endregion coroutines

        #region IHandle<CaliburnMessageClass>

        /// <summary>
        /// A disconnect cancels a running copy without waiting, so the handler returns at once. An
        /// unlock message re-evaluates ShowTab.
        /// </summary>
        public async Task HandleAsync(Caliburn.CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                case Caliburn.EnumMessageType.ReaderDisconnected:
                    await Cancel(false);
                    break;
                case Caliburn.EnumMessageType.UnlockPasswordEntered:
                    UpdateShowTab();
                    break;
            }
        }

        #endregion IHandle<CaliburnMessageClass>
    }
}
