/*
 * Runs the Gen2 test tab's reader commands: EPC inventory, EPC writes, password writes, memory
 * reads and writes (plain and masked) and lock. Most commands pair a public Caliburn action, which
 * checks that a tag is selected, sets IsBusy, awaits a private task and clears IsBusy, with a
 * Can-property of the same name that Caliburn.Micro uses as the action's guard. Each task awaits
 * one ReaderFunctions call and then checks, in this order, the reader error code, the timeout flag
 * and the result flag, publishing a StatusDataClass message on the event aggregator for each
 * outcome and, on success, one message per returned tag entry. The specific variants select the
 * tag by the selected tag's EPC, while the Any variants pass null instead. The inventory, lock and
 * all writes except the Any variants set a glow state, and reads and Any variants set none;
 * offsets, lengths, memory bank and data strings come from
 * TestGloballyVariables.LatestTestSettingsSpecificClass at call time.
 */
using Caliburn.Micro;
using Effects;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Properties;
using ReaderFunctionsClass;
using RRU4DotNetEventHandlerClass;
using RRU4DotNet;
using System;
using System.Linq;
using System.Threading.Tasks;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    internal sealed partial class TabTestGen2FunctionsViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        #region Tasks and RRU4Dot.Net calls

        // #################################################################################################
        // SyncGetEPCs
        //

        /// <summary>
        /// The SyncGetEPCs call as a task
        /// </summary>
        private async Task SyncGetEPCsTask()
        {
            // Captures the EPC of the currently selected tag before the list is rebuilt, so the
            // same tag can be reselected afterwards; it is null when no tag is selected.
            var epc = _tag?.EPC;

            // A fresh collection is filled and then swapped into Tags in one assignment, instead
            // of editing the bound list item by item while the reader call is in progress.
            var tags = new BindableCollection<TagWithDataAndTypeClass>();

            // Awaited without ConfigureAwait, so the rest of the method resumes on the captured
            // context, where Tags, Tag and the glow state are assigned.
            var taskResult = await ReaderFunctions.SyncGetEPCsTask();

            // The checks are nested so that the timeout flag is only consulted when the reader
            // reported no error, and the result flag only when there was no timeout; each failing
            // level produces exactly one error message.
            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        // Each inventory entry becomes a TagWithDataAndTypeClass built from its
                        // EPC and the port it was seen on, in the order the reader returned them.
                        foreach (TagWithDataAndTypeClass newTag in from c in taskResult.ResultData.EPCList
                                                                   select new TagWithDataAndTypeClass(c.pEPC, c.ubPort))
                        {
                            // Flags duplicates: every tag already in the list whose EPC equals the
                            // new one is marked MultipleTag, and so is the new one. For EPCs read
                            // as A, B, A, the first A is flagged when the third arrives, the third
                            // A is flagged too, and B stays unflagged.
                            tags
                                .Where(c => c.EPC.Compare(newTag.EPC))
                                .Apply(c =>
                                    {
                                        c.MultipleTag = true;
                                        newTag.MultipleTag = true;
                                    });

                            // The new tag is added only after the comparison, so it is never
                            // matched against itself and a single occurrence stays unflagged.
                            tags.Add(newTag);
                        }

                        // Reached only when the reader, timeout and result-flag checks all passed;
                        // an empty EPC list still counts as success here.
                        SyncGetEPCsGlowState = GlowBehavior.GlowState.OK;

                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetEPCs: {Resources.Successful}", EnumMessageType.Info));
                    }
                    else
                    {
                        // A NOSTANDARD result additionally broadcasts a NoCommunicationStandard
                        // Caliburn message with no payload, on a background thread, before the
                        // usual error handling below runs.
                        if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOSTANDARD)
                        {
                            await _eventAggregator.PublishOnBackgroundThreadAsync(new CaliburnMessageClass(Caliburn.EnumMessageType.NoCommunicationStandard, null));
                        }

                        // NOTAG turns the glow into a warning only when the application setting
                        // ShowNoTagAsWarning is on; any other result flag, or NOTAG with the
                        // setting off, shows an error.
                        SyncGetEPCsGlowState = (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOTAG) && _applicationSettings.ShowNoTagAsWarning
                            ? GlowBehavior.GlowState.Warning
                            : GlowBehavior.GlowState.Error;

                        // The status message is published with the Error type even when the glow
                        // state above chose Warning.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetEPCs: {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    // A timeout is reported without looking at ResultData.
                    SyncGetEPCsGlowState = GlowBehavior.GlowState.Error;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetEPCs: {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                // A reader-level error skips both the timeout and the result-flag checks; the code
                // is translated into text for the status line.
                SyncGetEPCsGlowState = GlowBehavior.GlowState.Error;

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetEPCs: {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }

            // Assigned in every outcome, so after any failure the tag list is replaced by an empty
            // collection.
            Tags = tags;

            // Reselects the previously selected tag by EPC in the new list; if that EPC was not
            // read again, or the list is empty, Tag becomes null, which in turn makes the
            // Can-guards that test _tag return false.
            Tag = Tags.FirstOrDefault(c => c.EPC.Compare(epc));
        }

        // #################################################################################################
        // SyncWriteEPCSpecificTask
        //

        /// <summary>
        /// Can write EPC specific?
        /// </summary>
        public bool CanWriteEPCSpecific
        {
            get
            {
                // Guard for WriteEPCSpecific: the action needs a selected tag because its EPC is
                // used to address the write.
                return _tag != null;
            }
        }

        /// <summary>
        /// Write EPC to tag, select tag by EPC
        /// </summary>
        public async void WriteEPCSpecific()
        {
            // Rechecked inside the action because the method can also be invoked directly, not
            // only through the guarded button.
            if (_tag != null)
            {
                // IsBusy brackets the whole awaited operation and is cleared once the task has
                // completed.
                IsBusy = true;

                // Passes the EPC of the tag selected at the moment of the click; later selection
                // changes do not affect this write.
                await WriteEPCSpecificTask(_tag.EPC);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Write EPC to tag, select tag by EPC normal task
        /// </summary>
        /// <param name="epc">The epc to select the tag</param>
        private async Task WriteEPCSpecificTask(CEPC epc)
        {
            // Stays false unless the result flag is NOERROR; it drives the glow state set at the
            // end of the method.
            var ok = false;

            // The selected tag's EPC chooses which tag is written, _password is the access
            // password used for the write, and _newEPC is the value to store.
            var taskResult = await ReaderFunctions.SyncWriteEPCSpecificTask(epc, _password, _newEPC);

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteEPCSpecific: {Resources.Successful}", EnumMessageType.Info));

                        // Set from the overall result flag alone, so the glow shows OK even if
                        // some entries in EPCList report a tag error, and also when the list is
                        // empty.
                        ok = true;

                        // Each returned entry gets its own status line, Info when its tag error
                        // code is NOERROR and Error otherwise.
                        foreach (var e in taskResult.ResultData.EPCList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                // With auto-increment on, the new EPC is advanced once per entry
                                // that reports success; two successful entries advance it twice.
                                if (_autoIncrement)
                                {
                                    IncrementEPC();
                                }

                                // FormatNullEPC renders the entry's EPC with a space separator,
                                // followed by the translated tag error code.
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Info));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteEPCSpecific: {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteEPCSpecific: {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteEPCSpecific: {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }

            // Sets the button's glow from the overall result only, after every status message has
            // been published.
            WriteEPCSpecificGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        // #################################################################################################
        // SyncWriteEPCToSingleTask
        //

        /// <summary>
        /// Write EPC to tag
        /// </summary>
        public async void WriteEPC()
        {
            // This action has no tag guard, because the write below does not address a selected
            // tag.
            IsBusy = true;

            await WriteEPCToSingleTagTask();

            IsBusy = false;
        }

        /// <summary>
        /// Write EPC to tag normal task.
        /// </summary>
        private async Task WriteEPCToSingleTagTask()
        {
            var ok = false;

            // Only the new EPC and the password are passed, with no EPC for selection; note the
            // argument order differs from the specific write, where the password comes before the
            // new EPC.
            var taskResult = await ReaderFunctions.SyncWriteEPCToSingleTagTask(_newEPC, _password);

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteEPCToSingleTag: {Resources.Successful}", EnumMessageType.Info));

                        // As in the specific write, success is taken from the result flag, not
                        // from the individual tag error codes.
                        ok = true;

                        foreach (var e in taskResult.ResultData.EPCList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                // Advances the new EPC once per successfully written entry when
                                // auto-increment is on, so consecutive clicks write consecutive
                                // values.
                                if (_autoIncrement)
                                {
                                    IncrementEPC();
                                }

                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Info));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteEPCToSingleTag: {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteEPCToSingleTag: {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteEPCToSingleTag: {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }

            // Updates WriteEPCGlowState, not the glow of the specific write.
            WriteEPCGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        // #################################################################################################
        // SyncWriteDataSpecificTask (SetPasswordSpecific)
        //

        /// <summary>
        /// Can SetPasswordSpecific?
        /// </summary>
        public bool CanSetPasswordSpecific
        {
            get
            {
                // Guard for SetPasswordSpecific: a selected tag is needed to address the password
                // write.
                return _tag != null;
            }
        }

        /// <summary>
        /// Set password specific, select tag by EPC
        /// </summary>
        public async void SetPasswordSpecific()
        {
            if (_tag != null)
            {
                IsBusy = true;

                // The selected tag's EPC is captured at the moment of the click and passed to the
                // task.
                await SetPasswordSpecificTask(_tag.EPC);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Set password specific, select tag by EPC normal task
        /// </summary>
        /// <param name="epc">The epc to select the tag</param>
        private async Task SetPasswordSpecificTask(CEPC epc)
        {
            var ok = false;

            // Writes the 32-bit new access password as two 16-bit words, high word first, into the
            // reserved bank at word offset 2, where EPC Gen2 keeps the access password. For
            // example, 0x12345678 is sent as { 0x1234, 0x5678 }; _password is the current access
            // password used for the write.
            var taskResult = await ReaderFunctions.SyncWriteDataSpecificTask(epc, _password, tTagMemoryBank.reserved, 2, new[] { (ushort)((_newPassword & 0xFFFF0000) >> 16), (ushort)(_newPassword & 0xFFFF) });

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {Resources.Successful}", EnumMessageType.Info));

                        // Success is taken from the overall result flag; per-entry tag errors
                        // still appear as Error status lines but do not change the glow.
                        ok = true;

                        // Unlike the EPC writes, no auto-increment happens here; each entry is
                        // only reported.
                        foreach (var e in taskResult.ResultData.EPCList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Info));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }

            // Sets only this button's glow, from the overall result.
            SetPasswordSpecificGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        // #################################################################################################
        // SyncWriteDataSpecificTask (SetKillPasswordSpecific)
        //

        /// <summary>
        /// Can SetKillPasswordSpecific?
        /// </summary>
        public bool CanSetKillPasswordSpecific
        {
            get
            {
                // Guard for SetKillPasswordSpecific, requiring a selected tag.
                return _tag != null;
            }
        }

        /// <summary>
        /// Set kill password specific, select tag by EPC
        /// </summary>
        public async void SetKillPasswordSpecific()
        {
            if (_tag != null)
            {
                IsBusy = true;

                // The selected tag's EPC is captured when the action starts.
                await SetKillPasswordSpecificTask(_tag.EPC);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Set kill password specific, select tag by EPC normal task
        /// </summary>
        /// <param name="epc">The epc to select the tag</param>
        private async Task SetKillPasswordSpecificTask(CEPC epc)
        {
            var ok = false;

            // Same split as for the access password, but at reserved-bank word offset 0, where EPC
            // Gen2 keeps the kill password. For example, 0xCAFE0001 becomes { 0xCAFE, 0x0001 }.
            var taskResult = await ReaderFunctions.SyncWriteDataSpecificTask(epc, _password, tTagMemoryBank.reserved, 0, new[] { (ushort)((_newKillPassword & 0xFFFF0000) >> 16), (ushort)(_newKillPassword & 0xFFFF) });

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {Resources.Successful}", EnumMessageType.Info));

                        // The glow shows OK whenever the result flag is NOERROR, whatever the
                        // individual tag error codes were.
                        ok = true;

                        // Each entry is reported separately; no state other than the status
                        // messages changes here.
                        foreach (var e in taskResult.ResultData.EPCList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Info));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }

            // Reports on this button's own glow state.
            SetKillPasswordSpecificGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        // #################################################################################################
        // SyncGetDataSpecificTask (ReadDataSpecific)
        //

        /// <summary>
        /// Can read data, specific?
        /// </summary>
        public bool CanReadDataSpecific
        {
            get
            {
                // Guard for ReadDataSpecific, requiring a selected tag.
                return _tag != null;
            }
        }

        /// <summary>
        /// Read data, specific, select tag by EPC
        /// </summary>
        public async void ReadDataSpecific()
        {
            if (_tag != null)
            {
                IsBusy = true;

                // Awaits the ReadDataSpecific overload that takes the whole tag object rather than
                // its EPC.
                await ReadDataSpecific(_tag);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Read data, specific, select tag by EPC normal task
        /// </summary>
        /// <param name="tag">The tag</param>
        private async Task ReadDataSpecificTask(TagClass tag)
        {
            // ConfigureAwait(false) lets everything after this call resume on a thread-pool
            // thread, so the messages below are published on whatever thread that is. Offset and
            // length are read from the global test settings at call time.
            var taskResult = await ReaderFunctions.SyncGetDataSpecificTask(tag, _password, TestGloballyVariables.LatestTestSettingsSpecificClass.OffsetTag, TestGloballyVariables.LatestTestSettingsSpecificClass.Len).ConfigureAwait(false);

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific: {Resources.Successful}", EnumMessageType.Info));

                        // Read results come in DataList, not in EPCList as for the writes; each
                        // entry carries its EPC, its data bytes and their size.
                        foreach (var e in taskResult.ResultData.DataList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                // One status line shows the same block of data in five renderings:
                                // hex, ASCII text, decimal, binary and octal, each limited to
                                // uiDataSize. Unlike the other messages, no message type is passed
                                // here.
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {Resources.Data}HEX: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.HEX)}; TXT: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.ASCII)}; DEC: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.DEC)}; BINÄR: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.BIN)}; OCT: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.OCT)}"));
                            }
                            else
                            {
                                // A tag that reported an error gets its translated error code
                                // instead of data.
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        // No glow state is set by this read on any path; only status messages
                        // report the outcome.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific: {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific: {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific: {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }
        }

        // #################################################################################################
        // SyncGetDataSpecificTask (ReadDataUntilEndOfBankSpecific)
        //

        /// <summary>
        /// Can read data until end of bank, specific?
        /// </summary>
        public bool CanReadDataUntilEndOfBankSpecific
        {
            get
            {
                // Guard for ReadDataUntilEndOfBankSpecific, requiring a selected tag.
                return _tag != null;
            }
        }

        /// <summary>
        /// Read data until end of bank, specific, select tag by EPC
        /// </summary>
        public async void ReadDataUntilEndOfBankSpecific()
        {
            if (_tag != null)
            {
                IsBusy = true;

                // Awaits SyncReadDataUntilEndOfBankSpecific with the selected tag object.
                await SyncReadDataUntilEndOfBankSpecific(_tag);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Read data until end of bank, specific, select tag by EPC normal task
        /// </summary>
        /// <param name="tag">The tag</param>
        private async Task ReadDataUntilEndOfBankSpecificTask(TagClass tag)
        {
            // Identical to ReadDataSpecificTask except that the length is 0 instead of the
            // configured Len; the start offset is still the configured OffsetTag.
            var taskResult = await ReaderFunctions.SyncGetDataSpecificTask(tag, _password, TestGloballyVariables.LatestTestSettingsSpecificClass.OffsetTag, 0).ConfigureAwait(false);

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific: {Resources.Successful}", EnumMessageType.Info));

                        // Each returned block is shown in all five renderings; its size comes from
                        // the entry, not from the request.
                        foreach (var e in taskResult.ResultData.DataList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {Resources.Data}HEX: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.HEX)}; TXT: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.ASCII)}; DEC: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.DEC)}; BINÄR: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.BIN)}; OCT: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.OCT)}"));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific: {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific: {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific: {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }
        }

        // #################################################################################################
        // SyncWriteDataSpecificTask (WriteDataSpecific)
        //

        /// <summary>
        /// Can write data, specific?
        /// </summary>
        public bool CanWriteDataSpecific
        {
            get
            {
                // Besides a selected tag, the data string entered for the write must have passed
                // its validation, since it is converted to bytes before writing.
                return _tag != null && !_dataAsStringHasError;
            }
        }

        /// <summary>
        /// Write data, specific, select tag by EPC
        /// </summary>
        public async void WriteDataSpecific()
        {
            if (_tag != null)
            {
                IsBusy = true;

                // Awaits WriteDataSpecificAsync with the selected tag's EPC.
                await WriteDataSpecificAsync(_tag.EPC);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Write data, specific, select tag by EPC normal task
        /// </summary>
        /// <param name="epc">The epc to select the tag</param>
        private async Task WriteDataSpecificTask(CEPC epc)
        {
            // Becomes true only when the overall result flag is NOERROR.
            var ok = false;

            byte[] data;

            // The data string is converted according to the chosen conversion type: HEX parses hex
            // digits, ASCII takes the characters as bytes.
            switch (TestGloballyVariables.LatestTestSettingsSpecificClass.EnumConversionType)
            {
                case EnumConversionType.HEX:
                    data = DataToString.DataStringHexToData(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataAsString);
                    break;

                case EnumConversionType.ASCII:
                    data = DataToString.ConvertStringToByteArray(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataAsString);
                    break;

                default:
                    // An unknown conversion type ends the method before any reader call, with no
                    // status message and no glow change.
                    return;
            }

            // The memory bank setting is cast to the reader's bank enum, and OffsetTag is shifted
            // right by 4, which divides it by 16 and drops the remainder: 40 becomes 2. The bytes
            // are converted with ToUShort before being sent.
            var taskResult = await ReaderFunctions.SyncWriteDataSpecificTask(epc, _password, (tTagMemoryBank)TestGloballyVariables.LatestTestSettingsSpecificClass.MemoryBank, TestGloballyVariables.LatestTestSettingsSpecificClass.OffsetTag >> 4, data.ToUShort()).ConfigureAwait(false);

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {Resources.Successful}", EnumMessageType.Info));

                        // Per-tag error codes do not affect the glow; they only choose Info or
                        // Error for each status line.
                        ok = true;

                        foreach (var e in taskResult.ResultData.EPCList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Info));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }

            // Sets WriteEPCSpecificGlowState, the same indicator the specific EPC write uses, so
            // whichever of the two operations ran last determines what it shows.
            WriteEPCSpecificGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        // #################################################################################################
        // SyncWriteMaskedAsmPro88GeneralBitsTask (WriteMaskedDataSpecific)
        //

        /// <summary>
        /// Can write masked data, specific?
        /// </summary>
        public bool CanWriteMaskedDataSpecific
        {
            get
            {
                // Both the data string and the mask string must have passed validation, in
                // addition to a tag being selected.
                return _tag != null && !_dataAsStringHasError && !_dataMaskAsStringHasError;
            }
        }

        /// <summary>
        /// Write masked data, specific, select tag by EPC
        /// </summary>
        public async void WriteMaskedDataSpecific()
        {
            if (_tag != null)
            {
                IsBusy = true;

                // Awaits SyncWriteMaskedDataSpecificTask with the selected tag's EPC.
                await SyncWriteMaskedDataSpecificTask(_tag.EPC);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Write masked data, specific, select tag by EPC normal task
        /// </summary>
        private async Task WriteMaskedDataSpecificTask(CEPC epc)
        {
            var ok = false;

            // The data and the mask are converted separately, each with its own conversion type,
            // so data in hex can be combined with a mask in ASCII.
            byte[] data;

            switch (TestGloballyVariables.LatestTestSettingsSpecificClass.EnumConversionType)
            {
                case EnumConversionType.HEX:
                    data = DataToString.DataStringHexToData(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataAsString);
                    break;

                case EnumConversionType.ASCII:
                    data = DataToString.ConvertStringToByteArray(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataAsString);
                    break;

                default:
                    // An unknown data conversion type ends the method before the mask is looked at
                    // or the reader is called.
                    return;
            }

            byte[] dataMask;

            switch (TestGloballyVariables.LatestTestSettingsSpecificClass.EnumConversionTypeMask)
            {
                case EnumConversionType.HEX:
                    dataMask = DataToString.DataStringHexToData(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataMaskAsString);
                    break;

                case EnumConversionType.ASCII:
                    dataMask = DataToString.ConvertStringToByteArray(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataMaskAsString);
                    break;

                default:
                    // An unknown mask conversion type also ends the method silently, with no
                    // status message and no glow change.
                    return;
            }

            // Unlike the plain data write, OffsetTag is passed without the shift by 4, and the
            // separate OffsetTagMask is passed alongside it; data and mask are each converted with
            // ToUShort.
            var taskResult = await ReaderFunctions.SyncWriteMaskedAsmPro88GeneralBitsTask(epc, _password, TestGloballyVariables.LatestTestSettingsSpecificClass.OffsetTag, TestGloballyVariables.LatestTestSettingsSpecificClass.OffsetTagMask, data.ToUShort(), dataMask.ToUShort()).ConfigureAwait(false);

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedAsmPro88GeneralBits: {Resources.Successful}", EnumMessageType.Info));

                        // Success again comes from the overall result flag, not from the per-tag
                        // codes reported below.
                        ok = true;

                        foreach (var e in taskResult.ResultData.EPCList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Info));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedAsmPro88GeneralBits: {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedAsmPro88GeneralBits: {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedAsmPro88GeneralBits: {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }

            // Also updates WriteEPCSpecificGlowState, shared with the specific EPC write and the
            // plain specific data write.
            WriteEPCSpecificGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        // #################################################################################################
        // SyncGetDataSpecificTask (ReadDataAny)
        //

        /// <summary>
        /// Read data, any
        /// </summary>
        private async Task GetDataAnyTask()
        {
            // Passes null in place of a tag, so no EPC is given to select a particular tag; offset
            // and length still come from the global settings.
            var taskResult = await ReaderFunctions.SyncGetDataSpecificTask(null, _password, TestGloballyVariables.LatestTestSettingsSpecificClass.OffsetTag, TestGloballyVariables.LatestTestSettingsSpecificClass.Len).ConfigureAwait(false);

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific (Any): {Resources.Successful}", EnumMessageType.Info));

                        // Every entry in DataList is reported, whichever tag it came from; the EPC
                        // shown in each line identifies the responding tag.
                        foreach (var e in taskResult.ResultData.DataList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {Resources.Data}HEX: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.HEX)}; TXT: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.ASCII)}; DEC: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.DEC)}; BINÄR: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.BIN)}; OCT: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.OCT)}"));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        // This read sets no glow state on any path; failures are visible only as
                        // status messages.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific (Any): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific (Any): {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific (Any): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }
        }

        // #################################################################################################
        // SyncGetDataSpecificTask (ReadDataUntilEndOfBankAny)
        //

        /// <summary>
        /// Read data until end of bank, any
        /// </summary>
        private async Task ReadDataUntilEndOfBankAnyTask()
        {
            // Combines both variations: null instead of a tag and a length of 0 instead of Len.
            var taskResult = await ReaderFunctions.SyncGetDataSpecificTask(null, _password, TestGloballyVariables.LatestTestSettingsSpecificClass.OffsetTag, 0).ConfigureAwait(false);

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific (Any): {Resources.Successful}", EnumMessageType.Info));

                        // Each entry reports its own data size, so blocks of different lengths can
                        // appear in one result.
                        foreach (var e in taskResult.ResultData.DataList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {Resources.Data}HEX: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.HEX)}; TXT: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.ASCII)}; DEC: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.DEC)}; BINÄR: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.BIN)}; OCT: {DataToString.Format(e.uiDataSize, e.pData,BlockFormat.OCT)}"));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific (Any): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific (Any): {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncGetDataSpecific (Any): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }
        }

        // #################################################################################################
        // SyncWriteDataSpecificTask (WriteDataAny)
        //

        /// <summary>
        /// Write data, any
        /// </summary>
        private async Task WriteDataAnyTask()
        {
            // This write has no success flag and sets no glow state; the outcome is visible only
            // in the status messages.
            byte[] data;

            switch (TestGloballyVariables.LatestTestSettingsSpecificClass.EnumConversionType)
            {
                case EnumConversionType.HEX:
                    data = DataToString.DataStringHexToData(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataAsString);
                    break;

                case EnumConversionType.ASCII:
                    data = DataToString.ConvertStringToByteArray(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataAsString);
                    break;

                default:
                    // An unknown conversion type returns before any reader call and without any
                    // status message.
                    return;
            }

            // Same parameters as the specific data write, including the shift of OffsetTag by 4,
            // but with null in place of an EPC.
            var taskResult = await ReaderFunctions.SyncWriteDataSpecificTask(null, _password, (tTagMemoryBank)TestGloballyVariables.LatestTestSettingsSpecificClass.MemoryBank, TestGloballyVariables.LatestTestSettingsSpecificClass.OffsetTag >> 4, data.ToUShort()).ConfigureAwait(false);

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific (Any): {Resources.Successful}", EnumMessageType.Info));

                        // Every entry is reported with the EPC it came back with, Info on success
                        // and Error otherwise.
                        foreach (var e in taskResult.ResultData.EPCList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Info));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific (Any): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific (Any): {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific (Any): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }
        }

        // #################################################################################################
        // SyncWriteMaskedAsmPro88GeneralBitsTask (WriteMaskedDataAny)
        //

        /// <summary>
        /// Write masked data, any
        /// </summary>
        private async Task WriteMaskedDataAnyTask()
        {
            // Builds data and mask exactly as the specific masked write does; an unknown
            // conversion type for either one ends the method silently.
            byte[] data;

            switch (TestGloballyVariables.LatestTestSettingsSpecificClass.EnumConversionType)
            {
                case EnumConversionType.HEX:
                    data = DataToString.DataStringHexToData(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataAsString);
                    break;

                case EnumConversionType.ASCII:
                    data = DataToString.ConvertStringToByteArray(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataAsString);
                    break;

                default:
                    return;
            }

            byte[] dataMask;

            switch (TestGloballyVariables.LatestTestSettingsSpecificClass.EnumConversionTypeMask)
            {
                case EnumConversionType.HEX:
                    dataMask = DataToString.DataStringHexToData(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataMaskAsString);
                    break;

                case EnumConversionType.ASCII:
                    dataMask = DataToString.ConvertStringToByteArray(TestGloballyVariables.LatestTestSettingsSpecificClass.TestSpecificDataMaskAsString);
                    break;

                default:
                    return;
            }

            // Same call as the specific masked write, with null instead of an EPC; OffsetTag is
            // again passed unshifted together with OffsetTagMask.
            var taskResult = await ReaderFunctions.SyncWriteMaskedAsmPro88GeneralBitsTask(null, _password, TestGloballyVariables.LatestTestSettingsSpecificClass.OffsetTag, TestGloballyVariables.LatestTestSettingsSpecificClass.OffsetTagMask, data.ToUShort(), dataMask.ToUShort()).ConfigureAwait(false);

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedAsmPro88GeneralBits (Any): {Resources.Successful}", EnumMessageType.Info));

                        // Only status messages are produced; no glow state is touched by this
                        // method.
                        foreach (var e in taskResult.ResultData.EPCList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Info));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedAsmPro88GeneralBits (Any): {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedAsmPro88GeneralBits (Any): {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedAsmPro88GeneralBits (Any): {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }
        }

        // #################################################################################################
        // SyncLockSpecificTask (LockSpecific)
        //

        /// <summary>
        /// Can lock, specific?
        /// </summary>
        public bool CanLockSpecific
        {
            get
            {
                // Guard for LockSpecific, requiring a selected tag.
                return _tag != null;
            }
        }

        /// <summary>
        /// Lock, specific, select tag by EPC
        /// </summary>
        public async void LockSpecific()
        {
            if (_tag != null)
            {
                IsBusy = true;

                // The selected tag's EPC is captured when the action starts and passed to the
                // task.
                await LockSpecificTask(_tag.EPC);

                IsBusy = false;
            }
        }

        /// <summary>
        /// Lock, specific, select tag by EPC normal task
        /// </summary>
        /// <param name="epc">The epc to select the tag</param>
        private async Task LockSpecificTask(CEPC epc)
        {
            var ok = false;

            // The lock command word is built by OR-ing the Value of the five lock selections for
            // kill password, access password and the EPC, TID and user banks, each cast to uint;
            // bits set by more than one selection simply merge.
            var lockValue = (uint)_lockKillPassword.Value |
            (uint)_lockAccessPassword.Value |
            (uint)_lockEPCMemoryBank.Value |
            (uint)_lockTIDMemoryBank.Value |
            (uint)_lockUserMemoryBank.Value;

            // Sends the combined lock value to the tag selected by EPC, using _password as the
            // access password.
            var taskResult = await ReaderFunctions.SyncLockSpecificTask(epc, _password, lockValue);

            if (taskResult.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (taskResult.Timeout == false)
                {
                    if (taskResult.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncLockSpecific: {Resources.Successful}", EnumMessageType.Info));

                        // Set from the overall result flag; individual tag errors below still show
                        // as Error lines without changing the glow.
                        ok = true;

                        foreach (var e in taskResult.ResultData.EPCList)
                        {
                            if (e.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Info));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(e.pEPC, " ")}: {TranslateTagErrorCode.Translate(e.enTagErrorCode)}", EnumMessageType.Error));
                            }
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncLockSpecific: {TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}", EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncLockSpecific: {Resources.Timeout}", EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncLockSpecific: {TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}", EnumMessageType.Error));
            }

            // Sets this button's own glow after all status lines have been published.
            LockSpecificGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        #endregion
    }
}
