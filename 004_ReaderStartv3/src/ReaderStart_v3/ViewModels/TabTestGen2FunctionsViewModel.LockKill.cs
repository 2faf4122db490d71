/*
 * Runs the Gen2 lock-any, kill-any and kill-specific commands against the reader with the view
 * model's stored password. Each result goes through one shared publisher of status messages, and
 * the returned flag sets the matching glow state to OK or Error. Kill-specific needs a selected
 * tag in _tag. The lock command takes one value built from the five lock selections. IncrementEPC
 * counts the new EPC up by one, and an unlock-password message makes the tab work out again
 * whether it is shown.
 */
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Effects;
using ReaderHelperClass;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Helper;
using ReaderStartV3.Properties;
using RRU4DotNet;

namespace ReaderStartV3.ViewModels
{
    internal sealed partial class TabTestGen2FunctionsViewModel
    {
        #region Lock any, kill any, kill specific, EPC increment

        /// <summary>
        /// The action is enabled only while a tag is selected; KillSpecific checks the same
        /// condition again.
        /// </summary>
        public bool CanKillSpecific => _tag != null;

        /// <summary>
        /// IsBusy stays set from the reader call until the result has been published and the glow
        /// state assigned.
        /// </summary>
        public async void KillSpecific()
        {
            if (_tag != null)
            {
                IsBusy = true;
                var taskResult = await ReaderFunctions.SyncKillSpecificTask(_tag.EPC, _password, 0);
                KillSpecificGlowState = await PublishTagResultAsync("SyncKillSpecific", taskResult.ReaderErrorCode, taskResult.Timeout, taskResult.ResultData.ResultFlag, taskResult.ResultData.EPCList)
                    ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
                IsBusy = false;
            }
        }

        private async Task LockAnyTask()
        {
            // The five selections are OR-ed into the one lock value the command takes; for
            // example, values 0x1 and 0x4 combine to 0x5.
            var lockValue = (uint)_lockKillPassword.Value | (uint)_lockAccessPassword.Value | (uint)_lockEPCMemoryBank.Value |
                (uint)_lockTIDMemoryBank.Value | (uint)_lockUserMemoryBank.Value;
            var taskResult = await ReaderFunctions.SyncLockAnyTask(_password, lockValue);
            LockAnyGlowState = await PublishTagResultAsync("SyncLockAny", taskResult.ReaderErrorCode, taskResult.Timeout, taskResult.ResultData.ResultFlag, taskResult.ResultData.EPCList)
                ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        private async Task KillAnyTask()
        {
            var taskResult = await ReaderFunctions.SyncKillAnyTask(_password, 0);
            KillAnyGlowState = await PublishTagResultAsync("SyncKillAny", taskResult.ReaderErrorCode, taskResult.Timeout, taskResult.ResultData.ResultFlag, taskResult.ResultData.EPCList)
                ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        /// <summary>
        /// Publishes the outcome of a tag command and of each tag it reached; true when the reader carried it out
        /// </summary>
        private async Task<bool> PublishTagResultAsync(string command, tReaderErrorCode readerErrorCode, bool timeout, tResultFlag resultFlag, tEPCListEntry[] epcList)
        {
            // The checks run in order: reader error, then timeout, then result flag. Only the
            // first one that fails is published, as an error, and the method ends there.
            if (readerErrorCode != tReaderErrorCode.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{command}: {TranslateReaderErrorCode.Translate(readerErrorCode)}", Classes.EnumMessageType.Error));
                return false;
            }
            if (timeout)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{command}: {Resources.Timeout}", Classes.EnumMessageType.Error));
                return false;
            }
            if (resultFlag != tResultFlag.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{command}: {TranslateResultFlag.Translate(resultFlag)}", Classes.EnumMessageType.Error));
                return false;
            }
            // Success is published only after all three checks pass, followed by one line per tag.
            // The method still returns true when a single tag reports its own error code, so that
            // tag's error line does not turn the glow red.
            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{command}: {Resources.Successful}", Classes.EnumMessageType.Info));
            // epcList is enumerated without a null check; an empty array just adds no tag lines.
            foreach (var e in epcList)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}",
                    e.enTagErrorCode == tTagErrorCode.NOERROR ? Classes.EnumMessageType.Info : Classes.EnumMessageType.Error));
            }
            return true;
        }

        /// <summary>
        /// Counts the new EPC one up (after a successful write with auto increment)
        /// </summary>
        private void IncrementEPC()
        {
            // The hex string is read as a number made of 16-bit words, with the last word the
            // least significant.
            var words = ReaderHelper.HexToUshortList(_newEPCAsString);
            // Increments the last word and carries to the left while a word wraps to 0: words
            // 0x1234 0xFFFF become 0x1235 0x0000. If every word was 0xFFFF, they all become 0x0000
            // and the length stays the same.
            for (var i = words.Count - 1; i >= 0 && ++words[i] == 0; i--)
            {
            }
            NewEPCAsString = ReaderHelper.UshortListToHex(words);
        }

        #endregion

        #region Message handling

        /// <summary>
        /// Only UnlockPasswordEntered is acted on, by recomputing whether the tab is shown; other
        /// message types are ignored and the task completes at once.
        /// </summary>
        public Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            if (caliburnMessage.MessageType == Caliburn.EnumMessageType.UnlockPasswordEntered)
            {
                UpdateShowTab();
            }

            return Task.CompletedTask;
        }

        #endregion
    }
}
