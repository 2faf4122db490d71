/*
 * Drives a dialog that reads a reader configuration XML file and writes its parameter sets to the
 * connected reader. Setting Filename runs CheckFile, which marks which of the eight elements
 * ParameterSet0 to ParameterSet7 exist and preselects them. Load then runs
 * LoadReaderConfigurationAsync, which remembers the active parameter set, activates each selected
 * set, writes its parameters through ReaderFunctions, saves the set and finally restores the
 * remembered one. The flags IsBusy, Pause and Cancel tie the running loader to CancelLoad and
 * CloseDialog: Pause holds the loader while a confirmation is shown, and Cancel makes it stop. The
 * Can* properties are re-announced from the IsBusy, Cancel and FileOK setters and from per-item
 * handlers attached in OnActivateAsync, which keeps the dialog's commands enabled or disabled
 * correctly.
 */
using Caliburn.Micro;
using Effects;
using MahApps.Metro.Controls;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Properties;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a fresh instance for every import, so each opened dialog starts
    /// with its own file, selection and error list.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowLoadReaderConfigurationFromFileViewModel : DialogViewModel
    {
        #region Properties
        /// <summary>
        /// Used only at the end of a load, to publish a message when at least one parameter was
        /// written successfully.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Shows the confirmation and result message boxes; all of these calls are awaited.
        /// </summary>
        private readonly Interfaces.IDialogManager _dialogManager;
        /// <summary>
        /// Display state of one slot; the position in ParameterSets is the slot number and matches
        /// the element name ParameterSet{index} in the file.
        /// </summary>
        public class ParameterSetVisualClass : PropertyChangedBase
        {
            /// <summary>
            /// Flag is the ParametersSet selected or not
            /// </summary>
            private bool _selected;
            /// <summary>
            /// Set by CheckFile for each set found, and changed by SelectAll, SelectNone or the
            /// user; the loader writes only slots where this is true.
            /// </summary>
            public bool Selected
            {
                get => this._selected;
                set => this.Set(ref this._selected, value);
            }
   

            /// <summary>
            /// Flag is the ParameterSet available or not
            /// </summary>
            private bool _available = false;
            /// <summary>
            /// True only when CheckFile found a matching ParameterSet element; SelectAll and
            /// SelectNone change only available slots.
            /// </summary>
            public bool Available
            {
                get => this._available;
                set => this.Set(ref this._available, value);
            }

            /// <summary>
            /// Comment of the ParameterSet
            /// </summary>
            private string _comment;
            /// <summary>
            /// Taken from a Comment attribute when there is one, otherwise from a Comment child
            /// element, otherwise null.
            /// </summary>
            public string Comment
            {
                get => this._comment;
                set => this.Set(ref this._comment, value);
            }

            /// <summary>
            /// Flag is the parameter set is gets loaded
            /// </summary>
            private bool _isBusy;
            /// <summary>
            /// True only while the loader is working on this slot, and cleared again for every slot
            /// when the load ends.
            /// </summary>
            public bool IsBusy
            { 
                get => this._isBusy;
                set => this.Set(ref this._isBusy, value);
            }

            /// <summary>
            /// Flag is the parameter set is loaded afterwards
            /// </summary>
            private bool _done;
            /// <summary>
            /// Reset to false at the start of each load, then set to true only when this slot was
            /// handled without a cancel and without a fatal error.
            /// </summary>
            public bool Done
            {
                get => this._done;
                set => this.Set(ref this._done, value);
            }


        }

        /// <summary>
        /// The set of parameter set for the reader.
        /// </summary>
        public BindableCollection<ParameterSetVisualClass> ParameterSets { get; } = new BindableCollection<ParameterSetVisualClass>(Enumerable.Range(0, 8).Select(_ => new ParameterSetVisualClass()));

        /// <summary>
        /// Error messages which stored during the loading process (can be a PARAMETER_SET phase or just a Parameter always with the corresponding reader error code).
        /// </summary>
        public BindableCollection<string> Errors { get; } = new BindableCollection<string>();

        /// <summary>
        /// Drives the enabled state of the commands; it is true for the whole run of Load.
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // The check avoids raising notifications when the value has not changed; when it
                // does change, every Can* property that reads _isBusy is announced again.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange(nameof(IsBusy));
                    NotifyOfPropertyChange(() => CanBrowse);
                    NotifyOfPropertyChange(() => CanSelectAll);
                    NotifyOfPropertyChange(() => CanSelectNone);
                    NotifyOfPropertyChange(() => CanLoad);
                    NotifyOfPropertyChange(() => CanCancelLoad);
                    NotifyOfPropertyChange(() => CanCloseDialog);
                }
            }
        }

        /// <summary>
        /// Polled every 100 ms by the loader, both between sets and between parameters; while it is
        /// true the loader waits, unless Cancel is also set.
        /// </summary>
        private bool _pause;
        public bool Pause
        {
            get => _pause;
            set => Set(ref _pause, value);
        }

        /// <summary>
        /// Once set, the loader finishes the current reader call, skips the remaining parameters
        /// and sets, and then runs the save and restore steps.
        /// </summary>
        private bool _cancel;
        public bool Cancel
        {
            get => _cancel;
            set
            {
                // CanCancelLoad and CanCloseDialog both read _cancel, so both are announced when
                // it changes.
                if (_cancel != value)
                {
                    _cancel = value;
                    NotifyOfPropertyChange(nameof(Cancel));
                    NotifyOfPropertyChange(() => CanCancelLoad);
                    NotifyOfPropertyChange(() => CanCloseDialog);
                }
            }
        }

        /// <summary>
        /// Cleared for the whole run of LoadReaderConfigurationAsync and set again at its end.
        /// </summary>
        private bool _enableGUI = true;
        public bool EnableGUI
        {
            get => _enableGUI;
            set => Set(ref _enableGUI, value);
        }

        /// <summary>
        /// Shows the latest step result, or an error message from CheckFile; after a load it ends
        /// with one of the summary messages.
        /// </summary>
        private string _status;
        public string Status
        {
            get => _status;
            set => Set(ref _status, value);
        }

        /// <summary>
        /// Percentage from 0 to 100 of the parameters processed across all selected sets; reset to
        /// 0 when a load ends.
        /// </summary>
        private double _loadingProgress;
        public double LoadingProgress
        {
            get => _loadingProgress;
            set
            {
                // Notifies on every assignment, even when the value does not change.
                _loadingProgress = value;
                NotifyOfPropertyChange(nameof(LoadingProgress));
            }
        }

        /// <summary>
        /// The file name of the file from which should be loaded.
        /// </summary>
        private string _filename;
        public string Filename
        {
            get => _filename;
            set
            {
                // Set returns true only when the value actually changed, so assigning the same
                // path again does not read the file again.
                if (Set(ref _filename, value))
                {
                    CheckFile();
                }
            }
        }

        /// <summary>
        /// True if the file is OK
        /// </summary>
        private bool _fileOK = false;
        /// <summary>
        /// True when the file's root element could be read; this is true even when the file has no
        /// ParameterSet element, though CanLoad then stays false because nothing is selected.
        /// </summary>
        public bool FileOK
        {
            get => _fileOK;
            set
            {
                // CanLoad reads _fileOK, so it is announced again only when the value changes.
                if (Set(ref _fileOK, value))
                {
                    NotifyOfPropertyChange(() => CanLoad);
                }
            }
        }

        /// <summary>
        /// The setter below notifies on every assignment, even with an unchanged value, unlike the
        /// properties that use Set.
        /// </summary>
        private Effects.GlowBehavior.GlowState _selectAllGlowState = default;
        public Effects.GlowBehavior.GlowState SelectAllGlowState
        {
            get => _selectAllGlowState;
            set
            {
                _selectAllGlowState = value;
                NotifyOfPropertyChange(nameof(SelectAllGlowState));
            }
        }

        /// <summary>
        /// Assigned OK by SelectNone; the setter notifies on every assignment.
        /// </summary>
        private Effects.GlowBehavior.GlowState _selectNoneGlowState = default;
        public Effects.GlowBehavior.GlowState SelectNoneGlowState
        {
            get => _selectNoneGlowState;
            set
            {
                _selectNoneGlowState = value;
                NotifyOfPropertyChange(nameof(SelectNoneGlowState));
            }
        }

        /// <summary>
        /// Assigned OK or Error at the end of each load, depending on the outcome; the setter
        /// notifies on every assignment.
        /// </summary>
        private Effects.GlowBehavior.GlowState _loadGlowState = default;
        public Effects.GlowBehavior.GlowState LoadGlowState
        {
            get => _loadGlowState;
            set
            {
                _loadGlowState = value;
                NotifyOfPropertyChange(nameof(LoadGlowState));
            }
        }

        /// <summary>
        /// Assigned OK when the user confirms a cancel in CancelLoad; the setter notifies on every
        /// assignment.
        /// </summary>
        private Effects.GlowBehavior.GlowState _cancelLoadGlowState = default;
        public Effects.GlowBehavior.GlowState CancelLoadGlowState
        {
            get => _cancelLoadGlowState;
            set
            {
                _cancelLoadGlowState = value;
                NotifyOfPropertyChange(nameof(CancelLoadGlowState));
            }
        }
        #endregion Properties

        #region Events
        /// <summary>
        /// MEF calls this constructor even though it is private, and supplies both dependencies.
        /// </summary>
        [ImportingConstructor]
        private WindowLoadReaderConfigurationFromFileViewModel(IEventAggregator eventAggregator, Interfaces.IDialogManager dialogManager)
        {
            this._eventAggregator = eventAggregator;
            this._dialogManager = dialogManager;
        }

        /// <summary>
        /// Reads the chosen file and updates the eight slots and Status to match; it runs from the
        /// Filename setter.
        /// </summary>
        private void CheckFile()
        {
            // All slots are reset first, so sets from a file read earlier never remain available
            // or selected.
            this.ParameterSets.Apply(c =>
            {
                c.Available = false;
                c.Selected = false;
                c.Comment = null;
            });

            // An empty or whitespace name clears Status and is treated as no file, with no error
            // text.
            if (!string.IsNullOrWhiteSpace(this._filename))
            {
                if (File.Exists(this._filename))
                {
                    // Any exception from loading or parsing, such as malformed XML or a file that
                    // cannot be read, lands in the catch and marks the file invalid.
                    try
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.Load(this._filename);

                        XmlNode xmlRoot = xmlDocument.DocumentElement;
                        if (xmlRoot != null)
                        {
                            this.Status = null;
                            this.FileOK = true;

                            // Only the names ParameterSet0 to ParameterSet7 are looked for,
                            // directly under the root element; other elements are ignored.
                            for (int index = 0; index < 8; index++)
                            {
                                XmlNode xmlNodeParameterSet = xmlRoot.SelectSingleNode($"ParameterSet{index}");
                                if (xmlNodeParameterSet != null)
                                {
                                    this.ParameterSets[index].Available = true;
                                    this.ParameterSets[index].Selected = true;
                                    // A Comment attribute takes priority over a Comment child
                                    // element, and a slot with neither gets null.
                                    this.ParameterSets[index].Comment = xmlNodeParameterSet.Attributes?["Comment"]?.InnerText ?? xmlNodeParameterSet.SelectSingleNode("Comment")?.InnerText;
                                }
                            }
                        }
                        else
                        {
                            this.Status = Properties.Resources.NoValidReaderConfigurationFile;
                            this.FileOK = false;
                        }
                    }
                    catch
                    {
                        this.Status = Properties.Resources.NoValidReaderConfigurationFile;
                        this.FileOK = false;
                    }
                }
                else
                {
                    this.Status = Properties.Resources.FileNotExists;
                    this.FileOK = false;
                }
            }
            else
            {
                this.Status = string.Empty;
                this.FileOK = false;
            }
        }

        #region methods
        /// <summary>
        /// Loader run by Load: GetActiveParameterSet, then for each selected slot
        /// SetActiveParameterSet, SetParameterByConfigID for every child node and
        /// SaveActiveParameterSet, then SetActiveParameterSet with the remembered set. A timeout or
        /// reader error code on any of these calls sets error and stops further work, and so does a
        /// failing result flag on the set calls. A rejected or unparsable parameter is only added
        /// to Errors.
        /// </summary>
        private async Task LoadReaderConfigurationAsync()
        {
            bool error = false;
            bool anyParameterLoaded = false;
            this.EnableGUI = false;

            // get the current parameter set
            var task_GetActiveParameterSetTask = await ReaderFunctions.GetActiveParameterSetTask();
            // The remembered set is read only on success, meaning NOERROR and no timeout;
            // otherwise nothing is written, and the else branch reports which of the two failed.
            if ((task_GetActiveParameterSetTask.ReaderErrorCode == tReaderErrorCode.NOERROR) && !task_GetActiveParameterSetTask.Timeout)
            {
                byte currentParameterSet = task_GetActiveParameterSetTask.ResultData.ParameterSet;
                this.Status = $"{nameof(CRRU4.GetActiveParameterSet)}: {Properties.Resources.Successful}";

                try
                {
                    // The file is read again here instead of using the state from CheckFile, so
                    // the parameter data comes from the file as it is now.
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(this._filename);

                    XmlNode xmlRoot = xmlDocument.DocumentElement;
                    if (xmlRoot != null)
                    {
                        // calculate the overall parameter count
                        int totalParameterCount = 0;
                        // Counts every child node of each selected set, and XML comment nodes
                        // count too. Example: selected sets with 3 and 5 child nodes give a total
                        // of 8, so progress is 12.5 after the first one and 50 after the fourth.
                        for (int parameterSetIndexTotalParameterCount = 0; parameterSetIndexTotalParameterCount < 8; parameterSetIndexTotalParameterCount++)
                        {
                            if (this.ParameterSets[parameterSetIndexTotalParameterCount].Selected)
                            {
                                XmlNode xmlNodeParameterSet = xmlRoot.SelectSingleNode($"ParameterSet{parameterSetIndexTotalParameterCount}");
                                if (xmlNodeParameterSet != null)
                                {
                                    totalParameterCount += xmlNodeParameterSet.ChildNodes.Count;
                                }
                            }
                        }

                        // Errors holds only the messages from the current run.
                        this.Errors.Clear();

                        int totalParameterIndex = 0;
                        this.ParameterSets.Apply(c =>
                        {
                            c.IsBusy = false;
                            c.Done = false;
                        });

                        // select the actual ParameterSet
                        for (byte parameterSet = 0; parameterSet < 8 && !this._cancel && !error; parameterSet++)
                        {
                            // While a confirmation is shown, CancelLoad and CloseDialog set Pause;
                            // the loader waits here until the answer arrives, and a Yes also sets
                            // Cancel, which ends the wait.
                            while (this._pause && !this._cancel)
                            {
                                await Task.Delay(100);
                            }

                            // Re-checked after the wait, because the user may have confirmed a
                            // cancel during the pause.
                            if (!this._cancel)
                            {
                                if (this.ParameterSets[parameterSet].Selected)
                                {
                                    this.ParameterSets[parameterSet].IsBusy = true;

                                    // If the element is missing from the file as read now, the
                                    // whole load counts as a fatal error.
                                    XmlNode xmlNodeParameterSet = xmlRoot.SelectSingleNode($"ParameterSet{parameterSet}");
                                    if (xmlNodeParameterSet != null)
                                    {
                                        // Parameters are written to whichever set is active on the
                                        // reader, so this set has to be activated before any of
                                        // its parameters is written.
                                        var task_SetActiveParameterSetTask = await ReaderFunctions.SetActiveParameterSetTask(parameterSet);
                                        if (task_SetActiveParameterSetTask.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                        {
                                            if (!task_SetActiveParameterSetTask.Timeout)
                                            {
                                                if (task_SetActiveParameterSetTask.ResultData.ResultFlag == tResultFlag.NOERROR)
                                                {
                                                    this.Status = $"{nameof(CRRU4.SetActiveParameterSet)}({parameterSet}): {Properties.Resources.Successful}";

                                                    // write the Parameter from the parameter set to the reader
                                                    foreach (XmlNode xmlNodeParameter in xmlNodeParameterSet.ChildNodes.Cast<XmlNode>().TakeWhile(_ => !error && !this._cancel))
                                                    {
                                                        while (this._pause && !this._cancel)
                                                        {
                                                            await Task.Delay(100);
                                                        }

                                                        if (!this._cancel)
                                                        {
                                                            // Both values must parse for the parameter to be
                                                            // sent; if either stays null, the node is logged as
                                                            // WrongFormat and skipped.
                                                            uint? configIDAsDec = null;
                                                            uint? configIDValue = null;
                                                            // Two node forms are accepted. In the first, a
                                                            // Parameter element carries ID and Value attributes.
                                                            // In the second, the element name gives the config
                                                            // id and its text gives the value.
                                                            if (xmlNodeParameter.Name == "Parameter")
                                                            {
                                                                // old style of parameter section
                                                                if (xmlNodeParameter.Attributes?["ID"]?.InnerText is string id)
                                                                {
                                                                    // A lowercase 0x prefix selects hex parsing: "0x1A"
                                                                    // has the prefix removed, becomes "1A" and parses to
                                                                    // 26. An uppercase "0X" takes the decimal path and
                                                                    // fails.
                                                                    if (id.StartsWith("0x"))
                                                                    {
                                                                        if (uint.TryParse(id.Replace("0x", null), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint hexid))
                                                                        {
                                                                            configIDAsDec = hexid;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Without the prefix, the invariant culture is used
                                                                        // with NumberStyles.Number, so "26" gives 26 and
                                                                        // "1,000" gives 1000; negative or too-large values
                                                                        // fail, and the id stays null.
                                                                        if (uint.TryParse(id, NumberStyles.Number, CultureInfo.InvariantCulture, out uint intid))
                                                                        {
                                                                            configIDAsDec = intid;
                                                                        }
                                                                    }

                                                                    // The Value attribute is parsed only when an ID
                                                                    // attribute exists, and it follows the same hex and
                                                                    // decimal rules as the ID.
                                                                    if (xmlNodeParameter.Attributes?["Value"]?.InnerText is string value)
                                                                    {
                                                                        if (value.StartsWith("0x"))
                                                                        {
                                                                            if (uint.TryParse(value.Replace("0x", null), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint hexvalue))
                                                                            {
                                                                                configIDValue = hexvalue;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (uint.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out uint intvalue))
                                                                            {
                                                                                configIDValue = intvalue;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The name must name a tConfigId member once
                                                                // KSRW_cfgid is replaced by CID_; names that match
                                                                // no member, including the #comment name of an XML
                                                                // comment node, leave the id null.
                                                                string configIDAsString = xmlNodeParameter.Name.Replace("KSRW_cfgid", "CID_");
                                                                string cfgvalue = xmlNodeParameter.InnerText;

                                                                if (Enum.TryParse(configIDAsString, out tConfigId configId))
                                                                {
                                                                    configIDAsDec = (uint)configId;
                                                                }

                                                                // The element text follows the same rules as the
                                                                // attribute form: a lowercase 0x prefix means hex,
                                                                // anything else is parsed as a decimal number.
                                                                if (cfgvalue.StartsWith("0x"))
                                                                {
                                                                    if (uint.TryParse(cfgvalue.Replace("0x", null), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint hexvalue))
                                                                    {
                                                                        configIDValue = hexvalue;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (uint.TryParse(cfgvalue, NumberStyles.Number, CultureInfo.InvariantCulture, out uint intvalue))
                                                                    {
                                                                        configIDValue = intvalue;
                                                                    }
                                                                }
                                                            }

                                                            if (configIDAsDec.HasValue && configIDValue.HasValue)
                                                            {
                                                                uint configIDAsUInt = configIDAsDec.Value;
                                                                uint configIDValueAsInt = configIDValue.Value;

                                                                // The value is sent as an unsigned 32-bit number
                                                                // together with the config id enum value.
                                                                var task_SetParameterByConfigIDTask = await ReaderFunctions.SetParameterByConfigIDTask((tConfigId)configIDAsUInt, configIDValueAsInt);
                                                                if (task_SetParameterByConfigIDTask.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                                                {
                                                                    if (!task_SetParameterByConfigIDTask.Timeout)
                                                                    {
                                                                        // The reader answered but rejected the value; this
                                                                        // is logged to Errors and is not fatal, so the next
                                                                        // parameter is still sent.
                                                                        if (task_SetParameterByConfigIDTask.ResultData.ResultFlag == tResultFlag.NOERROR)
                                                                        {
                                                                            anyParameterLoaded = true;
                                                                            // The id is shown as eight hex digits and the value
                                                                            // as a decimal number; for example, id 26 and value
                                                                            // 5 appear as 0x0000001A and 5.
                                                                            this.Status = $"SetParameterByConfigId(0x{configIDAsDec:X8}, {configIDValue}): {Properties.Resources.Successful}";
                                                                        }
                                                                        else
                                                                        {
                                                                            this.Errors.Add($"{xmlNodeParameter.OuterXml}: {ReaderStartV3.Helper.TranslateResultFlag.Translate(task_SetParameterByConfigIDTask.ResultData.ResultFlag)}");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // A timeout is fatal, so TakeWhile ends the walk
                                                                        // over the parameters before the next node.
                                                                        error = true;
                                                                        this.Status = $"SetParameterByConfigId(0x{configIDAsDec:X8}, {configIDValue}): {Properties.Resources.Timeout}";
                                                                        this.Errors.Add($"{xmlNodeParameter.OuterXml}: {Properties.Resources.Timeout}");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // A reader error code is fatal, is shown in Status
                                                                    // and is also added to Errors with the node's XML.
                                                                    error = true;
                                                                    this.Status = $"SetParameterByConfigId(0x{configIDAsDec:X8}, {configIDValue}): {ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(task_SetParameterByConfigIDTask.ReaderErrorCode)}";
                                                                    this.Errors.Add($"{xmlNodeParameter.OuterXml}: {ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(task_SetParameterByConfigIDTask.ReaderErrorCode)}");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A node whose id or value could not be parsed is
                                                                // logged and skipped without stopping the load.
                                                                this.Errors.Add($"{xmlNodeParameter.OuterXml}: {Properties.Resources.WrongFormat}");
                                                            }

                                                            // Every processed node moves the progress forward,
                                                            // whether it failed or not; the total counted above
                                                            // includes this node, so the division is never by
                                                            // zero here.
                                                            totalParameterIndex++;
                                                            this.LoadingProgress = (totalParameterIndex * 100.0) / totalParameterCount;
                                                        }
                                                    }

                                                    // The save runs after the parameter walk even when
                                                    // that walk was stopped early by a cancel or a fatal
                                                    // error, so any parameters already written are
                                                    // saved.
                                                    var task_SaveActiveParameterSetTask = await ReaderFunctions.SaveActiveParameterSetTask();
                                                    if (task_SaveActiveParameterSetTask.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                                    {
                                                        if (!task_SaveActiveParameterSetTask.Timeout)
                                                        {
                                                            if (task_SaveActiveParameterSetTask.ResultData.ResultFlag == tResultFlag.NOERROR)
                                                            {
                                                                this.Status = $"{nameof(CRRU4.SaveActiveParameterSet)}({parameterSet}): {Properties.Resources.Successful}";
                                                            }
                                                            else
                                                            {
                                                                error = true;
                                                                this.Status = $"{nameof(CRRU4.SaveActiveParameterSet)}({parameterSet}): {ReaderStartV3.Helper.TranslateResultFlag.Translate(task_SaveActiveParameterSetTask.ResultData.ResultFlag)}";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            error = true;
                                                            this.Status = $"{nameof(CRRU4.SaveActiveParameterSet)}({parameterSet}): {Properties.Resources.Timeout}";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        error = true;
                                                        this.Status = $"{nameof(CRRU4.SaveActiveParameterSet)}({parameterSet}): {ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(task_SaveActiveParameterSetTask.ReaderErrorCode)}";
                                                    }
                                                }
                                                else
                                                {
                                                    error = true;
                                                    this.Status = $"{nameof(CRRU4.SetActiveParameterSet)}({parameterSet}): {ReaderStartV3.Helper.TranslateResultFlag.Translate(task_SetActiveParameterSetTask.ResultData.ResultFlag)}";
                                                }
                                            }
                                            else
                                            {
                                                error = true;
                                                this.Status = $"{nameof(CRRU4.SetActiveParameterSet)}({parameterSet}): {Properties.Resources.Timeout}";
                                            }
                                        }
                                        else
                                        {
                                            error = true;
                                            this.Status = $"{nameof(CRRU4.SetActiveParameterSet)}({parameterSet}): {ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(task_SetActiveParameterSetTask.ReaderErrorCode)}";
                                        }
                                    }
                                    else
                                    {
                                        error = true;
                                        this.Status = Properties.Resources.NoValidReaderConfigurationFile;
                                    }

                                    // The slot is marked done only when it finished without a
                                    // cancel and without any fatal error up to this point.
                                    this.ParameterSets[parameterSet].IsBusy = false;
                                    this.ParameterSets[parameterSet].Done = !this._cancel && !error;
                                }
                            }
                        }

                        // Runs after the slot loop in every case where the root was read,
                        // including after a cancel or a fatal error, so the reader goes back to
                        // the set that was active before the load.
                        var task_SetActiveParameterSetTask_OriginalSet = await ReaderFunctions.SetActiveParameterSetTask(currentParameterSet);
                        if (task_SetActiveParameterSetTask_OriginalSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!task_SetActiveParameterSetTask_OriginalSet.Timeout)
                            {
                                if (task_SetActiveParameterSetTask_OriginalSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                                {
                                    this.Status = $"{nameof(CRRU4.SetActiveParameterSet)}({currentParameterSet}): {Properties.Resources.Successful}";
                                }
                                else
                                {
                                    error = true;
                                    this.Status = $"{nameof(CRRU4.SetActiveParameterSet)}({currentParameterSet}): {ReaderStartV3.Helper.TranslateResultFlag.Translate(task_SetActiveParameterSetTask_OriginalSet.ResultData.ResultFlag)}";
                                }
                            }
                            else
                            {
                                error = true;
                                this.Status = $"{nameof(CRRU4.SetActiveParameterSet)}({currentParameterSet}): {Properties.Resources.Timeout}";
                            }
                        }
                        else
                        {
                            error = true;
                            this.Status = $"{nameof(CRRU4.SetActiveParameterSet)}({currentParameterSet}): {ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(task_SetActiveParameterSetTask_OriginalSet.ReaderErrorCode)}";
                        }
                    }
                    else
                    {
                        // A file without a root element stops the load before any reader write,
                        // and the set-specific steps are skipped.
                        error = true;
                        this.Status = Properties.Resources.ACriticalErrorOccurredTheLoadingIsCanceled;
                    }
                }
                catch (Exception e)
                {
                    error = true;
                    this.Status = e.ToString();
                }
            }
            else
            {
                error = true;
                if (task_GetActiveParameterSetTask.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    this.Status = $"{nameof(CRRU4.GetActiveParameterSet)}: {Properties.Resources.Timeout}";
                }
                else
                {
                    this.Status = $"{nameof(CRRU4.GetActiveParameterSet)}: {ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(task_GetActiveParameterSetTask.ReaderErrorCode)}";
                }
            }

            // Cleanup that runs on every path, so no slot is left showing busy after a failure
            // partway through.
            this.LoadingProgress = 0;
            foreach (var pc in this.ParameterSets)
            {
                pc.IsBusy = false;
            }

            // A cancel takes priority over an error, so a cancelled run that also hit an error is
            // reported as cancelled.
            if (this._cancel)
            {
                this.Status = Properties.Resources.CanceledByUser;
                this.LoadGlowState = GlowBehavior.GlowState.Error;
                WindowMessageBoxViewModel messageBoxViewModel = new WindowMessageBoxViewModel(Properties.Resources.LoadReaderConfigurationFromFile, Properties.Resources.CanceledByUser, MessageBoxImage.Hand);
                await this._dialogManager.ShowDialogAsync(messageBoxViewModel);
            }
            else if (error)
            {
                this.Status = Properties.Resources.ACriticalErrorOccurredTheLoadingIsCanceled;
                this.LoadGlowState = GlowBehavior.GlowState.Error;
                WindowMessageBoxViewModel messageBoxViewModel = new WindowMessageBoxViewModel(Properties.Resources.LoadReaderConfigurationFromFile, Properties.Resources.ACriticalErrorOccurredTheLoadingIsCanceled, MessageBoxImage.Hand);
                await this._dialogManager.ShowDialogAsync(messageBoxViewModel);
            }
            else
            {
                this.Status = Properties.Resources.LoadingDone;
                this.LoadGlowState = GlowBehavior.GlowState.OK;
                var messageBoxViewModel = new WindowMessageBoxViewModel(Properties.Resources.LoadReaderConfigurationFromFile, Properties.Resources.LoadingDone);
                await this._dialogManager.ShowDialogAsync(messageBoxViewModel);
            }

            // The message is published if at least one SetParameterByConfigID call succeeded, even
            // when the run later failed or was cancelled.
            if (anyParameterLoaded)
            {
                await this._eventAggregator.PublishOnCurrentThreadAsync(new CaliburnMessageClass(EnumMessageType.LoadFactoryDefaults));
            }

            this.EnableGUI = true;
        }
        #endregion methods

        /// <summary>
        /// Each slot's PropertyChanged is subscribed here so that selection changes update CanLoad;
        /// OnDeactivateAsync removes the same handlers.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            this.ParameterSets.Apply(c =>
            {
                c.PropertyChanged += this.ParameterSetPropertyChanged;
            });
        }

        /// <summary>
        /// Handlers are removed before the base deactivation, so the items no longer keep this view
        /// model reachable.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            this.ParameterSets.Apply(c =>
            {
                c.PropertyChanged -= this.ParameterSetPropertyChanged;
            });

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Maps slot changes to command states: Selected affects CanLoad, and Available affects
        /// CanSelectAll and CanSelectNone.
        /// </summary>
        private void ParameterSetPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ParameterSetVisualClass.Selected):
                    this.NotifyOfPropertyChange(() => this.CanLoad);
                    break;
                case nameof(ParameterSetVisualClass.Available):
                    this.NotifyOfPropertyChange(() => this.CanSelectAll);
                    this.NotifyOfPropertyChange(() => this.CanSelectNone);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Needs a readable file, no load running and at least one selected slot.
        /// </summary>
        public bool CanLoad => this._fileOK && !this._isBusy && this.ParameterSets.Any(c => c.Selected);

        /// <summary>
        /// async void is used because the UI calls this as a command; IsBusy stays true until the
        /// loader, including its final message box, has finished.
        /// </summary>
        public async void Load()
        {
            this.IsBusy = true;
            // Pause and Cancel are cleared so that a cancel from an earlier run does not stop this
            // one right away.
            this.Pause = false;
            this.Cancel = false;

            await this.LoadReaderConfigurationAsync();

            this.IsBusy = false;
        }

        /// <summary>
        /// Available only during a load and only until a cancel has been confirmed.
        /// </summary>
        public bool CanCancelLoad => this._isBusy && !this._cancel;

        /// <summary>
        /// Pause holds the loader at its next check while the question is open; the reader call
        /// already running still finishes. Pause is cleared whatever the answer, and after a Yes
        /// the loader stops because Cancel is set.
        /// </summary>
        public async void CancelLoad()
        {
            this.Pause = true;
            var messageBoxViewModel = new WindowMessageBoxViewModel(Properties.Resources.AreYouSureToCancelLoading, null, MessageBoxImage.Question, MessageBoxButton.YesNo);
            if (await this._dialogManager.ShowDialogAsync(messageBoxViewModel) == MessageBoxResult.Yes)
            {
                this.Cancel = true;
                this.CancelLoadGlowState = GlowBehavior.GlowState.OK;
            }

            this.Pause = false;
        }

        /// <summary>
        /// Enabled when at least one slot is available and no load is running.
        /// </summary>
        public bool CanSelectAll => !this._isBusy && this.ParameterSets.Any(c => c.Available);

        /// <summary>
        /// Slots that are not available keep Selected false, so CanLoad cannot be satisfied by a
        /// set the file does not contain.
        /// </summary>
        public void SelectAll()
        {
            this.ParameterSets
                .Where(c => c.Available)
                .Apply(c => c.Selected = true);

            this.SelectAllGlowState = GlowBehavior.GlowState.OK;
        }

        /// <summary>
        /// Uses the same condition as CanSelectAll.
        /// </summary>
        public bool CanSelectNone => !this._isBusy && this.ParameterSets.Any(c => c.Available);

        public void SelectNone()
        {
            this.ParameterSets
                .Where(c => c.Available)
                .Apply(c => c.Selected = false);

            this.SelectNoneGlowState = GlowBehavior.GlowState.OK;
        }

        /// <summary>
        /// False only while a load is running and a cancel has already been confirmed, which blocks
        /// a second cancel prompt until the loader ends.
        /// </summary>
        public bool CanCloseDialog => !this._isBusy || !this._cancel;

        /// <summary>
        /// While a load runs, this does not close the dialog; it asks the same question as
        /// CancelLoad and at most sets Cancel, and the user has to close again after the loader
        /// ends.
        /// </summary>
        public async void CloseDialog()
        {
            if (this._isBusy)
            {
                this.Pause = true;
                var messageBoxViewModel = new WindowMessageBoxViewModel(Properties.Resources.AreYouSureToCancelLoading, null, MessageBoxImage.Question, MessageBoxButton.YesNo);
                if (await this._dialogManager.ShowDialogAsync(messageBoxViewModel) == MessageBoxResult.Yes)
                {
                    this.Cancel = true;
                }

                this.Pause = false;
            }
            else
            {
                // Closes the dialog only when no load is running.
                this.TryClose();
            }
        }

        /// <summary>
        /// Changing the file during a load is blocked, because the loader reads the file again.
        /// </summary>
        public bool CanBrowse => !this._isBusy;

        public void Browse()
        {
            // Starts in the folder of the current file; Path.GetDirectoryName(null) returns null,
            // which becomes an empty string, and a folder that no longer exists is also replaced
            // with an empty string.
            string initialDirectory = Path.GetDirectoryName(string.IsNullOrWhiteSpace(this._filename) ? null : this._filename) ?? string.Empty;
            if (!Directory.Exists(initialDirectory))
            {
                initialDirectory = string.Empty;
            }

            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = $"{Resources.ReaderConfigurationFile}|*.xml",
                InitialDirectory = initialDirectory,
            };

            // ShowDialog returns a nullable bool; only an explicit true, meaning a confirmed
            // choice, sets Filename.
            var result = openFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);
            if (result == true)
            {
                // The Filename setter runs CheckFile when the path has changed, which refreshes
                // the slots and FileOK.
                this.Filename = openFileDialog.FileName;
            }
        }
        #endregion Events
    }

}
