/*
 * Drives a page that configures a device's tag filter and manages its license. All device traffic
 * goes through ReaderFunctions.TorvozoEthernetTask, which takes a command selector and an optional
 * byte payload. Changing SelectedIndex starts a background refresh that reads the version first;
 * if AppVersion passes the GreaterEqualV19900 check, index 0 then loads the hardware and license
 * keys and index 1 loads the configuration. The configuration travels as XML: GetConfigurationTask
 * parses the reply into Mode, TimeToRead and PrioTags, and SetConfigurationTask writes those same
 * properties back with the same element names. Every device call except the version read publishes
 * a status message through the event aggregator and sets the glow state of its button.
 */
using Caliburn.Micro;
using Effects;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using ReaderStartV3.ViewModels.Apps.LicenseManagement;
using ReaderStartV3LicenseManagement;
using RRU4DotNet;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using LicenseType = ReaderStartV3LicenseManagement.LicenseType;

namespace ReaderStartV3.ViewModels.Apps.TorvozoEthernet
{
    /// <summary>
    /// NonShared means the MEF container builds a new instance for each import, so every page gets
    /// its own selection, configuration and license state.
    /// </summary>
    [Export(typeof(AppTorvozoEthernetViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class AppTorvozoEthernetViewModel : AppLicenseManagementClass
    {
        #region Fields

        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// -1 means no tab has been loaded yet. DoAfterStart and DoOnActivate turn -1 into 0, which
        /// starts the first load through the setter, and DoAfterStop puts it back to -1 so the next
        /// start loads again.
        /// </summary>
        private int _selectedIndex = -1;
        /// <summary>
        /// Stays null until a configuration read sets it. Because CanSetConfiguration depends on
        /// it, a failed or unparsable read keeps the Set button disabled.
        /// </summary>
        private ModeClass _mode;
        /// <summary>
        /// Held as a plain uint even though the property is uint?, so a null coming from the UI is
        /// stored as 0.
        /// </summary>
        private uint _timeToRead;
        private BindableCollection<PrioTagClass> _prioTags = new BindableCollection<PrioTagClass>();
        /// <summary>
        /// The entry currently selected in the list. Edit and Delete act on it, and their guards
        /// depend on it being non-null.
        /// </summary>
        private PrioTagClass _prioTag;

        /// <summary>
        /// One glow state per button. Device calls set OK or Error, and list edits set the Set
        /// button to Warning to show an unsent change.
        /// </summary>
        private GlowBehavior.GlowState _getConfigurationGlowState;
        private GlowBehavior.GlowState _setConfigurationGlowState;
        private GlowBehavior.GlowState _addGlowState;
        private GlowBehavior.GlowState _editGlowState;
        private GlowBehavior.GlowState _deleteGlowState;

        #endregion Fields

        #region Properties

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                // The early return keeps a re-selection of the same tab from reloading it.
                // DoAfterStart and DoOnActivate call SelectedIndexChanged directly for that
                // reason.
                if (_selectedIndex == value)
                {
                    return;
                }

                _selectedIndex = value;
                // The load runs on a thread-pool task that is not awaited, so the setter returns
                // and notifies right away while the device calls continue in the background.
                _ = Task.Run(() => SelectedIndexChanged(_selectedIndex));
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Does nothing unless the base IsAlive flag is true; null counts as not alive. The version
        /// must be read first because OnActivateByIndex relies on AppVersion being current. IsBusy
        /// is only cleared if both awaits finish.
        /// </summary>
        private async Task SelectedIndexChanged(int selectedIndex)
        {
            if (IsAlive == null || IsAlive.Value == false)
            {
                return;
            }

            IsBusy = true;
            await GetVersionTask();
            await OnActivateByIndex(selectedIndex);
            IsBusy = false;
        }

        /// <summary>
        /// Only indices 0 and 1 have work, and any other index, including -1, does nothing. Index 0
        /// reads the hardware key before the license key. Both cases are skipped when the
        /// GreaterEqualV19900 check fails, which is also what happens when the version read failed
        /// and left every version part at 0.
        /// </summary>
        private async Task OnActivateByIndex(int index)
        {
            switch (index)
            {
                case 0:
                    if (AppVersion.GreaterEqualV19900)
                    {
                        await GetHardwareKeyTask();
                        await GetLicenseKeyTask();
                    }

                    break;

                case 1:
                    if (AppVersion.GreaterEqualV19900)
                    {
                        await GetConfigurationTask();
                    }

                    break;
            }
        }

        /// <summary>
        /// Pairs display text with a mode value. Equality and hashing use Value only, so two
        /// instances with the same Value compare equal whatever their Key.
        /// </summary>
        internal class ModeClass
        {
            internal enum EnumMode
            {
                Mode0,
                Mode1,
                Mode2
            }

            public ModeClass(string key, EnumMode value)
            {
                Key = key;
                Value = value;
            }

            public string Key { get; }

            public EnumMode Value { get; }

            /// <summary>
            /// The enum values are 0, 1 and 2 in declaration order. SetConfigurationTask writes
            /// (byte)Value into the XML, so Mode2 goes out as "2".
            /// </summary>
            public static ModeClass Mode0 { get; } = new ModeClass("Mode 0 - Only TORVOZO tags are allowed", EnumMode.Mode0);
            public static ModeClass Mode1 { get; } = new ModeClass("Mode 1 - All tags are allowed", EnumMode.Mode1);
            public static ModeClass Mode2 { get; } = new ModeClass("Mode 2 - Get tag by priority", EnumMode.Mode2);

            /// <summary>
            /// GetConfigurationTask finds the parsed mode number in this list, so any mode the
            /// device may report must be listed here.
            /// </summary>
            public static List<ModeClass> Modes { get; } = new List<ModeClass>
            {
                Mode0,
                Mode1,
                Mode2
            };

            protected bool Equals(ModeClass other)
            {
                return Value == other.Value;
            }

            public override bool Equals(object other)
            {
                if (other is null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // The exact-type check means an instance of a derived type never equals a plain
                // ModeClass, even with the same Value.
                return other.GetType() == GetType() && Equals((ModeClass)other);
            }

            public override int GetHashCode()
            {
                // The hash is the enum value, which matches Equals: equal Values give equal
                // hashes.
                return (int)Value;
            }

            public static bool operator ==(ModeClass left, ModeClass right)
            {
                // Inside this class the call binds to the static object.Equals(object, object).
                // Two nulls compare equal, one null compares unequal, and otherwise the override
                // runs. This lets the Mode setter compare against a null field without throwing.
                return Equals(left, right);
            }

            public static bool operator !=(ModeClass left, ModeClass right)
            {
                return !Equals(left, right);
            }
        }

        [DataMember]
        public ModeClass Mode
        {
            get => _mode;
            set
            {
                // Uses the overloaded ==, so assigning a different instance with the same Value is
                // treated as no change and sends no notification.
                if (_mode == value)
                {
                    return;
                }

                _mode = value;
                NotifyOfPropertyChange();
                // The Set button's guard reads _mode, so it has to be re-evaluated whenever the
                // mode changes.
                NotifyOfPropertyChange(() => CanSetConfiguration);
            }
        }

        [DataMember]
        public uint? TimeToRead
        {
            get => _timeToRead;
            set
            {
                // A null value becomes 0. Clearing the field therefore stores 0, and the getter
                // returns 0, not null.
                var tmp = value ?? default;
                if (_timeToRead == tmp)
                {
                    return;
                }

                _timeToRead = tmp;
                NotifyOfPropertyChange();
            }
        }

        [DataMember]
        public BindableCollection<PrioTagClass> PrioTags
        {
            get => _prioTags;
            // Has no equality check, so every assignment notifies. GetConfigurationTask replaces
            // the whole collection on each read instead of changing it in place.
            set
            {
                _prioTags = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// One filter entry. Its six values map one-to-one to the FilterEntry child elements that
        /// GetConfigurationTask reads and SetConfigurationTask writes. Each setter notifies only
        /// when the value actually changes.
        /// </summary>
        internal class PrioTagClass : PropertyChangedBase
        {
            private uint _bitPointer;
            private byte _maskLength;
            private string _maskData;
            private byte _priority;
            private bool _checkForKeyTag;
            private ushort _companyId;

            public uint BitPointer
            {
                get => _bitPointer;
                set
                {
                    if (_bitPointer == value)
                    {
                        return;
                    }

                    _bitPointer = value;
                    NotifyOfPropertyChange();
                }
            }

            public byte MaskLength
            {
                get => _maskLength;
                set
                {
                    if (_maskLength == value)
                    {
                        return;
                    }

                    _maskLength = value;
                    NotifyOfPropertyChange();
                }
            }

            public string MaskData
            {
                get => _maskData;
                set
                {
                    if (_maskData == value)
                    {
                        return;
                    }

                    _maskData = value;
                    NotifyOfPropertyChange();
                }
            }

            public byte Priority
            {
                get => _priority;
                set
                {
                    if (_priority == value)
                    {
                        return;
                    }

                    _priority = value;
                    NotifyOfPropertyChange();
                }
            }

            public bool CheckForKeyTag
            {
                get => _checkForKeyTag;
                set
                {
                    if (_checkForKeyTag == value)
                    {
                        return;
                    }

                    _checkForKeyTag = value;
                    NotifyOfPropertyChange();
                }
            }

            public ushort CompanyId
            {
                get => _companyId;
                set
                {
                    if (_companyId == value)
                    {
                        return;
                    }

                    _companyId = value;
                    NotifyOfPropertyChange();
                }
            }

            /// <summary>
            /// Writes the backing fields directly, so building an entry raises no change
            /// notifications.
            /// </summary>
            public PrioTagClass(uint bitPointer, byte maskLength, string maskData, byte priority, bool checkForKeyTag, ushort companyId)
            {
                _bitPointer = bitPointer;
                _maskLength = maskLength;
                _maskData = maskData;
                _priority = priority;
                _checkForKeyTag = checkForKeyTag;
                _companyId = companyId;
            }
        }

        #region FunctionButtons

        /// <summary>
        /// Filled by GetVersionTask before every tab load. Its GreaterEqualV19900 check decides
        /// whether the tab loads run at all.
        /// </summary>
        public VersionClass AppVersion { get; } = new VersionClass();

        #endregion FunctionButtons

        #endregion Properties

        [ImportingConstructor]
        public AppTorvozoEthernetViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager)
        {
            _eventAggregator = eventAggregator;
            _dialogManager = dialogManager;
        }

        #region FunctionButtons

        /// <summary>
        /// Reads the device version from a little-endian reply of at least 10 bytes: three 16-bit
        /// parts, then a 32-bit build. Any error, timeout, bad flag or short reply leaves every
        /// part at 0 and still calls Set, so stale version data never survives a failed read.
        /// </summary>
        private async Task GetVersionTask()
        {
            ushort hVer = 0;
            ushort lVer = 0;
            ushort subVer = 0;
            uint build = 0;

            var getVersionResult = await ReaderFunctions.TorvozoEthernetTask(ReaderFunctions.EnumTorvozoEthernet.GetVersion, null);

            if (getVersionResult.ReaderErrorCode == tReaderErrorCode.NOERROR && getVersionResult.Timeout == false && getVersionResult.ResultFlag == tResultFlag.NOERROR)
            {
                if (getVersionResult.ResultData?.Length > 9)
                {
                    // Each part is the low byte OR-ed with the high byte shifted left by 8. For
                    // example, bytes 02 00 05 00 give hVer 2 and lVer 5.
                    hVer = (ushort)(getVersionResult.ResultData[0] | (getVersionResult.ResultData[1] << 8));
                    lVer = (ushort)(getVersionResult.ResultData[2] | (getVersionResult.ResultData[3] << 8));
                    subVer = (ushort)(getVersionResult.ResultData[4] | (getVersionResult.ResultData[5] << 8));
                    // Bytes 6 to 9 form the build with the lowest byte first. For example, 10 27
                    // 00 00 gives 0x2710, which is 10000.
                    build = getVersionResult.ResultData[6] | ((uint)getVersionResult.ResultData[7] << 8) | ((uint)getVersionResult.ResultData[8] << 16) | ((uint)getVersionResult.ResultData[9] << 24);
                }
            }

            AppVersion.Set(hVer, lVer, subVer, build, false);
        }

        /// <summary>
        /// Element and attribute names shared by the XML reader and writer. Renaming one changes
        /// both directions, and the device's format must still match.
        /// </summary>
        private static class Strings
        {
            internal const string TorvozoEthernetConfiguration = "TorvozoEthernetConfiguration";
            internal const string Mode = "Mode";
            internal const string TimeToRead = "TimeToRead";
            internal const string FilterEntries = "FilterEntries";
            internal const string FilterEntry = "FilterEntry";
            internal const string BitPointer = "BitPointer";
            internal const string MaskLength = "MaskLength";
            internal const string MaskData = "MaskData";
            internal const string Priority = "Priority";
            internal const string CheckForKeyTag = "CheckForKeyTag";
            internal const string CompanyId = "CompanyId";
        }

        /// <summary>
        /// Checks the reply in this order: reader error, timeout, result flag, missing data, then
        /// parsing. Every path reaches the assignments at the end. An early failure leaves Mode
        /// null, TimeToRead 0 and an empty list, which clears the page and disables Set. An
        /// exception thrown partway through parsing keeps whatever was parsed before it.
        /// </summary>
        private async Task GetConfigurationTask()
        {
            ModeClass mode = null;
            uint timeToRead = default;
            var prioTags = new BindableCollection<PrioTagClass>();
            var getConfigurationResult = await ReaderFunctions.TorvozoEthernetTask(ReaderFunctions.EnumTorvozoEthernet.GetConfig, null);

            if (getConfigurationResult.ReaderErrorCode != tReaderErrorCode.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetConfiguration: {TranslateReaderErrorCode.Translate(getConfigurationResult.ReaderErrorCode)}", Classes.EnumMessageType.Error));
                GetConfigurationGlowState = GlowBehavior.GlowState.Error;
            }
            else if (getConfigurationResult.Timeout == true)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetConfiguration: {Resources.Timeout}", Classes.EnumMessageType.Error));
                GetConfigurationGlowState = GlowBehavior.GlowState.Error;
            }
            else if (getConfigurationResult.ResultFlag != tResultFlag.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetConfiguration: {TranslateResultFlag.Translate(getConfigurationResult.ResultFlag)}", Classes.EnumMessageType.Error));
                GetConfigurationGlowState = GlowBehavior.GlowState.Error;
            }
            else if (getConfigurationResult.ResultData == null)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetConfiguration: {Resources.NoData}", Classes.EnumMessageType.Error));
                GetConfigurationGlowState = GlowBehavior.GlowState.Error;
            }
            else
            {
                try
                {
                    using (var ms = new MemoryStream(getConfigurationResult.ResultData))
                    {
                        var doc = new XmlDocument();
                        // XmlDocument.Load throws on malformed XML, and the catch below turns that
                        // into an Error status.
                        doc.Load(ms);

                        // The path is relative to the document, so the root element must be
                        // TorvozoEthernetConfiguration with Mode as a direct child.
                        var mainNode = doc.SelectSingleNode($@"{Strings.TorvozoEthernetConfiguration}/{Strings.Mode}");

                        if (mainNode != null)
                        {
                            // If the text is not a number from 0 to 255, or matches no entry in
                            // Modes, mode stays null and Set stays disabled. For example, "<Mode
                            // TimeToRead="500">2</Mode>" gives Mode2 and 500.
                            if (byte.TryParse(mainNode.InnerText, out var mode1))
                            {
                                mode = ModeClass.Modes.FirstOrDefault(c => (byte)c.Value == mode1);
                            }

                            // A missing attribute passes null, and TryParse then fails and sets
                            // timeToRead to 0. Text that is non-numeric or out of range gives 0
                            // the same way.
                            uint.TryParse(mainNode.Attributes?[Strings.TimeToRead]?.Value, out timeToRead);
                        }
                        else
                        {
                            // A reply without a Mode element falls back to Mode0, and timeToRead
                            // stays 0.
                            mode = ModeClass.Mode0;
                        }

                        var prioTagsRootNode = doc.SelectSingleNode($@"{Strings.TorvozoEthernetConfiguration}/{Strings.FilterEntries}");
                        if (prioTagsRootNode != null)
                        {
                            var nodes = prioTagsRootNode.SelectNodes(Strings.FilterEntry);

                            if (nodes != null)
                            {
                                // Each required value must parse, or the whole entry is skipped
                                // without a message. This includes out-of-range numbers, such as
                                // Priority 300 or CompanyId 70000. MaskData is the only optional
                                // child: if it is missing, it becomes null.
                                foreach (XmlNode nodeNetwork in nodes)
                                {
                                    if (!uint.TryParse(nodeNetwork.SelectSingleNode(Strings.BitPointer)?.InnerText, out var bitPointer))
                                    {
                                        continue;
                                    }

                                    if (!byte.TryParse(nodeNetwork.SelectSingleNode(Strings.MaskLength)?.InnerText, out var maskLength))
                                    {
                                        continue;
                                    }

                                    var maskData = nodeNetwork.SelectSingleNode(Strings.MaskData)?.InnerText;
                                    if (!byte.TryParse(nodeNetwork.SelectSingleNode(Strings.Priority)?.InnerText, out var priority))
                                    {
                                        continue;
                                    }

                                    // bool.TryParse accepts only "True" or "False", ignoring case
                                    // and surrounding whitespace, so "1" or "yes" causes the entry
                                    // to be skipped.
                                    if (!bool.TryParse(nodeNetwork.SelectSingleNode(Strings.CheckForKeyTag)?.InnerText, out var checkForKeyTag))
                                    {
                                        continue;
                                    }

                                    if (!ushort.TryParse(nodeNetwork.SelectSingleNode(Strings.CompanyId)?.InnerText, out var companyId))
                                    {
                                        continue;
                                    }

                                    prioTags.Add(new PrioTagClass(bitPointer, maskLength, maskData, priority, checkForKeyTag, companyId));
                                }
                            }
                        }
                    }

                    // Reports success even when the Mode element was missing or some entries were
                    // skipped.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetConfiguration: {Resources.Successful}", Classes.EnumMessageType.Info));
                    GetConfigurationGlowState = GlowBehavior.GlowState.OK;
                }
                catch (Exception e)
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetConfiguration: {e.Message}", Classes.EnumMessageType.Error));
                    GetConfigurationGlowState = GlowBehavior.GlowState.Error;
                }
            }

            // Assigned after every branch, so the page always shows the outcome of this read and
            // never a mix with older values.
            Mode = mode;
            TimeToRead = timeToRead;
            PrioTags = prioTags;
        }

        /// <summary>
        /// Button action. async void lets the Caliburn.Micro binding call it directly, and IsBusy
        /// brackets the device call.
        /// </summary>
        public async void GetConfiguration()
        {
            IsBusy = true;
            await GetConfigurationTask();
            IsBusy = false;
        }

        /// <summary>
        /// Caliburn.Micro's guard for SetConfiguration, matched by name. SetConfigurationTask reads
        /// _mode.Value, so the button must stay disabled while no mode is set.
        /// </summary>
        public bool CanSetConfiguration => _mode != null;

        /// <summary>
        /// Builds the same XML layout the parser reads. TimeToRead is an attribute of Mode, the
        /// mode number is its text, and the entries follow in list order. The result is sent as the
        /// payload of the SetConfig command.
        /// </summary>
        private async Task SetConfigurationTask()
        {
            var data = default(byte[]);
            using (var memoryStream = new MemoryStream())
            {
                // Uses the writer settings shared in App, so the encoding and declaration of the
                // output follow those settings.
                using (var xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
                {
                    await xmlWriter.WriteStartElementAsync(null, Strings.TorvozoEthernetConfiguration, null);

                    await xmlWriter.WriteStartElementAsync(null, Strings.Mode, null);
                    await xmlWriter.WriteAttributeStringAsync(null, Strings.TimeToRead, null, _timeToRead.ToString());
                    await xmlWriter.WriteStringAsync($@"{(byte)_mode.Value}");
                    await xmlWriter.WriteEndElementAsync();

                    await xmlWriter.WriteStartElementAsync(null, Strings.FilterEntries, null);
                    foreach (var prioTag in _prioTags)
                    {
                        await xmlWriter.WriteStartElementAsync(null, Strings.FilterEntry, null);
                        await xmlWriter.WriteElementStringAsync(null, Strings.BitPointer, null, $@"{prioTag.BitPointer}");
                        await xmlWriter.WriteElementStringAsync(null, Strings.MaskLength, null, $@"{prioTag.MaskLength}");
                        await xmlWriter.WriteElementStringAsync(null, Strings.MaskData, null, prioTag.MaskData);
                        await xmlWriter.WriteElementStringAsync(null, Strings.Priority, null, $@"{prioTag.Priority}");
                        await xmlWriter.WriteElementStringAsync(null, Strings.CheckForKeyTag, null, $@"{prioTag.CheckForKeyTag}");
                        await xmlWriter.WriteElementStringAsync(null, Strings.CompanyId, null, $@"{prioTag.CompanyId}");
                        await xmlWriter.WriteEndElementAsync();
                    }
                    await xmlWriter.WriteEndElementAsync();

                    await xmlWriter.WriteEndElementAsync();
                    // Flushes the writer before the buffer is read. The buffer is copied only
                    // after the writer has been disposed, so all written output is in it.
                    await xmlWriter.FlushAsync();
                }

                await memoryStream.FlushAsync();

                data = memoryStream.ToArray();
            }

            // The reply goes through the same checks as the configuration read. A reply without
            // data still counts as success here.
            var setConfigurationResult = await ReaderFunctions.TorvozoEthernetTask(ReaderFunctions.EnumTorvozoEthernet.SetConfig, data);

            if (setConfigurationResult.ReaderErrorCode != tReaderErrorCode.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: SetConfiguration: {TranslateReaderErrorCode.Translate(setConfigurationResult.ReaderErrorCode)}", Classes.EnumMessageType.Error));
                SetConfigurationGlowState = GlowBehavior.GlowState.Error;
            }
            else if (setConfigurationResult.Timeout == true)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: SetConfiguration: {Resources.Timeout}", Classes.EnumMessageType.Error));
                SetConfigurationGlowState = GlowBehavior.GlowState.Error;
            }
            else if (setConfigurationResult.ResultFlag != tResultFlag.NOERROR)
            {
                string addInfo = null;

                if (setConfigurationResult.ResultData?.Length > 0)
                {
                    // Adds the device's reply text to the error message, decoded as UTF-8 with
                    // trailing NUL bytes removed. For example, bytes 'E','r','r',0,0 add ": Err".
                    addInfo = $@": {Encoding.UTF8.GetString(setConfigurationResult.ResultData).TrimEnd('\0')}";
                }

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: SetConfiguration: {TranslateResultFlag.Translate(setConfigurationResult.ResultFlag)}{addInfo}", Classes.EnumMessageType.Error));
                SetConfigurationGlowState = GlowBehavior.GlowState.Error;
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: SetConfiguration: {Resources.Successful}", Classes.EnumMessageType.Info));
                SetConfigurationGlowState = GlowBehavior.GlowState.OK;
            }
        }

        public async void SetConfiguration()
        {
            IsBusy = true;
            await SetConfigurationTask();
            IsBusy = false;
        }

        #endregion FunctionButtons

        #region Edit Entry

        public async void Add()
        {
            // A fresh entry with these starting values. The dialog edits it in place, and it also
            // receives the priorities in the list apart from the selected entry's.
            var prioTag = new PrioTagClass(32, 0, null, 0, false, 0);
            var vm = new AppTorvozoEthernetAddEditPriorityViewModel(prioTag, _prioTags.Where(c => c != _prioTag).Select(c => c.Priority), EnumAddEditDelete.Add);
            var result = await _dialogManager.ShowDialogAsync(vm);
            // ShowDialogAsync gives a bool?, and only true keeps the entry; false or null throws
            // it away. The Warning glow marks that the list now differs from what was last sent to
            // the device.
            if (result is true)
            {
                PrioTags.Add(prioTag);
                SetConfigurationGlowState = GlowBehavior.GlowState.Warning;
            }
        }

        public bool CanEdit => _prioTag != null;

        /// <summary>
        /// The dialog edits a copy, so cancelling leaves the original entry untouched. On OK the
        /// copy replaces the original at its index and becomes the selection. The selected entry's
        /// own priority is left out of the priority list given to the dialog.
        /// </summary>
        public async void Edit()
        {
            var prioTag = new PrioTagClass(_prioTag.BitPointer, _prioTag.MaskLength, _prioTag.MaskData, _prioTag.Priority, _prioTag.CheckForKeyTag, _prioTag.CompanyId);
            var vm = new AppTorvozoEthernetAddEditPriorityViewModel(prioTag, _prioTags.Where(c => c != _prioTag).Select(c => c.Priority), EnumAddEditDelete.Edit);
            var result = await _dialogManager.ShowDialogAsync(vm);
            if (result is true)
            {
                // IndexOf finds the original entry object, and its slot is overwritten, so the
                // order of the list is preserved.
                PrioTags[PrioTags.IndexOf(_prioTag)] = prioTag;
                PrioTag = prioTag;

                SetConfigurationGlowState = GlowBehavior.GlowState.Warning;
            }
        }

        public bool CanDelete => _prioTag != null;

        /// <summary>
        /// Passes the live entry with Delete mode instead of a copy. Only a true result removes it;
        /// afterwards the selection is cleared, which turns off the Edit and Delete guards.
        /// </summary>
        public async void Delete()
        {
            var vm = new AppTorvozoEthernetAddEditPriorityViewModel(_prioTag, _prioTags.Where(c => c != _prioTag).Select(c => c.Priority), EnumAddEditDelete.Delete);
            var result = await _dialogManager.ShowDialogAsync(vm);
            if (result is true)
            {
                PrioTags.Remove(_prioTag);
                PrioTag = null;

                SetConfigurationGlowState = GlowBehavior.GlowState.Warning;
            }
        }

        /// <summary>
        /// The comparison is by reference, because PrioTagClass defines no == operator. Changing
        /// the selection re-evaluates the Edit and Delete guards.
        /// </summary>
        public PrioTagClass PrioTag
        {
            get => _prioTag;
            set
            {
                if (_prioTag == value)
                {
                    return;
                }

                _prioTag = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => CanEdit);
                NotifyOfPropertyChange(() => CanDelete);
            }
        }

        #endregion Edit Entry

        /// <summary>
        /// These setters have no equality check, so assigning the same state again still notifies
        /// the view.
        /// </summary>
        public GlowBehavior.GlowState GetConfigurationGlowState
        {
            get => _getConfigurationGlowState;
            set
            {
                _getConfigurationGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState SetConfigurationGlowState
        {
            get => _setConfigurationGlowState;
            set
            {
                _setConfigurationGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState AddGlowState
        {
            get => _addGlowState;
            set
            {
                _addGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState EditGlowState
        {
            get => _editGlowState;
            set
            {
                _editGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowBehavior.GlowState DeleteGlowState
        {
            get => _deleteGlowState;
            set
            {
                _deleteGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// If no tab has been loaded, setting 0 starts the load through the setter without waiting
        /// for it. Otherwise the current tab is reloaded directly and awaited, because re-assigning
        /// the same index would return early without loading.
        /// </summary>
        public override async Task DoAfterStart()
        {
            if (_selectedIndex == -1)
            {
                SelectedIndex = 0;
            }
            else
            {
                await SelectedIndexChanged(_selectedIndex);
            }
        }

        public override Task DoAfterStop()
        {
            // Changing to -1 still queues SelectedIndexChanged. If the device still reports alive,
            // only the version is read, since -1 matches no tab.
            SelectedIndex = -1;

            return base.DoAfterStop();
        }

        /// <summary>
        /// Same as DoAfterStart but returns at once when the device is not alive, so activating the
        /// page does nothing without a connection.
        /// </summary>
        public override async Task DoOnActivate()
        {
            if (IsAlive == null || IsAlive.Value == false)
            {
                return;
            }

            if (_selectedIndex == -1)
            {
                SelectedIndex = 0;
            }
            else
            {
                await SelectedIndexChanged(_selectedIndex);
            }
        }

        #region License Management

        /// <summary>
        /// The license overrides below wrap their device tasks in IsBusy. A thrown exception would
        /// leave IsBusy set.
        /// </summary>
        public override async Task GetHardwareKey()
        {
            IsBusy = true;
            await GetHardwareKeyTask();
            IsBusy = false;
        }

        public override async Task GetLicenseKey()
        {
            IsBusy = true;
            await GetLicenseKeyTask();
            IsBusy = false;
        }

        /// <summary>
        /// Reads the license back right after writing it, so the displayed key, type and data come
        /// from the device, not from the values that were entered.
        /// </summary>
        public override async Task SetLicenseKey()
        {
            IsBusy = true;
            await SetLicenseKeyTask();
            await GetLicenseKeyTask();
            IsBusy = false;
        }

        public override async Task GetReleaseKey()
        {
            IsBusy = true;
            await GetReleaseKeyTask();
            IsBusy = false;
        }

        /// <summary>
        /// Resolves the activation dialog from the container and gives it this instance, which the
        /// dialog can then use through the base class's license members.
        /// </summary>
        public override async Task ActivateLicense()
        {
            var vm = IoC.Get<WindowLicenseManagementActivateViewModel>();
            vm.LicenseManagementViewModel = this;
            await _dialogManager.ShowDialogAsync(vm);
        }

        /// <summary>
        /// Asks for confirmation first; any answer other than Yes cancels before the release dialog
        /// opens.
        /// </summary>
        public override async Task ReleaseLicense()
        {
            var vm1 = new WindowMessageBoxViewModel(Resources.ReleaseLicense, $@"{Resources.AreYouSureToReleaseLicense}{Environment.NewLine}{Environment.NewLine}{Resources.Continue}?", MessageBoxImage.Exclamation, MessageBoxButton.YesNo);
            if (await _dialogManager.ShowDialogAsync(vm1) != MessageBoxResult.Yes)
            {
                return;
            }

            var vm2 = IoC.Get<WindowLicenseManagementReleaseViewModel>();
            vm2.LicenseManagementViewModel = this;
            await _dialogManager.ShowDialogAsync(vm2);
        }

        /// <summary>
        /// Any failure, including an empty reply, sets HardwareKey to null, so an old key is never
        /// left on display. A valid reply is read as ASCII with trailing NUL bytes removed.
        /// </summary>
        private async Task GetHardwareKeyTask()
        {
            var hardwareKey = default(string);

            var getHardwareKeyResult = await ReaderFunctions.TorvozoEthernetTask(ReaderFunctions.EnumTorvozoEthernet.GetHardwareKey, null);

            if (getHardwareKeyResult.ReaderErrorCode != tReaderErrorCode.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetHardwareKey: {TranslateReaderErrorCode.Translate(getHardwareKeyResult.ReaderErrorCode)}", Classes.EnumMessageType.Error));
                GetHardwareKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else if (getHardwareKeyResult.Timeout == true)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetHardwareKey: {Resources.Timeout}", Classes.EnumMessageType.Error));
                GetHardwareKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else if (getHardwareKeyResult.ResultFlag != tResultFlag.NOERROR)
            {
                string addInfo = null;

                if (getHardwareKeyResult.ResultData?.Length > 0)
                {
                    addInfo = $@": {Encoding.ASCII.GetString(getHardwareKeyResult.ResultData).TrimEnd('\0')}";
                }

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetHardwareKey: {TranslateResultFlag.Translate(getHardwareKeyResult.ResultFlag)}{addInfo}", Classes.EnumMessageType.Error));
                GetHardwareKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else
            {
                if (getHardwareKeyResult.ResultData?.Length > 0)
                {
                    hardwareKey = Encoding.ASCII.GetString(getHardwareKeyResult.ResultData).TrimEnd('\0');
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetHardwareKey: {Resources.Successful}", Classes.EnumMessageType.Info));
                    GetHardwareKeyGlowState = GlowBehavior.GlowState.OK;
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetHardwareKey: {Resources.NoData}", Classes.EnumMessageType.Error));
                    GetHardwareKeyGlowState = GlowBehavior.GlowState.Error;
                }
            }

            HardwareKey = hardwareKey;
        }

        /// <summary>
        /// Parses a reply laid out as: a NUL-terminated ASCII key, one key-type byte, a 32-bit
        /// little-endian license data value, a 32-bit little-endian demo value, and one
        /// license-type byte. A field that no longer fits sets count to 0, so every later field
        /// keeps its default. The reply must have at least 2 bytes to count as data.
        /// </summary>
        private async Task GetLicenseKeyTask()
        {
            var licenseKey = default(string);
            var licenseKeyType = default(LicenseKeyType);
            var licenseData = default(uint);
            var licenseDataDemo = default(uint);
            var licenseType = LicenseType.NotValid;

            var getHardwareKeyResult = await ReaderFunctions.TorvozoEthernetTask(ReaderFunctions.EnumTorvozoEthernet.GetLicenseKey, null);

            if (getHardwareKeyResult.ReaderErrorCode != tReaderErrorCode.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetLicenseKey: {TranslateReaderErrorCode.Translate(getHardwareKeyResult.ReaderErrorCode)}", Classes.EnumMessageType.Error));
                GetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else if (getHardwareKeyResult.Timeout == true)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetLicenseKey: {Resources.Timeout}", Classes.EnumMessageType.Error));
                GetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else if (getHardwareKeyResult.ResultFlag != tResultFlag.NOERROR)
            {
                string addInfo = null;

                if (getHardwareKeyResult.ResultData?.Length > 0)
                {
                    addInfo = $@": {Encoding.ASCII.GetString(getHardwareKeyResult.ResultData).TrimEnd('\0')}";
                }

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetLicenseKey: {TranslateResultFlag.Translate(getHardwareKeyResult.ResultFlag)}{addInfo}", Classes.EnumMessageType.Error));
                GetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else
            {
                if (getHardwareKeyResult.ResultData?.Length > 1)
                {
                    var count = getHardwareKeyResult.ResultData.Length;
                    var offset = 0;

                    // Without a NUL terminator count drops to 0. Nothing is parsed and the key
                    // stays null, but success is still reported.
                    var indexOf = Array.IndexOf(getHardwareKeyResult.ResultData, (byte)0x00, offset);
                    if (indexOf != -1)
                    {
                        // Adding 1 counts the terminator in the key's length, and subtracting
                        // offset turns the absolute position into a length. For example, 'A','B',0
                        // gives an index of 2 and a length of 3, and trimming leaves "AB".
                        indexOf += 1;
                        indexOf -= offset;

                        licenseKey = Encoding.ASCII.GetString(getHardwareKeyResult.ResultData, offset, indexOf).TrimEnd('\0');

                        count -= indexOf;
                        offset += indexOf;
                    }
                    else
                    {
                        count = 0;
                    }

                    if (count >= 1)
                    {
                        licenseKeyType = (LicenseKeyType)getHardwareKeyResult.ResultData[offset];
                        count -= 1;
                        offset += 1;
                    }
                    else
                    {
                        count = 0;
                    }

                    // Continuing that example, the bytes 01, 10 00 00 00, 20 00 00 00, 02 after
                    // "AB\0" give key type 1, license data 16, demo data 32 and license type 2. At
                    // each step count goes from 10 to 9, then 5, then 1.
                    if (count >= 4)
                    {
                        licenseData = (uint)(getHardwareKeyResult.ResultData[offset] | (getHardwareKeyResult.ResultData[offset + 1] << 8) | (getHardwareKeyResult.ResultData[offset + 2] << 16) | (getHardwareKeyResult.ResultData[offset + 3] << 24));
                        count -= 4;
                        offset += 4;
                    }
                    else
                    {
                        count = 0;
                    }

                    if (count >= 4)
                    {
                        licenseDataDemo = (uint)(getHardwareKeyResult.ResultData[offset] | (getHardwareKeyResult.ResultData[offset + 1] << 8) | (getHardwareKeyResult.ResultData[offset + 2] << 16) | (getHardwareKeyResult.ResultData[offset + 3] << 24));
                        count -= 4;
                        offset += 4;
                    }
                    else
                    {
                        count = 0;
                    }

                    if (count >= 1)
                    {
                        // Read only when a byte is left, otherwise the type stays NotValid.
                        // Nothing after this byte is parsed.
                        licenseType = (LicenseType)getHardwareKeyResult.ResultData[offset];
                    }

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetLicenseKey: {Resources.Successful}", Classes.EnumMessageType.Info));
                    GetLicenseKeyGlowState = GlowBehavior.GlowState.OK;
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetLicenseKey: {Resources.NoData}", Classes.EnumMessageType.Error));
                    GetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
                }
            }

            // Assigned on every path, so a failed read resets all license fields, with the type
            // set to NotValid.
            LicenseKey = licenseKey;
            LicenseKeyType = licenseKeyType;
            LicenseData = licenseData;
            LicenseDataDemo = licenseDataDemo;
            LicenseType = licenseType;
        }

        private async Task SetLicenseKeyTask()
        {
            // Sends the key as ASCII plus a NUL terminator. A null LicenseKey interpolates to an
            // empty string, so only the terminator is sent, and characters outside ASCII are
            // encoded as '?'.
            var setLicenseKeyResult = await ReaderFunctions.TorvozoEthernetTask(ReaderFunctions.EnumTorvozoEthernet.SetLicenseKey, Encoding.ASCII.GetBytes($@"{LicenseKey}{'\x00'}"));

            if (setLicenseKeyResult.ReaderErrorCode != tReaderErrorCode.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetLicenseKey: {TranslateReaderErrorCode.Translate(setLicenseKeyResult.ReaderErrorCode)}", Classes.EnumMessageType.Error));
                SetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else if (setLicenseKeyResult.Timeout == true)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: SetLicenseKey: {Resources.Timeout}", Classes.EnumMessageType.Error));
                SetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else if (setLicenseKeyResult.ResultFlag != tResultFlag.NOERROR)
            {
                string addInfo = null;

                if (setLicenseKeyResult.ResultData?.Length > 0)
                {
                    addInfo = $@": {Encoding.ASCII.GetString(setLicenseKeyResult.ResultData).TrimEnd('\0')}";
                }

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: SetLicenseKey: {TranslateResultFlag.Translate(setLicenseKeyResult.ResultFlag)}{addInfo}", Classes.EnumMessageType.Error));
                SetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: SetLicenseKey: {Resources.Successful}", Classes.EnumMessageType.Info));
                SetLicenseKeyGlowState = GlowBehavior.GlowState.OK;
            }
        }

        /// <summary>
        /// Sends the release command. A reply with data is stored as the release key and the
        /// hardware and license keys are read again, so the page shows the state after release. The
        /// success message is published after those reads. Any failure sets ReleaseKey to null.
        /// </summary>
        private async Task GetReleaseKeyTask()
        {
            var releaseKey = default(string);

            var getReleaseKeyResult = await ReaderFunctions.TorvozoEthernetTask(ReaderFunctions.EnumTorvozoEthernet.ReleaseLicenseKey, null);

            if (getReleaseKeyResult.ReaderErrorCode != tReaderErrorCode.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetReleaseKey: {TranslateReaderErrorCode.Translate(getReleaseKeyResult.ReaderErrorCode)}", Classes.EnumMessageType.Error));
                GetReleaseKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else if (getReleaseKeyResult.Timeout == true)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetReleaseKey: {Resources.Timeout}", Classes.EnumMessageType.Error));
                GetReleaseKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else if (getReleaseKeyResult.ResultFlag != tResultFlag.NOERROR)
            {
                string addInfo = null;

                if (getReleaseKeyResult.ResultData?.Length > 0)
                {
                    addInfo = $@": {Encoding.ASCII.GetString(getReleaseKeyResult.ResultData).TrimEnd('\0')}";
                }

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetReleaseKey: {TranslateResultFlag.Translate(getReleaseKeyResult.ResultFlag)}{addInfo}", Classes.EnumMessageType.Error));
                GetReleaseKeyGlowState = GlowBehavior.GlowState.Error;
            }
            else
            {
                if (getReleaseKeyResult.ResultData?.Length > 0)
                {
                    releaseKey = Encoding.ASCII.GetString(getReleaseKeyResult.ResultData).TrimEnd('\0');
                    await GetHardwareKeyTask();
                    await GetLicenseKeyTask();
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetReleaseKey: {Resources.Successful}", Classes.EnumMessageType.Info));
                    GetReleaseKeyGlowState = GlowBehavior.GlowState.OK;
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"{Name}: GetReleaseKey: {Resources.NoData}", Classes.EnumMessageType.Error));
                    GetReleaseKeyGlowState = GlowBehavior.GlowState.Error;
                }
            }

            ReleaseKey = releaseKey;
        }

        #endregion License Management

        /// <summary>
        /// Edits the given row rather than the current selection, using a copy so that cancelling
        /// changes nothing. On OK the copy replaces the row at its index and becomes the selection.
        /// The row's own priority is left out of the priority list given to the dialog.
        /// </summary>
        public async void RowSelect(PrioTagClass prioTag)
        {
            var editPrioTag = new PrioTagClass(prioTag.BitPointer, prioTag.MaskLength, prioTag.MaskData, prioTag.Priority, prioTag.CheckForKeyTag, prioTag.CompanyId);
            var vm = new AppTorvozoEthernetAddEditPriorityViewModel(editPrioTag, _prioTags.Where(c => c != prioTag).Select(c => c.Priority), EnumAddEditDelete.Edit);
            var result = await _dialogManager.ShowDialogAsync(vm);
            if (result is true)
            {
                PrioTags[PrioTags.IndexOf(prioTag)] = editPrioTag;
                PrioTag = editPrioTag;

                SetConfigurationGlowState = GlowBehavior.GlowState.Warning;
            }
        }
    }
}
