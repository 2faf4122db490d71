/*
 * Runs the reader's access-manager commands for the heartbeat, hardware key, license key and
 * release key, each through ReaderFunctions.AccessManagerTask, and turns each reply into
 * view-model state. Every private task checks the reply in the same order (reader error code, then
 * timeout, then result flag, then payload), publishes one status line through the event aggregator
 * for most outcomes, and sets the matching glow state to OK or None. The public overrides wrap
 * those tasks with IsBusy or open dialogs that receive this view model. Setting the license key
 * and fetching a release key both re-read the key afterwards, and decoding a license file depends
 * on HardwareKey being read first. A LicenseKeyChanged message starts a background refresh of the
 * GPIO card lists.
 */
using Caliburn.Micro;
using Effects;
using MahApps.Metro.Controls;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using ReaderStartV3.ViewModels.Apps.LicenseManagement;
using ReaderStartV3LicenseManagement;
using RRU4DotNet;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    internal partial class AppAccessManagerViewModel : AppLicenseManagementClass, IHandle<CaliburnMessageClass>
    {
        /// <summary>
        /// Reads the heartbeat value from the reader and stores it in Heartbeat only when every
        /// check passes; on any failure Heartbeat keeps its previous value and only the glow state
        /// and status message change.
        /// </summary>
        private async Task GetHeartbeatTask()
        {
            // The call takes no payload; the reply carries a reader error code, a timeout flag, a
            // result flag and optional result bytes, which the nested checks below inspect from
            // the outermost level inward.
            var dataRead = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.GetHeartbeat);
            if (dataRead.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!dataRead.Timeout)
                {
                    if (dataRead.ResultFlag == tResultFlag.NOERROR)
                    {
                        // A null ResultData makes the lifted comparison false, so a missing
                        // payload and one shorter than four bytes both take the no-data branch;
                        // any bytes after the fourth are ignored.
                        if (dataRead.ResultData?.Length > 3)
                        {
                            // Assembles the four bytes little-endian, lowest byte first: bytes
                            // {0x10, 0x27, 0x00, 0x00} give 0x10 + (0x27 << 8) = 10000.
                            uint heartbeat = dataRead.ResultData[0];
                            heartbeat |= (uint)dataRead.ResultData[1] << 8;
                            heartbeat |= (uint)dataRead.ResultData[2] << 16;
                            heartbeat |= (uint)dataRead.ResultData[3] << 24;
                            Heartbeat = heartbeat;
                            // Erfolgreich
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHeartbeat: " + Resources.Successful, EnumMessageType.Info));
                            // The glow is set after the status message is published, so a UI bound
                            // to both sees the message first.
                            GetHeartbeatGlowState = GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            // Keine Daten zurückgekommen
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHeartbeat: " + Resources.NoData, EnumMessageType.Error));
                            GetHeartbeatGlowState = GlowBehavior.GlowState.None;
                        }
                    }
                    else
                    {
                        // Fehler bei GetHeartbeat
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHeartbeat: " + Helper.TranslateResultFlag.Translate(dataRead.ResultFlag), EnumMessageType.Error));
                        GetHeartbeatGlowState = GlowBehavior.GlowState.None;
                    }
                }
                else
                {
                    // Keine Daten zurückgekommen GetHeartbeat
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHeartbeat: " + Resources.Timeout, EnumMessageType.Error));
                    GetHeartbeatGlowState = GlowBehavior.GlowState.None;
                }
            }
            else
            {
                // Fehler bei ReaderErrorCode GetHeartbeat
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHeartbeat: " + Helper.TranslateReaderErrorCode.Translate(dataRead.ReaderErrorCode), EnumMessageType.Error));
                GetHeartbeatGlowState = GlowBehavior.GlowState.None;
            }
        }

        /// <summary>
        /// Sends the current _heartbeat value to the reader and reports the outcome; nothing is
        /// read back, so Heartbeat is not refreshed by this method.
        /// </summary>
        private async Task SetHeartbeatTask()
        {
            // Serialises _heartbeat little-endian, the inverse of GetHeartbeatTask: 10000
            // (0x00002710) becomes {0x10, 0x27, 0x00, 0x00}. The casts keep only the low eight
            // bits of each shifted value.
            var data = new byte[4];
            data[0] = (byte)_heartbeat;
            data[1] = (byte)(_heartbeat >> 8);
            data[2] = (byte)(_heartbeat >> 16);
            data[3] = (byte)(_heartbeat >> 24);
            // The same access-manager entry point as the read, here given the four-byte payload.
            var dataRead = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.SetHeartbeat, data);
            if (dataRead.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!dataRead.Timeout)
                {
                    if (dataRead.ResultFlag == tResultFlag.NOERROR)
                    {
                        // Erfolgreich
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetHeartbeat: " + Resources.Successful, EnumMessageType.Info));
                        SetHeartbeatGlowState = GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        // Fehler bei SetHeartbeat
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetHeartbeat: " + Helper.TranslateResultFlag.Translate(dataRead.ResultFlag), EnumMessageType.Error));
                        SetHeartbeatGlowState = GlowBehavior.GlowState.None;
                    }
                }
                else
                {
                    // Keine Daten zurückgekommen SetHeartbeat
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetHeartbeat: " + Resources.Timeout, EnumMessageType.Error));
                    SetHeartbeatGlowState = GlowBehavior.GlowState.None;
                }
            }
            else
            {
                // Fehler bei ReaderErrorCode SetHeartbeat
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetHeartbeat: " + Helper.TranslateReaderErrorCode.Translate(dataRead.ReaderErrorCode), EnumMessageType.Error));
                SetHeartbeatGlowState = GlowBehavior.GlowState.None;
            }
        }

        /// <summary>
        /// Sets IsBusy around the read so the view can signal work in progress; the flag is cleared
        /// once the awaited task completes.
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
        /// Writes LicenseKey to the reader and then reads the key back whether or not the write
        /// succeeded, so the displayed license state reflects what the reader actually holds rather
        /// than what was typed.
        /// </summary>
        public override async Task SetLicenseKey()
        {
            IsBusy = true;
            await SetLicenseKeyTask();
            // GetLicenseKey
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
        /// Resolves the activation dialog from the IoC container and hands it this view model, so
        /// the dialog can call back into the license commands; the method returns when the dialog
        /// closes.
        /// </summary>
        public override async Task ActivateLicense()
        {
            var viewModel = IoC.Get<WindowLicenseManagementActivateViewModel>();
            viewModel.LicenseManagementViewModel = this;

            await _dialogManager.ShowDialogAsync(viewModel);
        }

        public override async Task ReleaseLicense()
        {
            // A Yes/No confirmation runs first; the release dialog opens only on Yes, and any
            // other result ends the method without contacting the reader.
            var viewModel = new WindowMessageBoxViewModel(Resources.ReleaseLicense, Resources.AreYouSureToReleaseLicense + Environment.NewLine + Environment.NewLine + Resources.Continue + "?", MessageBoxImage.Exclamation, MessageBoxButton.YesNo);
            if (await _dialogManager.ShowDialogAsync(viewModel) == MessageBoxResult.Yes)
            {
                var viewModellicense = IoC.Get<WindowLicenseManagementReleaseViewModel>();
                viewModellicense.LicenseManagementViewModel = this;
                await _dialogManager.ShowDialogAsync(viewModellicense);
            }
        }

        /// <summary>
        /// Reads the hardware key as text and publishes it through HardwareKey. The local starts as
        /// null and is assigned only on full success, so any failure clears a previously shown key
        /// instead of leaving it in place.
        /// </summary>
        private async Task GetHardwareKeyTask()
        {
            string hardwareKey = null;
            var dataRead = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.GetHardwareKey);
            if (dataRead.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!dataRead.Timeout)
                {
                    if (dataRead.ResultFlag == tResultFlag.NOERROR)
                    {
                        // The length test keeps an empty or null payload out of the string
                        // conversion below.
                        if (dataRead.ResultData?.Length > 0)
                        {
                            // Decodes the payload as ASCII (bytes above 0x7F become '?') and
                            // strips trailing NUL padding, so a reply of "AB12\0\0" yields "AB12".
                            hardwareKey = Encoding.ASCII.GetString(dataRead.ResultData).TrimEnd('\0');
                            GetHardwareKeyGlowState = GlowBehavior.GlowState.OK;
                            // Erfolgreich
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHardwareKey: " + Resources.Successful, EnumMessageType.Info));
                        }
                        else
                        {
                            GetHardwareKeyGlowState = GlowBehavior.GlowState.None;
                            // Keine Daten zurückgekommen
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHardwareKey: " + Resources.NoData, EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        // Fehler
                        string errorMessage = null;
                        // On a non-OK result flag the reader may still send text; when present it
                        // is appended after ": " to the translated flag, and otherwise
                        // errorMessage stays null, which adds nothing to the concatenated message.
                        if (dataRead.ResultData?.Length > 0)
                            errorMessage = ": " + Encoding.ASCII.GetString(dataRead.ResultData).TrimEnd('\0');
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHardwareKey: " + Helper.TranslateResultFlag.Translate(dataRead.ResultFlag) + errorMessage, EnumMessageType.Error));
                        GetHardwareKeyGlowState = GlowBehavior.GlowState.None;
                    }
                }
                else
                {
                    // Keine Daten zurückgekommen
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHardwareKey: " + Resources.Timeout, EnumMessageType.Error));
                    GetHardwareKeyGlowState = GlowBehavior.GlowState.None;
                }
            }
            else
            {
                // Fehler bei ReaderErrorCode
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHardwareKey: " + Helper.TranslateReaderErrorCode.Translate(dataRead.ReaderErrorCode), EnumMessageType.Error));
                GetHardwareKeyGlowState = GlowBehavior.GlowState.None;
            }
            // Assigned after every branch, so the property is written exactly once per call,
            // either with the decoded key or with null.
            HardwareKey = hardwareKey;
        }

        /// <summary>
        /// Reads the license key and fills most license-related display state from it. The locals
        /// hold the fallbacks used when the key is not a license file: type LicenseFile until
        /// checked, tag and reader counts 0, license type ReaderStart. Decoding and the display
        /// string both use the current HardwareKey, so the hardware key must already be read;
        /// GetReleaseKeyTask keeps that order by calling GetHardwareKeyTask first.
        /// </summary>
        private async Task GetLicenseKeyTask()
        {
            string licenseKey = null;
            LicenseKeyType licenseKeyType = LicenseKeyType.LicenseFile;
            uint licenseKeyTagCnt = 0;
            uint licenseKeyReaderCnt = 0;
            LicenseType licenseType = LicenseType.ReaderStart;
            var dataRead = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.GetLicenseKey);
            if (dataRead.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!dataRead.Timeout)
                {
                    if (dataRead.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (dataRead.ResultData?.Length > 0)
                        {
                            licenseKey = Encoding.ASCII.GetString(dataRead.ResultData).TrimEnd('\0');
                            // The key type decides the whole path below: only a license file is
                            // decoded and parsed for import data, logs, GPIO and dates, while
                            // other types skip straight to the status switch further down.
                            licenseKeyType = LicenseKeyChecker.CheckLicenseKeyType(licenseKey);
                            if (licenseKeyType == LicenseKeyType.LicenseFile)
                            {
                                // Wenn Lizenzfile, Details auslesen
                                string licenseKeyDecode = LicenseKeyChecker.DecodeLicenseKeyRaw(licenseKey, HardwareKey);

                                // Normalises every line break to CRLF in two steps. The loop folds
                                // "\r\n", "\n\r" and lone "\n" into "\r" and repeats until a pass
                                // no longer shortens the text; the final Replace turns each "\r"
                                // into "\r\n". Example: "a\n\r\nb" (5 chars) becomes "a\n\rb",
                                // then "a\rb" in one pass, the next pass leaves it unchanged and
                                // ends the loop, and the result is "a\r\nb".
                                string newKey = licenseKeyDecode;
                                string oldKey;
                                do
                                {
                                    oldKey = newKey;
                                    newKey = oldKey.Replace("\r\n", "\r").Replace("\n\r", "\r").Replace("\n", "\r");
                                } while (newKey.Length < oldKey.Length);
                                oldKey = newKey.Replace("\r", "\r\n");

                                // Import Tags / UserGroup
                                try
                                {
                                    // The query is deferred, so it is evaluated by the ToList call
                                    // on the next line, and any exception from Substring surfaces
                                    // there inside this try. Each line with '=' and ':' is split
                                    // at the first of each: for "T=0A1B:Staff", '=' at 1 gives
                                    // startLeft 2, ':' at 6 gives lenLeft 4 and "0A1B", and
                                    // startRight 7 with lenRight 12 - 7 = 5 gives "Staff". A line
                                    // whose first ':' comes before its first '=' gives a negative
                                    // length, throws, and the empty catch leaves the display list
                                    // unchanged.
                                    LicenseImportTagsUserGroups =
                                        from line in oldKey.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                                        where line.Contains("=") & line.Contains(":")
                                        let startLeft = line.IndexOf("=", StringComparison.Ordinal) + 1
                                        let lenLeft = line.IndexOf(":", StringComparison.Ordinal) - startLeft
                                        let startRight = line.IndexOf(":", StringComparison.Ordinal) + 1
                                        let lenRight = line.Length - startRight
                                        select new AccessManagerImportTagUserGroupClass(line.Substring(startLeft, lenLeft).Trim()) { UserGroup = new AccessManagerUserGroupClass(-1, line.Substring(startRight, lenRight).Trim()) };
                                    // Forces the query and builds the "name : group" strings shown
                                    // in the view; each group is created with id -1 and only the
                                    // name taken from the line.
                                    RefreshLicenseImportTagsUserGroups = LicenseImportTagsUserGroups.Select(c => $"{c.Name} : {c.UserGroup.Name}").ToList();
                                }
                                catch { }

                                // Import IP-Adresses
                                try
                                {
                                    // Lines with ':' and '.' but no '=' are treated as uid/address
                                    // pairs; the '=' test keeps tag/user-group lines out of this
                                    // list. Split(':') on a line that contains ':' always yields
                                    // at least two parts, and only the first two are used.
                                    LicenseImportIPAddresses =
                                        from ipaddr in oldKey.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                                        where ipaddr.Contains(":") & ipaddr.Contains(".") & !ipaddr.Contains("=")
                                        let ipVal = ipaddr.Split(':')
                                        select new AccessManagerImportIpAddressClass { Uid = ipVal[0].Trim(), IpAddress = ipVal[1].Trim() };
                                    // The display text drops the first character of each stored
                                    // address before IPAddress.Parse; a value that does not then
                                    // parse throws FormatException, which the empty catch
                                    // swallows, leaving RefreshLicenseImportIPAddresses as it was.
                                    RefreshLicenseImportIPAddresses = LicenseImportIPAddresses.Select(c => $"{c.Uid} : {IPAddress.Parse(c.IpAddress.Substring(1)).ToString()}").ToList();
                                }
                                catch { }

                                // LogData
                                try
                                {
                                    // Each log list is cleared only when its matching check flag
                                    // is set; with a flag off, that list and its seven-day summary
                                    // are left untouched.
                                    if (LogLicenseDataCheckStatistic)
                                        Statistics.Clear();
                                    if (LogLicenseDataCheckPersons)
                                        Persons.Clear();

                                    if (LogLicenseDataCheckStatistic)
                                    {
                                        LogStatisticList.Clear();

                                        // Ermitteln der aktuellen Zeit für die Tage
                                        DateTime dayEnd = DateTime.Now;

                                        // aktuellen Tag auf 23:59:59 setzen
                                        dayEnd = dayEnd.Date +
                                                    TimeSpan.FromHours(23) +
                                                    TimeSpan.FromMinutes(59) +
                                                    TimeSpan.FromSeconds(59);

                                        // Alle interessanten Zeilen abrufen
                                        var allStatistics = from a in Statistics where a.Contains("LogDataStructure.LogStat.Date") select a;

                                        // 7 Tage in der Liste hinzufügen
                                        for (int i = 0; i < 7; i++)
                                        {
                                            // AddStatistic receives the filtered lines and one
                                            // day's end time; index 0 is today and index 6 is six
                                            // days back, so the list is always seven entries,
                                            // newest first.
                                            LogStatisticList.Add(AddStatistic(allStatistics, dayEnd.AddDays(-i)));
                                        }
                                    }
                                    if (LogLicenseDataCheckPersons)
                                    {
                                        LogPersonList.Clear();

                                        // Alle interessanten Zeilen abrufen
                                        var allPersons = from a in Persons where a.Contains("LogDataStructure.LogStat.Date") select a;

                                        // 7 Tage in der Liste hinzufügen
                                        for (int i = 0; i < 7; i++)
                                        {
                                            // Unlike the statistics loop, the person summary
                                            // receives the current time shifted back by i days
                                            // rather than the end of each day.
                                            LogPersonList.Add(AddPerson(allPersons, DateTime.Now.AddDays(-i)));
                                        }
                                    }
                                }
                                catch { }

                                // GPIO IN/OUT
                                try
                                {
                                    // Builds the GPIO display strings from the license GPIO lists:
                                    // inputs as "name : user group", outputs by name only.
                                    RefreshLicenseGPIOInput = LicenseGPIOInputs.Select(c => $"{c.Name} : {c.UserGroup}").ToList();
                                    RefreshLicenseGPIOOutput = LicenseGPIOOutputs.Select(c => $"{c.Name}").ToList();
                                    // Replication LeuchtenGruppe in OutputGPIOs
                                    foreach (var gpiOutput in LicenseGPIOOutputs)
                                    {
                                        // An output whose Name equals an input's Uid takes the
                                        // first matching input's UserGroup as its light group;
                                        // outputs without a matching input keep whatever light
                                        // group they already had.
                                        if (LicenseGPIOInputs.Where(i => i.Uid == gpiOutput.Name)?.Any() == true)
                                        {
                                            gpiOutput.XReaderV2LightGroup =
                                                (from input in LicenseGPIOInputs where input.Uid == gpiOutput.Name select input.UserGroup)
                                                .FirstOrDefault();
                                        }
                                    }

                                }
                                catch { }


                                // Datum eintragen
                                if (licenseKeyType == LicenseKeyType.LicenseFile)
                                {
                                    // Dates and counts are read again from the raw reply, not from
                                    // the decoded text, using GetMedData with a section's start
                                    // marker, end marker and key name.
                                    LicenseDataCreationDate = Encoding.ASCII.GetString(dataRead.ResultData).GetMedData("[Config<Infos]", "[Config>Infos]", "kLicenseCreationDate");

                                    // The validity field is parsed as an integer first: 0 and 1
                                    // are special values, any other number means the exact date
                                    // comes from the separate UTC field, and text that is not an
                                    // integer shows "information missing" with no glow.
                                    var validUntilIsValid = int.TryParse(Encoding.ASCII.GetString(dataRead.ResultData).GetMedData("[Config<Infos]", "[Config>Infos]", "kLicenseValidUntil"), out int validUntil);
                                    switch (validUntilIsValid)
                                    {
                                        case true:
                                            {
                                                switch (validUntil)
                                                {
                                                    // A value of 0 shows the infinity text and counts as
                                                    // valid.
                                                    case 0:
                                                        // das Datum von 0 wird als "nach unendlich" interpretiert
                                                        LicenseDataCreationValidUntil = Resources.InfinityWithoutUnit;
                                                        LicenseDataCreationValidUntilGlowState = GlowBehavior.GlowState.OK;
                                                        break;
                                                    // A value of 1 is shown with its own dedicated
                                                    // resource text and also counts as valid.
                                                    case 1:
                                                        // das Datum von 1 wird als "bis Deutschland Fußballeuropameister ist" interpretiert
                                                        LicenseDataCreationValidUntil = Resources.GermanyEURO2024Champion;
                                                        LicenseDataCreationValidUntilGlowState = GlowBehavior.GlowState.OK;
                                                        break;
                                                    default:
                                                        // For any other number the displayed text is first
                                                        // set to the raw UTC field, so when that field does
                                                        // not parse, the days-remaining text below wraps
                                                        // this raw UTC text rather than the integer.
                                                        LicenseDataCreationValidUntil = Encoding.ASCII.GetString(dataRead.ResultData).GetMedData("[Config<Infos]", "[Config>Infos]", "kLicenseValidUntilUtc");
                                                        // DateTime.TryParse uses the current culture; a
                                                        // string without an offset parses with Kind
                                                        // Unspecified, which ToLocalTime treats as UTC, so
                                                        // the shown time is shifted into local time.
                                                        switch (DateTime.TryParse(LicenseDataCreationValidUntil, out var validUntilDate))
                                                        {
                                                            case true:
                                                                LicenseDataCreationValidUntil = validUntilDate.ToLocalTime().ToString("G");
                                                                // The expiry check compares the current local time
                                                                // against the parsed value as parsed, not against
                                                                // the converted local value shown to the user.
                                                                if (DateTime.Now > validUntilDate)
                                                                {
                                                                    LicenseDataCreationValidUntilGlowState = GlowBehavior.GlowState.None;
                                                                }
                                                                else
                                                                {
                                                                    LicenseDataCreationValidUntilGlowState = GlowBehavior.GlowState.OK;
                                                                }
                                                                break;
                                                            case false:
                                                                // When the UTC field does not parse, the text
                                                                // becomes a German "still valid for N days" note
                                                                // built from the raw field, and the glow stays off.
                                                                LicenseDataCreationValidUntil = $"noch {LicenseDataCreationValidUntil} Tage gültig!";
                                                                LicenseDataCreationValidUntilGlowState = GlowBehavior.GlowState.None;
                                                                break;
                                                        }
                                                        break;
                                                }
                                            }
                                            break;
                                        case false:
                                            LicenseDataCreationValidUntil = Resources.InformationMissing;
                                            LicenseDataCreationValidUntilGlowState = GlowBehavior.GlowState.None;
                                            break;
                                    }
                                }
                                else
                                {
                                    LicenseDataCreationDate = Resources.InformationMissing;
                                    LicenseDataCreationValidUntil = Resources.InformationMissing;
                                    LicenseDataCreationValidUntilGlowState = GlowBehavior.GlowState.None;
                                }

                                if (licenseKeyType == LicenseKeyType.LicenseFile)
                                {
                                    // Same scheme as the license-file dates above, but read from
                                    // the reader/key section: 0 means unlimited, 1 uses the
                                    // dedicated text, other numbers use the UTC field, and a
                                    // non-integer shows "information missing".
                                    LicenseDataKeyCreationDate = Encoding.ASCII.GetString(dataRead.ResultData).GetMedData("[Config<License/Reader/Key]", "[Config>License/Reader/Key]", "kLicenseKeyCreationDate");

                                    var validUntilIsValid = int.TryParse(Encoding.ASCII.GetString(dataRead.ResultData).GetMedData("[Config<License/Reader/Key]", "[Config>License/Reader/Key]", "kLicenseKeyValidUntil"), out int validUntil);
                                    switch (validUntilIsValid)
                                    {
                                        case true:
                                            {
                                                switch (validUntil)
                                                {
                                                    case 0:
                                                        // das Datum von 0 wird als "nach unendlich" interpretiert
                                                        LicenseDataKeyCreationValidUntil = Resources.InfinityWithoutUnit;
                                                        LicenseDataKeyCreationValidUntilGlowState = GlowBehavior.GlowState.OK;
                                                        break;
                                                    case 1:
                                                        // das Datum von 1 wird als "bis Deutschland Fußballeuropameister ist" interpretiert
                                                        LicenseDataKeyCreationValidUntil = Resources.GermanyEURO2024Champion;
                                                        LicenseDataKeyCreationValidUntilGlowState = GlowBehavior.GlowState.OK;
                                                        break;
                                                    default:
                                                        LicenseDataKeyCreationValidUntil = Encoding.ASCII.GetString(dataRead.ResultData).GetMedData("[Config<License/Reader/Key]", "[Config>License/Reader/Key]", "kLicenseKeyValidUntilUtc");
                                                        switch (DateTime.TryParse(LicenseDataKeyCreationValidUntil, out var validUntilDate))
                                                        {
                                                            case true:
                                                                LicenseDataKeyCreationValidUntil = validUntilDate.ToLocalTime().ToString("G");
                                                                if (DateTime.Now > validUntilDate)
                                                                {
                                                                    LicenseDataKeyCreationValidUntilGlowState = GlowBehavior.GlowState.None;
                                                                }
                                                                else
                                                                {
                                                                    LicenseDataKeyCreationValidUntilGlowState = GlowBehavior.GlowState.OK;
                                                                }
                                                                break;
                                                            case false:
                                                                LicenseDataKeyCreationValidUntil = $"noch {LicenseDataKeyCreationValidUntil} Tage gültig!";
                                                                LicenseDataKeyCreationValidUntilGlowState = GlowBehavior.GlowState.None;
                                                                break;
                                                        }
                                                        break;
                                                }
                                            }
                                            break;
                                        case false:
                                            LicenseDataKeyCreationValidUntil = Resources.InformationMissing;
                                            LicenseDataKeyCreationValidUntilGlowState = GlowBehavior.GlowState.None;
                                            break;
                                    }
                                }
                                else
                                {
                                    LicenseDataKeyCreationDate = Resources.InformationMissing;
                                    LicenseDataKeyCreationValidUntil = Resources.InformationMissing;
                                    LicenseDataKeyCreationValidUntilGlowState = GlowBehavior.GlowState.None;
                                }

                                // The tag count is read only while OldLicenseKeyTagCnt is 0; once
                                // a non-zero count has been stored, later reads leave it unchanged
                                // and the local falls back to 0. Convert.ToUInt32 turns a null
                                // string into 0 and throws FormatException for non-numeric text,
                                // and nothing in this method catches that.
                                if (licenseKeyType == LicenseKeyType.LicenseFile && OldLicenseKeyTagCnt == 0)
                                {
                                    licenseKeyTagCnt = Convert.ToUInt32(Encoding.ASCII.GetString(dataRead.ResultData).GetMedData("[Config<License/Tags]", "[Config>License/Tags]", "kLicenseKeyCount"));
                                    OldLicenseKeyTagCnt = licenseKeyTagCnt;
                                }
                                else
                                {
                                    licenseKeyTagCnt = 0;
                                }


                                // Same latch as the tag count: the reader count is taken from the
                                // license file only while OldLicenseKeyReaderCnt is 0, and
                                // LicenseKeyReaderCount below is shown from the stored value.
                                if (licenseKeyType == LicenseKeyType.LicenseFile && OldLicenseKeyReaderCnt == 0)
                                {
                                    licenseKeyReaderCnt = Convert.ToUInt32(Encoding.ASCII.GetString(dataRead.ResultData).GetMedData("[Config<License/Reader/Key]", "[Config>License/Reader/Key]", "kLicenseKeyReaderCount"));
                                    OldLicenseKeyReaderCnt = licenseKeyReaderCnt;
                                }
                                else
                                {
                                    licenseKeyReaderCnt = 0;
                                }

                                if (licenseKeyType == LicenseKeyType.LicenseFile && OldLicenseType == 0)
                                {
                                    // Enum.TryParse accepts either a member name or a numeric
                                    // string, and anything else becomes LicenseType.Unknown; the
                                    // result is stored as a uint so later reads skip parsing while
                                    // it is non-zero.
                                    licenseType = Enum.TryParse(Encoding.ASCII.GetString(dataRead.ResultData).GetMedData("[Config<License/Reader/Key]", "[Config>License/Reader/Key]", "kLicenseType"), out LicenseType tmpLicenseType) ? tmpLicenseType : LicenseType.Unknown;
                                    OldLicenseType = (uint)licenseType;
                                }
                                else
                                {
                                    licenseType = LicenseType.Unknown;
                                }
                            }
                            // Datum eintragen
                            else
                            {
                                // A key that is not a license file carries no date sections, so
                                // all four date fields show "information missing" and both
                                // validity glows go off.
                                LicenseDataCreationDate = Resources.InformationMissing;
                                LicenseDataCreationValidUntil = Resources.InformationMissing;
                                LicenseDataCreationValidUntilGlowState = GlowBehavior.GlowState.None;
                                LicenseDataKeyCreationDate = Resources.InformationMissing;
                                LicenseDataKeyCreationValidUntil = Resources.InformationMissing;
                                LicenseDataKeyCreationValidUntilGlowState = GlowBehavior.GlowState.None;
                            }


                            // Erfolgreich
                            switch (licenseKeyType)
                            {
                                // Only the license-file case derives the glow from the checker's
                                // verdict on the key and hardware key; an expired, invalid or any
                                // other non-Ok verdict leaves the glow off.
                                case LicenseKeyType.LicenseFile:
                                    {
                                        // bei LicenseFile, Status im Textfeld anzeigen
                                        var licenseKeyString = LicenseKeyChecker.LicenseKeyDisplayString(licenseKey, HardwareKey);
                                        switch (licenseKeyString)
                                        {
                                            case LicenseKeyChecker.LicenseKeyString.Ok:
                                                GetLicenseKeyGlowState = GlowBehavior.GlowState.OK;
                                                break;
                                            case LicenseKeyChecker.LicenseKeyString.LicenseExpiredOrInvalid:
                                                GetLicenseKeyGlowState = GlowBehavior.GlowState.None;
                                                break;
                                            default:
                                                GetLicenseKeyGlowState = GlowBehavior.GlowState.None;
                                                break;
                                        }
                                        // The tag suffix uses the stored count, so a license with
                                        // 50 tags shows the translated verdict followed by " (" +
                                        // NumberOfTags + ": 50)", and a count of 0 adds nothing.
                                        LicenseKeyText = licenseKeyString.Translate();
                                        LicenseKeyText += OldLicenseKeyTagCnt > 0 ? $" ({Resources.NumberOfTags}: {OldLicenseKeyTagCnt})" : "";
                                        LicenseKeyReaderCount = (int)OldLicenseKeyReaderCnt;
                                        LicenseKeyTypeDescription = licenseType.Translate();
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetLicenseKey: " + Resources.Successful, EnumMessageType.Info));
                                    }
                                    break;
                                // For a plain license key the file branch above never ran, so
                                // licenseKeyTagCnt is still 0 here and the shown count always
                                // comes from LicenseKeyChecker.UsedCountTags. The glow stays off
                                // and the key string is made visible.
                                case LicenseKeyType.LicenseKey:
                                    GetLicenseKeyGlowState = GlowBehavior.GlowState.None;
                                    LicenseKeyStringIsVisible = true;
                                    // LicenseKey-Tags werden hier über den Verwendungszweck gesetzt, d.h. die Anzahl der zur Verwendung gekommenen Tags
                                    licenseKeyTagCnt = licenseKeyTagCnt > 0 ? licenseKeyTagCnt : (uint)LicenseKeyChecker.UsedCountTags;
                                    LicenseKeyText = licenseKeyType + " (" + Resources.NumberOfTags + ": " + licenseKeyTagCnt + ")";
                                    LicenseKeyTypeDescription = Resources.OldLicenseKeyUsed;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetLicenseKey: " + Resources.Successful, EnumMessageType.Info));
                                    break;
                                // An unrecognised format gets the unknown-key description and no
                                // glow, and unlike the two cases above it publishes no status
                                // message.
                                default:
                                    // unbekanntes Format
                                    GetLicenseKeyGlowState = GlowBehavior.GlowState.None;
                                    LicenseKeyText = licenseKeyType + " (" + Resources.NumberOfTags + ": " + licenseKeyTagCnt + ")";
                                    LicenseKeyTypeDescription = Resources.UnknownLicenseKeyUsed;
                                    break;
                            }
                        }
                        else
                        {
                            // Keine Daten zurückgekommen
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetLicenseKey: " + Resources.NoData, EnumMessageType.Warning));
                            // Success with an empty payload is reported as a warning rather than
                            // an error, and the text is reset to "not a configuration file", as in
                            // the failure branches below.
                            GetLicenseKeyGlowState = GlowBehavior.GlowState.None;
                            LicenseKeyText = Resources.NotAConfigurationFile;
                        }
                    }
                    else
                    {
                        // Fehler
                        string errorMessage = null;
                        if (dataRead.ResultData?.Length > 0)
                            errorMessage = ": " + Encoding.ASCII.GetString(dataRead.ResultData).TrimEnd('\0');
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetLicenseKey: " + Helper.TranslateResultFlag.Translate(dataRead.ResultFlag) + errorMessage, EnumMessageType.Error));
                        GetLicenseKeyGlowState = GlowBehavior.GlowState.None;
                        LicenseKeyText = Resources.NotAConfigurationFile;
                    }
                }
                else
                {
                    // Keine Daten zurückgekommen
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetLicenseKey: " + Resources.Timeout, EnumMessageType.Error));
                    GetLicenseKeyGlowState = GlowBehavior.GlowState.None;
                    LicenseKeyText = Resources.NotAConfigurationFile;
                }
            }
            else
            {
                // Fehler bei ReaderErrorCode
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetLicenseKey: " + Helper.TranslateReaderErrorCode.Translate(dataRead.ReaderErrorCode), EnumMessageType.Error));
                GetLicenseKeyGlowState = GlowBehavior.GlowState.None;
                LicenseKeyText = Resources.NotAConfigurationFile;
            }
        }

        /// <summary>
        /// Sends LicenseKey to the reader as an ASCII string with a NUL terminator; string + char
        /// concatenation turns a null LicenseKey into just "\0". Characters outside ASCII are sent
        /// as '?'.
        /// </summary>
        private async Task SetLicenseKeyTask()
        {
            var dataRead = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.SetLicenseKey, Encoding.ASCII.GetBytes(LicenseKey + '\0'));
            if (dataRead.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!dataRead.Timeout)
                {
                    if (dataRead.ResultFlag == tResultFlag.NOERROR)
                    {
                        // Erfolgreich
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetLicenseKey: " + Resources.Successful, EnumMessageType.Info));
                        SetLicenseKeyGlowState = GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        // Fehler
                        string errorMessage = null;
                        // A failed write may carry reader text; it is appended to the translated
                        // flag in the same way as in the read commands.
                        if (dataRead.ResultData?.Length > 0)
                            errorMessage = ": " + Encoding.ASCII.GetString(dataRead.ResultData).TrimEnd('\0');
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetLicenseKey: " + Helper.TranslateResultFlag.Translate(dataRead.ResultFlag) + errorMessage, EnumMessageType.Error));
                        SetLicenseKeyGlowState = GlowBehavior.GlowState.None;
                    }
                }
                else
                {
                    // Keine Daten zurückgekommen
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetLicenseKey: " + Resources.Timeout, EnumMessageType.Error));
                    SetLicenseKeyGlowState = GlowBehavior.GlowState.None;
                }
            }
            else
            {
                // Fehler bei ReaderErrorCode
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetLicenseKey: " + Helper.TranslateReaderErrorCode.Translate(dataRead.ReaderErrorCode), EnumMessageType.Error));
                SetLicenseKeyGlowState = GlowBehavior.GlowState.None;
            }
        }

        /// <summary>
        /// Asks the reader to release its license and shows the returned release key in ReleaseKey.
        /// The result is null on any failure, which clears a previously shown key.
        /// </summary>
        private async Task GetReleaseKeyTask()
        {
            string releaseKey = null;
            var dataRead = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.ReleaseLicenseKey);
            if (dataRead.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!dataRead.Timeout)
                {
                    if (dataRead.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (dataRead.ResultData?.Length > 0)
                        {
                            // After a successful release the hardware key is read again before the
                            // license key, because GetLicenseKeyTask decodes with HardwareKey; the
                            // success message is published only after both reads have finished.
                            releaseKey = Encoding.ASCII.GetString(dataRead.ResultData).TrimEnd('\0');
                            // HardwareKey erneut lesen
                            await GetHardwareKeyTask();
                            // GetLicenseKey
                            await GetLicenseKeyTask();
                            // Erfolgreich
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetReleaseKey: " + Resources.Successful, EnumMessageType.Info));
                            GetReleaseKeyGlowState = GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            // Keine Daten zurückgekommen
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetReleaseKey: " + Resources.NoData, EnumMessageType.Error));
                            GetReleaseKeyGlowState = GlowBehavior.GlowState.None;
                        }
                    }
                    else
                    {
                        // Fehler bei GetReleaseKey
                        string errorMessage = null;
                        if (dataRead.ResultData?.Length > 0)
                            errorMessage = ": " + Encoding.ASCII.GetString(dataRead.ResultData).TrimEnd('\0');
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetReleaseKey: " + Helper.TranslateResultFlag.Translate(dataRead.ResultFlag) + errorMessage, EnumMessageType.Error));
                        GetReleaseKeyGlowState = GlowBehavior.GlowState.None;
                    }
                }
                else
                {
                    // Keine Daten zurückgekommen GetReleaseKey
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetReleaseKey: " + Resources.Timeout, EnumMessageType.Error));
                    GetReleaseKeyGlowState = GlowBehavior.GlowState.None;
                }
            }
            else
            {
                // Fehler bei ReaderErrorCode GetReleaseKey
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetReleaseKey: " + Helper.TranslateReaderErrorCode.Translate(dataRead.ReaderErrorCode), EnumMessageType.Error));
                GetReleaseKeyGlowState = GlowBehavior.GlowState.None;
            }
            // Assigned once after all branches, mirroring GetHardwareKeyTask.
            ReleaseKey = releaseKey;
        }

        /// <summary>
        /// Reacts only to LicenseKeyChanged messages, and only while IsAlive is true. The GPIO
        /// refresh runs on a thread-pool task that is not awaited, so the handler returns a
        /// completed task right away and the publisher does not wait for the refresh.
        /// </summary>
        public Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            if (caliburnMessage.MessageType == Caliburn.EnumMessageType.LicenseKeyChanged)
            {
                if (IsAlive == true)
                {
                    Task.Run(async () =>
                    {
                        // The input list is rebuilt synchronously before the output list is
                        // awaited, so the two properties are updated one after the other, not at
                        // the same moment.
                        GPIOCardsInput = RefreshGPIOCardsInput();
                        GPIOCardsOutput = await RefreshGPIOCardsOutputTask();
                    });
                }
            }
            return Task.CompletedTask;
        }
    }
}
