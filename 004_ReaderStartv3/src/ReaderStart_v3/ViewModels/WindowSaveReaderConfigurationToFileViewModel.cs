/*
 * Lets the user pick any of eight reader parameter sets and writes the value of every
 * configuration ID in each picked set to an XML file. Save asks for a file name and then runs
 * SaveReaderConfigurationAsync. That method remembers the reader's active set, switches to each
 * picked set in turn, reads all its parameters, and finally switches back. CancelSave and
 * CloseDialog share the _pause and _cancel flags with that loop: they raise Pause while a
 * confirmation box is open, and the loop waits until it clears, then stops if Cancel was set.
 * IsBusy, Cancel and the sets' Selected flags drive the Can* guards that enable the buttons.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using Caliburn.Micro;
using Effects;
using Microsoft.Win32;
using RRU4DotNet;
using static ReaderFunctionsClass.ReaderFunctions;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// MEF gives each import its own instance, so selections, flags and progress are not shared
    /// between dialogs.
    /// </summary>
    [Export(typeof(WindowSaveReaderConfigurationToFileViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowSaveReaderConfigurationToFileViewModel : DialogViewModel
    {
        private readonly IDialogManager _dialogManager;
        private readonly IGlobalReader _globalReader;
        private bool _isBusy;
        private bool _pause;
        private bool _cancel;
        private bool _enableGUI = true;
        private double _savingProgress;
        private string _status;
        private GlowBehavior.GlowState _selectAllGlowState;
        private GlowBehavior.GlowState _selectNoneGlowState;
        private GlowBehavior.GlowState _saveGlowState;
        private GlowBehavior.GlowState _cancelGlowState;

        /// <summary>
        /// Always eight entries, indexed 0 to 7. That index is also the set number sent to the
        /// reader and the suffix of the ParameterSetN element, and the loops below hard-code the
        /// same count of 8.
        /// </summary>
        public ObservableCollection<ParameterSetVisualClass> ParameterSets { get; } = new ObservableCollection<ParameterSetVisualClass>
        {
            new ParameterSetVisualClass(), new ParameterSetVisualClass(), new ParameterSetVisualClass(), new ParameterSetVisualClass(),
            new ParameterSetVisualClass(), new ParameterSetVisualClass(), new ParameterSetVisualClass(), new ParameterSetVisualClass()
        };

        /// <summary>
        /// Setting it re-evaluates every button guard, since all of them read _isBusy; Save raises
        /// it around the whole run, closing message box included.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange(nameof(IsBusy));
                    NotifyOfPropertyChange(() => CanSelectAll);
                    NotifyOfPropertyChange(() => CanSelectNone);
                    NotifyOfPropertyChange(() => CanSave);
                    NotifyOfPropertyChange(() => CanCancelSave);
                    NotifyOfPropertyChange(() => CanCloseDialog);
                }
            }
        }

        /// <summary>
        /// Raised by CancelSave and CloseDialog while their confirmation box is open. The save loop
        /// waits in 100 ms steps while it is true, so no reader call starts while the user is
        /// deciding.
        /// </summary>
        public bool Pause
        {
            get => _pause;
            set
            {
                if (_pause != value)
                {
                    _pause = value;
                    NotifyOfPropertyChange(nameof(Pause));
                }
            }
        }

        /// <summary>
        /// Once true, both save loops stop at their next check and the reader is switched back to
        /// its original set; Save clears it before each run.
        /// </summary>
        public bool Cancel
        {
            get => _cancel;
            set
            {
                if (_cancel != value)
                {
                    _cancel = value;
                    NotifyOfPropertyChange(nameof(Cancel));
                    NotifyOfPropertyChange(() => CanCancelSave);
                    NotifyOfPropertyChange(() => CanCloseDialog);
                }
            }
        }

        /// <summary>
        /// Cleared for the whole of SaveReaderConfigurationAsync, including its final message box.
        /// </summary>
        public bool EnableGUI
        {
            get => _enableGUI;
            set
            {
                if (_enableGUI != value)
                {
                    _enableGUI = value;
                    NotifyOfPropertyChange(nameof(EnableGUI));
                }
            }
        }

        /// <summary>
        /// Percentage from 0 to 100 of parameters read so far. It notifies on every set, even for
        /// an equal value, and goes back to 0 when a run ends.
        /// </summary>
        public double SavingProgress
        {
            get => _savingProgress;
            set
            {
                _savingProgress = value;
                NotifyOfPropertyChange(nameof(SavingProgress));
            }
        }

        public string Status
        {
            get => _status;
            set
            {
                if (_status != value)
                {
                    _status = value;
                    NotifyOfPropertyChange(nameof(Status));
                }
            }
        }

        public GlowBehavior.GlowState SelectAllGlowState
        {
            get => _selectAllGlowState;
            set
            {
                _selectAllGlowState = value;
                NotifyOfPropertyChange(nameof(SelectAllGlowState));
            }
        }

        public GlowBehavior.GlowState SelectNoneGlowState
        {
            get => _selectNoneGlowState;
            set
            {
                _selectNoneGlowState = value;
                NotifyOfPropertyChange(nameof(SelectNoneGlowState));
            }
        }

        public GlowBehavior.GlowState SaveGlowState
        {
            get => _saveGlowState;
            set
            {
                _saveGlowState = value;
                NotifyOfPropertyChange(nameof(SaveGlowState));
            }
        }

        public GlowBehavior.GlowState CancelGlowState
        {
            get => _cancelGlowState;
            set
            {
                _cancelGlowState = value;
                NotifyOfPropertyChange(nameof(CancelGlowState));
            }
        }

        public bool CanSelectAll => !_isBusy;

        /// <summary>
        /// Each Selected change reaches ParameterSetPropertyChanged while the dialog is active, so
        /// CanSave follows along.
        /// </summary>
        public void SelectAll()
        {
            for (byte i = 0; i < 8; i++)
            {
                ParameterSets[i].Selected = true;
            }

            SelectAllGlowState = GlowBehavior.GlowState.OK;
        }

        public bool CanSelectNone => !_isBusy;

        public void SelectNone()
        {
            for (byte i = 0; i < 8; i++)
            {
                ParameterSets[i].Selected = false;
            }

            SelectNoneGlowState = GlowBehavior.GlowState.OK;
        }

        /// <summary>
        /// Needs at least one picked set, which also keeps the selected count used for the progress
        /// total above zero.
        /// </summary>
        public bool CanSave => !_isBusy && ParameterSets.Any(c => c.Selected);

        public async void Save()
        {
            // The suggested name is the reader's serial number, or "Reader" when that is blank,
            // plus "_Config", passed through ReplaceInvalidChars with '_'. For serial ABC this
            // gives ABC_Config.
            var fileName = ((string.IsNullOrWhiteSpace(_globalReader.ReaderSerialNumber) ? "Reader" : _globalReader.ReaderSerialNumber) + "_Config").ReplaceInvalidChars('_', false);
            var saveFileDialog = new SaveFileDialog
            {
                FileName = fileName,
                Filter = ReaderStartV3.Properties.Resources.ReaderConfigurationFile + "|*.xml"
            };
            // Nothing happens if the file dialog is dismissed. Otherwise the flags of any earlier
            // run are cleared first, and IsBusy drops only after the save has fully finished.
            if (saveFileDialog.ShowDialog(Application.Current.MainWindow) == true)
            {
                IsBusy = true;
                Pause = false;
                Cancel = false;
                await SaveReaderConfigurationAsync(saveFileDialog.FileName);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Only while a save runs and no cancel has been confirmed yet, so the question is not
        /// asked twice.
        /// </summary>
        public bool CanCancelSave => _isBusy && !_cancel;

        public async void CancelSave()
        {
            // Pausing first keeps the loop from calling the reader while the question is open;
            // Pause is cleared afterwards whatever the answer.
            Pause = true;
            var dialog = new WindowMessageBoxViewModel(ReaderStartV3.Properties.Resources.AreYouSureToCancelSaving, null, MessageBoxImage.Question, MessageBoxButton.YesNo, false);
            var result = await _dialogManager.ShowDialogAsync(dialog);
            if (result == MessageBoxResult.Yes)
            {
                Cancel = true;
                CancelGlowState = GlowBehavior.GlowState.OK;
            }
            Pause = false;
        }

        /// <summary>
        /// True when idle, or when busy but not yet cancelled. After a confirmed cancel the dialog
        /// cannot be closed until the run has wound down and IsBusy drops.
        /// </summary>
        public bool CanCloseDialog => !_isBusy || !_cancel;

        public async void CloseDialog()
        {
            bool tryClose;
            // While saving, this only offers to cancel the run and never closes. The user closes
            // the dialog with a second click once IsBusy is false.
            if (_isBusy)
            {
                Pause = true;
                var dialog = new WindowMessageBoxViewModel(ReaderStartV3.Properties.Resources.AreYouSureToCancelSaving, null, MessageBoxImage.Question, MessageBoxButton.YesNo, false);
                var result = await _dialogManager.ShowDialogAsync(dialog);
                if (result == MessageBoxResult.Yes)
                {
                    Cancel = true;
                }
                Pause = false;
                tryClose = false;
            }
            else
            {
                tryClose = true;
            }
            if (tryClose)
            {
                TryClose();
            }
        }

        /// <summary>
        /// MEF supplies the dialog manager and the reader object through this constructor.
        /// </summary>
        [ImportingConstructor]
        private WindowSaveReaderConfigurationToFileViewModel(IDialogManager dialogManager, IGlobalReader globalReader)
        {
            _dialogManager = dialogManager;
            _globalReader = globalReader;
        }

        /// <summary>
        /// Every failure sets error instead of throwing. Both loops test error and _cancel, so the
        /// first failure ends the run, and Status always holds the outcome of the last step. If the
        /// first query of the active set fails, no file is created and the reader's set is not
        /// changed.
        /// </summary>
        private async Task SaveReaderConfigurationAsync(string filename)
        {
            var error = false;
            EnableGUI = false;

            var readerFunctionsResultDataGetActiveParameterSet = await GetActiveParameterSetTask();
            if (readerFunctionsResultDataGetActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!readerFunctionsResultDataGetActiveParameterSet.Timeout)
                {
                    // Remembered so the reader can be put back into this set afterwards, since
                    // each set is read by making it the active one.
                    var currentParameterSet = readerFunctionsResultDataGetActiveParameterSet.ResultData.ParameterSet;
                    Status = $"{nameof(RRU4DotNet.CRRU4.GetActiveParameterSet)}: {ReaderStartV3.Properties.Resources.Successful}";

                    ReaderFunctionsClass.ReaderFunctions.ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSetActiveParameterSet> readerFunctionsResultDataParameterSet;
                    try
                    {
                        // Every write happens inside this using block. Any exception thrown in the
                        // block lands in the catch below, after which the active set is still
                        // restored.
                        using (var xmlWriter = XmlWriter.Create(filename, App.XmlWriterSettingsUser))
                        {
                            await xmlWriter.WriteStartElementAsync(null, "RFIDReaderConfiguration", null);

                            await xmlWriter.WriteElementStringAsync(null, "FirmwareVersion", null, _globalReader.FirmwareVersion.AsString);

                            // Progress total is the number of picked sets times the number of
                            // tConfigId values. For example, 2 sets and 50 IDs give 100, so each
                            // read adds 1 percent.
                            var totalParameterCount = ParameterSets.Count(c => c.Selected) * Enum.GetValues(typeof(tConfigId)).Length;
                            var totalParameterIndex = 0;

                            // Clears the markers of an earlier run on all eight entries, picked or
                            // not.
                            for (byte i = 0; i < 8; i++)
                            {
                                ParameterSets[i].IsBusy = false;
                                ParameterSets[i].Done = false;
                            }

                            // Indexes 0 to 7 match ParameterSets and are passed to the reader as
                            // the set number. The loop also stops after the first error or a
                            // confirmed cancel.
                            for (byte parameterSet = 0; parameterSet < 8 && !_cancel && !error; parameterSet++)
                            {
                                // Waits while a confirmation box is open; a Yes there sets
                                // _cancel, which ends both the wait and the loop.
                                while (_pause && !_cancel)
                                {
                                    await Task.Delay(100);
                                }

                                if (_cancel)
                                {
                                    break;
                                }

                                if (!ParameterSets[parameterSet].Selected)
                                {
                                    continue;
                                }

                                ParameterSets[parameterSet].IsBusy = true;
                                // Switches the reader's active set so that the parameter reads
                                // below return this set's values.
                                readerFunctionsResultDataParameterSet = await SetActiveParameterSetTask(parameterSet);
                                if (readerFunctionsResultDataParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                {
                                    if (!readerFunctionsResultDataParameterSet.Timeout)
                                    {
                                        // Three checks in order: no reader error, no timeout, then
                                        // the reader's own result flag. Each failure sets error
                                        // and a status naming the set.
                                        if (readerFunctionsResultDataParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                                        {
                                            Status = $"{nameof(RRU4DotNet.CRRU4.SetActiveParameterSet)}({parameterSet}): {ReaderStartV3.Properties.Resources.Successful}";
                                            // The element name carries the set index, e.g.
                                            // ParameterSet3, and the user's comment becomes an
                                            // attribute (empty when none was typed).
                                            await xmlWriter.WriteStartElementAsync(null, $"ParameterSet{parameterSet}", null);
                                            await xmlWriter.WriteAttributeStringAsync(null, "Comment", null, ParameterSets[parameterSet].Comment ?? string.Empty);
                                            // For all parameter types...
                                            foreach (var configID in Enum.GetValues(typeof(tConfigId)).Cast<tConfigId>().OrderBy(c => c.ToString()).TakeWhile(_ => !_cancel && !error))
                                            {
                                                // IDs are visited sorted by their names, not their
                                                // numeric values, and TakeWhile stops taking IDs
                                                // once error or _cancel is set. Before each read,
                                                // the loop waits out any open confirmation box.
                                                while (_pause && !_cancel)
                                                {
                                                    await Task.Delay(100);
                                                }

                                                if (_cancel)
                                                {
                                                    break;
                                                }

                                                var taskResultGetParameterByConfigId = await GetParameterByConfigIDTask(configID);
                                                if (taskResultGetParameterByConfigId.ReaderErrorCode == tReaderErrorCode.NOERROR)
                                                {
                                                    if (!taskResultGetParameterByConfigId.Timeout)
                                                    {
                                                        // A read whose result flag is not NOERROR writes no
                                                        // Parameter element and does not set error, so that
                                                        // ID is simply absent from the file while the run
                                                        // goes on.
                                                        if (taskResultGetParameterByConfigId.ResultData.ResultFlag == tResultFlag.NOERROR)
                                                        {
                                                            Status = $"GetParameterByConfigId({configID}): {ReaderStartV3.Properties.Resources.Successful}";
                                                            await xmlWriter.WriteStartElementAsync(null, "Parameter", null);
                                                            await xmlWriter.WriteAttributeStringAsync(null, "Name", null, configID.ToString());
                                                            // The ID is written as 0x plus eight uppercase hex
                                                            // digits; for example, 26 becomes 0x0000001A.
                                                            await xmlWriter.WriteAttributeStringAsync(null, "ID", null, $"0x{(uint)configID:X8}");
                                                            // Invariant culture keeps the value text the same
                                                            // whatever the user's locale is.
                                                            await xmlWriter.WriteAttributeStringAsync(null, "Value", null, taskResultGetParameterByConfigId.ResultData.Value.ToString(CultureInfo.InvariantCulture));
                                                            await xmlWriter.WriteEndElementAsync();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        error = true;
                                                        Status = $"GetParameterByConfigId({configID}): {ReaderStartV3.Properties.Resources.Timeout}";
                                                    }
                                                }
                                                else
                                                {
                                                    error = true;
                                                    Status = $"GetParameterByConfigId({configID}): {TranslateReaderErrorCode.Translate(taskResultGetParameterByConfigId.ReaderErrorCode)}";
                                                }

                                                // Counts every attempted read, written or not, so a
                                                // full run ends at 100. For example, the 25th of 100
                                                // reads gives 25.
                                                totalParameterIndex++;
                                                SavingProgress = totalParameterIndex * 100d / totalParameterCount;
                                            }

                                            // Closes ParameterSetN even when the inner loop
                                            // stopped early on error or cancel.
                                            await xmlWriter.WriteEndElementAsync();
                                        }
                                        else
                                        {
                                            error = true;
                                            Status = $"{nameof(RRU4DotNet.CRRU4.SetActiveParameterSet)}({parameterSet}): {TranslateResultFlag.Translate(readerFunctionsResultDataParameterSet.ResultData.ResultFlag)}";
                                        }
                                    }
                                    else
                                    {
                                        error = true;
                                        Status = $"{nameof(RRU4DotNet.CRRU4.SetActiveParameterSet)}({parameterSet}): {ReaderStartV3.Properties.Resources.Timeout}";
                                    }
                                }
                                else
                                {
                                    error = true;
                                    Status = $"{nameof(RRU4DotNet.CRRU4.SetActiveParameterSet)}({parameterSet}): {TranslateReaderErrorCode.Translate(readerFunctionsResultDataParameterSet.ReaderErrorCode)}";
                                }
                                // Each processed set is marked Done after its attempt, whether or
                                // not it succeeded; unpicked sets and sets not reached keep Done
                                // false.
                                ParameterSets[parameterSet].IsBusy = false;
                                ParameterSets[parameterSet].Done = true;
                            }

                            // Pushes buffered output to the file before the writer is disposed.
                            await xmlWriter.FlushAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Shows the exception text at once. The outcome box at the end then
                        // reports the run as failed, or as cancelled if _cancel is also set.
                        error = true;
                        var dialog = new WindowMessageBoxViewModel(ReaderStartV3.Properties.Resources.SaveReaderConfigurationToFile, ex.Message, MessageBoxImage.Error, MessageBoxButton.OK, true);
                        await _dialogManager.ShowDialogAsync(dialog);
                    }

                    // Reset active parameter set
                    readerFunctionsResultDataParameterSet = await SetActiveParameterSetTask(currentParameterSet);
                    // Runs after success, failure, cancel or an exception, as long as the original
                    // set was read. A failure here also marks the run as failed even if the file
                    // was written completely.
                    if (readerFunctionsResultDataParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (!readerFunctionsResultDataParameterSet.Timeout)
                        {
                            if (readerFunctionsResultDataParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                            {
                                Status = $"{nameof(RRU4DotNet.CRRU4.SetActiveParameterSet)}({currentParameterSet}): {ReaderStartV3.Properties.Resources.Successful}";
                            }
                            else
                            {
                                error = true;
                                Status = $"{nameof(RRU4DotNet.CRRU4.SetActiveParameterSet)}({currentParameterSet}): {TranslateResultFlag.Translate(readerFunctionsResultDataParameterSet.ResultData.ResultFlag)}";
                            }
                        }
                        else
                        {
                            error = true;
                            Status = $"{nameof(RRU4DotNet.CRRU4.SetActiveParameterSet)}({currentParameterSet}): {ReaderStartV3.Properties.Resources.Timeout}";
                        }
                    }
                    else
                    {
                        error = true;
                        Status = $"{nameof(RRU4DotNet.CRRU4.SetActiveParameterSet)}({currentParameterSet}): {TranslateReaderErrorCode.Translate(readerFunctionsResultDataParameterSet.ReaderErrorCode)}";
                    }
                }
                else
                {
                    error = true;
                    Status = $"{nameof(RRU4DotNet.CRRU4.GetActiveParameterSet)}: {ReaderStartV3.Properties.Resources.Timeout}";
                }
            }
            else
            {
                error = true;
                Status = $"{nameof(RRU4DotNet.CRRU4.GetActiveParameterSet)}: {TranslateReaderErrorCode.Translate(readerFunctionsResultDataGetActiveParameterSet.ReaderErrorCode)}";
            }

            // Clean-up for every outcome: the bar is zeroed and no set stays marked busy, for
            // example one left busy when an exception broke the loop.
            SavingProgress = 0;

            foreach (var parameterSetVisualClass in ParameterSets)
            {
                parameterSetVisualClass.IsBusy = false;
            }

            // Cancel takes precedence over error, so a cancelled run reports CanceledByUser even
            // if an error also occurred. The final box is awaited before EnableGUI comes back.
            if (_cancel)
            {
                Status = ReaderStartV3.Properties.Resources.CanceledByUser;
                var dialog = new WindowMessageBoxViewModel(ReaderStartV3.Properties.Resources.SaveReaderConfigurationToFile, ReaderStartV3.Properties.Resources.CanceledByUser, MessageBoxImage.Error, MessageBoxButton.OK, false);
                await _dialogManager.ShowDialogAsync(dialog);
                SaveGlowState = GlowBehavior.GlowState.Error;
            }
            else if (error)
            {
                Status = ReaderStartV3.Properties.Resources.ACriticalErrorOccurredTheSavingIsCanceled;
                var dialog = new WindowMessageBoxViewModel(ReaderStartV3.Properties.Resources.SaveReaderConfigurationToFile, _status, MessageBoxImage.Error, MessageBoxButton.OK, false);
                await _dialogManager.ShowDialogAsync(dialog);
                SaveGlowState = GlowBehavior.GlowState.Error;
            }
            else
            {
                Status = ReaderStartV3.Properties.Resources.SavingDone;
                var dialog = new WindowMessageBoxViewModel(ReaderStartV3.Properties.Resources.SaveReaderConfigurationToFile, ReaderStartV3.Properties.Resources.SavingDone);
                await _dialogManager.ShowDialogAsync(dialog);
                SaveGlowState = GlowBehavior.GlowState.OK;
            }

            EnableGUI = true;
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Subscribed on activation and removed on deactivation, so toggling any Selected flag
            // refreshes CanSave only while the dialog is active.
            ParameterSets.Apply(c => c.PropertyChanged += ParameterSetPropertyChanged);
            return Task.CompletedTask;
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            ParameterSets.Apply(c => c.PropertyChanged -= ParameterSetPropertyChanged);
            return Task.CompletedTask;
        }

        private void ParameterSetPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Selected affects a guard; changes to IsBusy, Done and Comment are ignored here.
            if (e.PropertyName == nameof(ParameterSetVisualClass.Selected))
            {
                NotifyOfPropertyChange(() => CanSave);
            }
        }

        /// <summary>
        /// Row state for one set. Selected and Comment come from the user, while IsBusy and Done
        /// are set by the save loop to show which set is being read and which have been attempted.
        /// </summary>
        public class ParameterSetVisualClass : PropertyChangedBase
        {
            private bool _selected;
            private string _comment;
            private bool _isBusy;
            private bool _done;

            public bool Selected
            {
                get => _selected;
                set
                {
                    if (_selected != value)
                    {
                        _selected = value;
                        NotifyOfPropertyChange(nameof(Selected));
                    }
                }
            }

            public string Comment
            {
                get => _comment;
                set
                {
                    if (_comment != value)
                    {
                        _comment = value;
                        NotifyOfPropertyChange(nameof(Comment));
                    }
                }
            }

            public bool IsBusy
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

            public bool Done
            {
                get => _done;
                set
                {
                    if (_done != value)
                    {
                        _done = value;
                        NotifyOfPropertyChange(nameof(Done));
                    }
                }
            }
        }
    }
}
