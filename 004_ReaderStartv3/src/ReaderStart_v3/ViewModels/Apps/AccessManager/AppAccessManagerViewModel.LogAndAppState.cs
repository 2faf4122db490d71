/*
 * Exports the access-manager log list to a CSV or XML file, reads and writes the reader's log
 * settings and schema version, and refreshes or clears the view model's data as it starts, stops,
 * activates and deactivates. Every reader call goes through ReaderFunctions.AccessManagerTask and
 * returns a result with an error code, a timeout flag, a result flag and optional data bytes. The
 * Get and Set methods check these in that order and stop at the first failure. Each branch
 * publishes one status message on the event aggregator and sets the matching glow state, except
 * GetSchemaVersionTask, which reports nothing. DoAfterStart and DoOnActivate run the same refresh
 * sequence, and DoAfterStop resets the selection to -1 so the next start selects index 0.
 * DoOnActivate subscribes to the aggregator and DoOnDeactivate unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderFunctions = ReaderFunctionsClass.ReaderFunctions;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    internal partial class AppAccessManagerViewModel : AppLicenseManagementClass, IHandle<CaliburnMessageClass>
    {
        #region LogSaveToCSV
        /// <summary>
        /// Builds a default file name from the chosen log range and asks the user for a target
        /// through a save dialog owned by the main window. Nothing is written, published or shown
        /// if the dialog is cancelled.
        /// </summary>
        private async Task LogSaveToCSVTask()
        {
            // The from and to parts are each zero-padded to yyyyMMddHHmmss form, so hours 9,
            // minutes 5 and seconds 3 become "090503". The reader serial number is added after an
            // underscore only when it is not blank. ReplaceInvalidChars is applied to the whole
            // name, serial part included.
            string fileName = string.Format("AccessManagerLog_{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}_{6:D4}{7:D2}{8:D2}{9:D2}{10:D2}{11:D2}{12}.csv", _logFromDate.Year, _logFromDate.Month, _logFromDate.Day, _logFromTime.Hours, _logFromTime.Minutes, _logFromTime.Seconds, _logToDate.Year, _logToDate.Month, _logToDate.Day, _logToTime.Hours, _logToTime.Minutes, _logToTime.Seconds, string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? string.Empty : $"_{GlobalReader.ReaderSerialNumber}").ReplaceInvalidChars();

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                FileName = fileName,
                Filter = $"CSV|*.csv",
            };

            // ShowDialog returns bool?, so a closed or cancelled dialog (false or null) skips the
            // export entirely, and the glow state keeps its old value.
            var result = saveFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);

            if (result == true)
            {
                // Each log entry becomes one line of six semicolon-separated fields with no header
                // row, and the fields are interpolated as they are. Lines are joined by
                // Environment.NewLine, so the last line has no line break. A null Logs produces an
                // empty text, which is still written and reported as successful.
                string text = Logs == null ? string.Empty : string.Join(Environment.NewLine,
                    Logs.Select(c =>
                    {
                        return $"{c.Id};{c.Name};{c.ReadPoint};{c.Date};{c.Time};{c.DateTimeKind}";
                    }
                ));

                // CreateText reports a failure by returning the exception instead of throwing it,
                // so success is detected by testing for null below.
                Exception? exception = ReaderStartV3.Helper.FileHandling.CreateText(saveFileDialog.FileName, text);

                DialogViewModel<MessageBoxResult> messageBoxViewModel;

                if (exception == null)
                {
                    // On success the glow, the status bar message and the message box all report
                    // the same "saved" text.
                    LogSaveToCSVGlowState = Effects.GlowBehavior.GlowState.OK;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(ReaderStartV3.Properties.Resources.SaveToFile + ": " + ReaderStartV3.Properties.Resources.Successful, ReaderStartV3.Classes.EnumMessageType.Info));

                    messageBoxViewModel = new ReaderStartV3.ViewModels.WindowMessageBoxViewModel(ReaderStartV3.Properties.Resources.SaveToFile + ": " + ReaderStartV3.Properties.Resources.Successful);
                }
                else
                {
                    LogSaveToCSVGlowState = Effects.GlowBehavior.GlowState.Error;

                    // The status bar shows only the exception message, while the message box gets
                    // the whole exception object.
                    await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(exception.Message, ReaderStartV3.Classes.EnumMessageType.Error));

                    messageBoxViewModel = new ReaderStartV3.ViewModels.WindowMessageBoxViewModel(exception);
                }

                // The message box is awaited after either branch, so the task does not finish
                // until the user closes it.
                await _dialogManager.ShowDialogAsync(messageBoxViewModel);
            }
        }
        #endregion LogSaveToCSV

        #region LogSaveToXML
        /// <summary>
        /// Does the same export as the CSV version, but writes XML with XmlSerializer and uses
        /// try/catch to detect failure instead of a returned exception.
        /// </summary>
        private async Task LogSaveToXMLTask()
        {
            // Uses the same name scheme as the CSV export, except that the extension is .xml.
            string fileName = string.Format("AccessManagerLog_{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}_{6:D4}{7:D2}{8:D2}{9:D2}{10:D2}{11:D2}{12}.xml", _logFromDate.Year, _logFromDate.Month, _logFromDate.Day, _logFromTime.Hours, _logFromTime.Minutes, _logFromTime.Seconds, _logToDate.Year, _logToDate.Month, _logToDate.Day, _logToTime.Hours, _logToTime.Minutes, _logToTime.Seconds, string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? string.Empty : $"_{GlobalReader.ReaderSerialNumber}").ReplaceInvalidChars();

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                FileName = fileName,
                Filter = $"XML|*.xml",
            };

            var result = saveFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);

            if (result == true)
            {
                DialogViewModel<MessageBoxResult> messageBoxViewModel;

                // The try covers creating the serializer, opening the file, serializing and
                // publishing the success status, so a throw at any of these steps goes to the
                // error branch.
                try
                {
                    // The serializer is built for List<AccessManagerLogClass> and named root
                    // "LogEntries", so the root element is <LogEntries> and not the default name
                    // XmlSerializer derives from the list type.
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<AccessManagerLogClass>), new System.Xml.Serialization.XmlRootAttribute("LogEntries"));
                    // The StreamWriter creates or overwrites the file before Logs is checked. When
                    // Logs is null the result is an empty file, and the success path still runs.
                    using (var writer = new System.IO.StreamWriter(saveFileDialog.FileName))
                    {
                        // An XmlSerializerNamespaces holding one empty prefix mapped to an empty
                        // namespace stops XmlSerializer from adding its default xsi and xsd
                        // declarations to the root element.
                        var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                        ns.Add(string.Empty, string.Empty);
                        if (Logs != null)
                        {
                            serializer.Serialize(writer, Logs, ns);
                        }
                    }

                    // This point is reached only after the using block has disposed the writer, so
                    // the file is flushed and closed before success is reported.
                    LogSaveToXMLGlowState = Effects.GlowBehavior.GlowState.OK;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(ReaderStartV3.Properties.Resources.SaveToFile + ": " + ReaderStartV3.Properties.Resources.Successful, ReaderStartV3.Classes.EnumMessageType.Info));

                    messageBoxViewModel = new ReaderStartV3.ViewModels.WindowMessageBoxViewModel(ReaderStartV3.Properties.Resources.SaveToFile + ": " + ReaderStartV3.Properties.Resources.Successful);
                }
                catch (Exception except)
                {
                    // Any exception, whether from I/O, serialization or publishing, sets the error
                    // glow and is shown both in the status bar and in the message box.
                    LogSaveToXMLGlowState = Effects.GlowBehavior.GlowState.Error;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(except.Message, ReaderStartV3.Classes.EnumMessageType.Error));

                    messageBoxViewModel = new ReaderStartV3.ViewModels.WindowMessageBoxViewModel(except);
                }

                await _dialogManager.ShowDialogAsync(messageBoxViewModel);
            }
        }
        #endregion LogSaveToXML

        #region Get LogEnabled
        /// <summary>
        /// Reads the reader's log-enabled flag and stores it in LogEnabled. The local starts as
        /// null and is assigned to the property in every path, so any failure clears LogEnabled
        /// instead of keeping the previous value.
        /// </summary>
        private async Task GetLogEnabledTask()
        {
            bool? logEnabled = null;

            // Passes no payload, because the request takes no input data.
            var result = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.GetLogEnabled, null, -1, -1);

            // The checks are nested as error code, then timeout, then result flag, then data. Each
            // level has its own status text: translated error code, Timeout, translated result
            // flag, or NoData.
            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        // With a null ResultData the lifted comparison is false, so a missing
                        // array and an empty array both take the NoData branch.
                        if (result.ResultData?.Length > 0)
                        {
                            // BitConverter.ToBoolean reads only the first byte; 0 gives false and
                            // any nonzero value gives true.
                            logEnabled = BitConverter.ToBoolean(result.ResultData, 0);

                            await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogEnabled: " + ReaderStartV3.Properties.Resources.Successful, ReaderStartV3.Classes.EnumMessageType.Info));

                            GetLogEnabledGlowState = Effects.GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogEnabled: " + ReaderStartV3.Properties.Resources.NoData, ReaderStartV3.Classes.EnumMessageType.Error));

                            GetLogEnabledGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogEnabled: " + ReaderStartV3.Helper.TranslateResultFlag.Translate(result.ResultFlag), ReaderStartV3.Classes.EnumMessageType.Error));

                        GetLogEnabledGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogEnabled: " + ReaderStartV3.Properties.Resources.Timeout, ReaderStartV3.Classes.EnumMessageType.Error));

                    GetLogEnabledGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogEnabled: " + ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), ReaderStartV3.Classes.EnumMessageType.Error));

                GetLogEnabledGlowState = Effects.GlowBehavior.GlowState.Error;
            }

            LogEnabled = logEnabled;
        }
        #endregion Get LogEnabled

        #region SetLogEnabled
        /// <summary>
        /// Writes LogEnabled back to the reader. When _logEnabled is null the method returns
        /// without a reader call, status message or glow change.
        /// </summary>
        private async Task SetLogEnabledTask()
        {
            if (_logEnabled != null)
            {
                // BitConverter.GetBytes(bool) yields one byte, 1 for true and 0 for false, which
                // matches the one-byte decoding in GetLogEnabledTask.
                var data = BitConverter.GetBytes(_logEnabled.Value);

                var result = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.SetLogEnabled, data, -1, -1);

                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (result.Timeout == false)
                    {
                        if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogEnabled: " + ReaderStartV3.Properties.Resources.Successful, ReaderStartV3.Classes.EnumMessageType.Info));

                            SetLogEnabledGlowState = Effects.GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogEnabled: " + ReaderStartV3.Helper.TranslateResultFlag.Translate(result.ResultFlag), ReaderStartV3.Classes.EnumMessageType.Error));

                            SetLogEnabledGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogEnabled: " + ReaderStartV3.Properties.Resources.Timeout, ReaderStartV3.Classes.EnumMessageType.Error));

                        SetLogEnabledGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogEnabled: " + ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), ReaderStartV3.Classes.EnumMessageType.Error));

                    SetLogEnabledGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
        }
        #endregion SetLogEnabled

        #region Get SchemaVersion
        /// <summary>
        /// Asks the reader's database for the SchemaVersion entry and stores the parsed number in
        /// SchemaVersion. Unlike the other reader calls, it publishes no status and sets no glow.
        /// It falls back to 0 whenever any check or the parse fails.
        /// </summary>
        private async Task GetSchemaVersionTask()
        {
            int schemaVersion = 0;

            // Get SchemaVersion

            byte[] data = Encoding.UTF8.GetBytes("SELECT Value FROM DBInfo WHERE Key=\"SchemaVersion\"\0");

            // The query text is sent as UTF-8 with a trailing NUL through the SQLTableCommand
            // request, using the same call pattern as the other commands.
            var result = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.SQLTableCommand, data, -1, -1);

            // All four result checks are combined into one condition here, because a failure at
            // any of them just leaves the version at 0.
            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR && result.Timeout == false && result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
            {
                // The reply needs more than 7 bytes because it starts with two 4-byte
                // little-endian integers, a type and a value, followed by text.
                if (result.ResultData?.Length > 7)
                {
                    int resultType = result.ResultData[0];

                    // Assembles the bytes least significant first, so the header bytes 02 01 00 00
                    // decode to 2 + (1 << 8) = 258.
                    resultType |= result.ResultData[1] << 8;
                    resultType |= result.ResultData[2] << 16;
                    resultType |= result.ResultData[3] << 24;

                    int resultValue = result.ResultData[4];

                    resultValue |= result.ResultData[5] << 8;
                    resultValue |= result.ResultData[6] << 16;
                    resultValue |= result.ResultData[7] << 24;

                    // Everything after the 8-byte header is decoded as UTF-8 and split on NUL into
                    // separate text segments.
                    var resultValues = Encoding.UTF8.GetString(result.ResultData.Skip(8).ToArray()).Split('\0');

                    // Only a type of 1 combined with a value of 1 is used. Any other pair leaves
                    // schemaVersion at 0.
                    if (resultType == 1)
                    {
                        if (resultValue == 1)
                        {
                            // The value doubles as the segment index, so this parses the second
                            // NUL-separated segment. A TryParse failure writes 0 to schemaVersion
                            // through the out parameter.
                            int.TryParse(resultValues[resultValue], out schemaVersion);
                        }
                    }
                }
            }

            SchemaVersion = schemaVersion;
        }
        #endregion

        #region DoAfterStart
        /// <summary>
        /// Builds the input side of the GPIO cards locally, without a reader call. It makes one
        /// card named "GPIO" with index 0, whose entries come from GlobalReader.Inputs with false
        /// as the third argument. A null Inputs gives an empty entry list.
        /// </summary>
        private List<AccessManagerGPIOCardClass> RefreshGPIOCardsInput()
        {
            List<AccessManagerGPIOCardClass> accessManagerGPIOCards = new List<AccessManagerGPIOCardClass>();

            // #GPIO

            accessManagerGPIOCards.Add(new AccessManagerGPIOCardClass("GPIO", 0, new List<ReaderStartV3.Interfaces.IKeyValue>(GlobalReader.Inputs?.Select(c => new AccessManagerGPIOInputClass(c.Description, c.Number, false)) ?? Array.Empty<AccessManagerGPIOInputClass>())));

            return accessManagerGPIOCards;
        }

        /// <summary>
        /// Runs once the app has started, in a fixed order: version, schema version, input cards,
        /// output cards (fetched asynchronously), then selection.
        /// </summary>
        public override async Task DoAfterStart()
        {
            await GetAppVersionTask();
            await GetSchemaVersionTask();

            GPIOCardsInput = RefreshGPIOCardsInput();
            GPIOCardsOutput = await RefreshGPIOCardsOutputTask();

            // A selection of -1, as left by DoAfterStop, is replaced by index 0 through the
            // property. An existing selection is kept, and SelectedIndexChanged is called directly
            // with it instead of assigning the property again.
            if (_selectedIndex == -1)
            {
                SelectedIndex = 0;
            }
            else
            {
                await SelectedIndexChanged(_selectedIndex);
            }
        }
        #endregion DoAfterStart

        #region DoAfterStop
        /// <summary>
        /// Resets the selection to -1 and sets every reader-backed collection, including the log
        /// list and both GPIO card lists, to null. It then defers to the base implementation.
        /// </summary>
        public override Task DoAfterStop()
        {
            // Setting -1 is what later makes DoAfterStart and DoOnActivate choose index 0 instead
            // of re-applying a stale index.
            SelectedIndex = -1;
            TagUserGroups = null;
            UserGroups = null;
            Outputs = null;
            ReadPointUserGroupOutputs = null;
            Inputs = null;
            ReadPointInputs = null;
            ReadPoints = null;
            ReadPointAntennas = null;
            GPIOCardsInput = null;
            GPIOCardsOutput = null;
            Logs = null;

            return base.DoAfterStop();
        }
        #endregion DoAfterStop

        #region DoOnActivate
        /// <summary>
        /// Subscribes this view model to the event aggregator on the UI thread before anything
        /// else, so that it receives CaliburnMessageClass messages while active.
        /// </summary>
        public override async Task DoOnActivate()
        {
            _eventAggregator.SubscribeOnUIThread(this);

            // The refresh runs only when IsAlive is true. A null or false IsAlive still leaves the
            // subscription in place but loads nothing.
            if (IsAlive != null)
            {
                if (IsAlive == true)
                {
                    // Repeats the DoAfterStart sequence in the same order, including the handling
                    // of a -1 selection.
                    await GetAppVersionTask();
                    await GetSchemaVersionTask();
                    GPIOCardsInput = RefreshGPIOCardsInput();
                    GPIOCardsOutput = await RefreshGPIOCardsOutputTask();

                    if (_selectedIndex == -1)
                    {
                        SelectedIndex = 0;
                    }
                    else
                    {
                        await SelectedIndexChanged(_selectedIndex);
                    }
                }
            }
        }
        #endregion DoOnActivate

        #region DoOnDeactivate
        /// <summary>
        /// Removes the subscription made in DoOnActivate, so a deactivated view model stops
        /// handling aggregator messages.
        /// </summary>
        public override Task DoOnDeactivate()
        {
            _eventAggregator.Unsubscribe(this);

            return base.DoOnDeactivate();
        }
        #endregion DoOnDeactivate

        #region Get LogDelay
        /// <summary>
        /// Reads the log delay as a 4-byte little-endian unsigned value. LogDelay is changed only
        /// on success, so every failure path keeps the previously shown value.
        /// </summary>
        private async Task GetLogDelayTask()
        {
            var result = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.GetLogDelay, null, -1, -1);

            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        // At least four bytes are required; a null or shorter ResultData takes the
                        // NoData branch.
                        if (result.ResultData?.Length > 3)
                        {
                            // Each byte is cast to UInt32 before shifting, so a high top byte
                            // stays unsigned. The bytes E8 03 00 00 give 0x3E8 = 1000, and FF in
                            // the last byte contributes 0xFF000000.
                            UInt32 logDelay = result.ResultData[0];

                            logDelay |= ((UInt32)result.ResultData[1] << 8);
                            logDelay |= ((UInt32)result.ResultData[2] << 16);
                            logDelay |= ((UInt32)result.ResultData[3] << 24);

                            LogDelay = logDelay;

                            await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogDelay: " + ReaderStartV3.Properties.Resources.Successful, ReaderStartV3.Classes.EnumMessageType.Info));

                            GetLogDelayGlowState = Effects.GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogDelay: " + ReaderStartV3.Properties.Resources.NoData, ReaderStartV3.Classes.EnumMessageType.Error));

                            GetLogDelayGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogDelay: " + ReaderStartV3.Helper.TranslateResultFlag.Translate(result.ResultFlag), ReaderStartV3.Classes.EnumMessageType.Error));

                        GetLogDelayGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogDelay: " + ReaderStartV3.Properties.Resources.Timeout, ReaderStartV3.Classes.EnumMessageType.Error));

                    GetLogDelayGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogDelay: " + ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), ReaderStartV3.Classes.EnumMessageType.Error));

                GetLogDelayGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }
        #endregion Get LogDelay

        #region SetLogDelay
        /// <summary>
        /// Sends _logDelay to the reader as four bytes, least significant first. There is no null
        /// or range check, so the current field value is always sent.
        /// </summary>
        private async Task SetLogDelayTask()
        {
            // Each byte cast keeps only the low 8 bits of the shifted value, so 1000 becomes E8 03
            // 00 00, the same layout that GetLogDelayTask decodes.
            byte[] data = new byte[4] { (byte)_logDelay, (byte)(_logDelay >> 8), (byte)(_logDelay >> 16), (byte)(_logDelay >> 24) };

            var result = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.SetLogDelay, data, -1, -1);

            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogDelay: " + ReaderStartV3.Properties.Resources.Successful, ReaderStartV3.Classes.EnumMessageType.Info));

                        SetLogDelayGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogDelay: " + ReaderStartV3.Helper.TranslateResultFlag.Translate(result.ResultFlag), ReaderStartV3.Classes.EnumMessageType.Error));

                        SetLogDelayGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogDelay: " + ReaderStartV3.Properties.Resources.Timeout, ReaderStartV3.Classes.EnumMessageType.Error));

                    SetLogDelayGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogDelay: " + ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), ReaderStartV3.Classes.EnumMessageType.Error));

                SetLogDelayGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }
        #endregion SetLogDelay

        #region Get LogDelayMode
        /// <summary>
        /// Reads the log delay mode as a 4-byte little-endian code and maps it to one of the known
        /// modes. Like GetLogDelayTask, it changes LogDelayMode only on success.
        /// </summary>
        private async Task GetLogDelayModeTask()
        {
            var result = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.GetLogDelayMode, null, -1, -1);

            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        if (result.ResultData?.Length > 3)
                        {
                            UInt32 logDelayMode = result.ResultData[0];

                            logDelayMode |= ((UInt32)result.ResultData[1] << 8);
                            logDelayMode |= ((UInt32)result.ResultData[2] << 16);
                            logDelayMode |= ((UInt32)result.ResultData[3] << 24);

                            // The code is matched against the UInt32 form of each entry's Value in
                            // LogDelayModes. If no entry matches, FirstOrDefault returns the
                            // element type's default, and that becomes LogDelayMode.
                            LogDelayMode = AccessManagerLogDelayModeClass.LogDelayModes.FirstOrDefault(c => ((UInt32)c.Value) == logDelayMode);

                            await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogDelayMode: " + ReaderStartV3.Properties.Resources.Successful, ReaderStartV3.Classes.EnumMessageType.Info));

                            GetLogDelayModeGlowState = Effects.GlowBehavior.GlowState.OK;
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogDelayMode: " + ReaderStartV3.Properties.Resources.NoData, ReaderStartV3.Classes.EnumMessageType.Error));

                            GetLogDelayModeGlowState = Effects.GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogDelayMode: " + ReaderStartV3.Helper.TranslateResultFlag.Translate(result.ResultFlag), ReaderStartV3.Classes.EnumMessageType.Error));

                        GetLogDelayModeGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogDelayMode: " + ReaderStartV3.Properties.Resources.Timeout, ReaderStartV3.Classes.EnumMessageType.Error));

                    GetLogDelayModeGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": GetLogDelayMode: " + ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), ReaderStartV3.Classes.EnumMessageType.Error));

                GetLogDelayModeGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }
        #endregion Get LogDelayMode

        #region SetLogDelayMode
        /// <summary>
        /// Unlike the other setters, it takes the mode to send as a parameter instead of reading a
        /// field.
        /// </summary>
        private async Task SetLogDelayModeTask(AccessManagerLogDelayModeClass logDelayMode)
        {
            // The mode's Value is cast to UInt32 and split into four bytes, least significant
            // first. This mirrors the decoding in GetLogDelayModeTask, so a mode read back
            // compares equal to the one sent.
            byte[] data = new byte[4] { (byte)(UInt32)logDelayMode.Value, (byte)(((UInt32)logDelayMode.Value) >> 8), (byte)(((UInt32)logDelayMode.Value) >> 16), (byte)(((UInt32)logDelayMode.Value) >> 24) };

            // Uses the same nested checks and status and glow reporting as SetLogDelayTask, but
            // under the SetLogDelayMode labels.
            var result = await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.SetLogDelayMode, data, -1, -1);

            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogDelayMode: " + ReaderStartV3.Properties.Resources.Successful, ReaderStartV3.Classes.EnumMessageType.Info));

                        SetLogDelayModeGlowState = Effects.GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogDelayMode: " + ReaderStartV3.Helper.TranslateResultFlag.Translate(result.ResultFlag), ReaderStartV3.Classes.EnumMessageType.Error));

                        SetLogDelayModeGlowState = Effects.GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogDelayMode: " + ReaderStartV3.Properties.Resources.Timeout, ReaderStartV3.Classes.EnumMessageType.Error));

                    SetLogDelayModeGlowState = Effects.GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new ReaderStartV3.Classes.StatusDataClass(Name + ": SetLogDelayMode: " + ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), ReaderStartV3.Classes.EnumMessageType.Error));

                SetLogDelayModeGlowState = Effects.GlowBehavior.GlowState.Error;
            }
        }
        #endregion SetLogDelayMode
    }
}
