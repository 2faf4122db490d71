/*
 * Writes data to a tag memory bank through the reader, in three variants: to one given EPC, masked
 * to one given EPC, and masked to any tag in the field. Each method reads the password, memory
 * bank, start address, data and mask from fields shared across the class, awaits one reader task,
 * and then checks the reader error code, then the timeout, and only then the result flag. Every
 * outcome is published as a status message through the event aggregator. Finally each method sets
 * its own glow state property, and the any-tag variant also replaces Tags and Tag.
 * ConfigureAwait(true) resumes each continuation on the captured context, so these property
 * updates run there.
 */
using Caliburn.Micro;
using System;
using ReaderStartV3.Properties;
using System.Linq;
using System.Threading.Tasks;
using RRU4DotNet;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using Effects;
using ReaderStartV3.Helper;

namespace ReaderStartV3.ViewModels
{
    internal sealed partial class TabTestGen2FunctionsViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        /// <summary>
        /// Success here depends only on the overall result flag, so the glow shows OK even if every
        /// entry in EPCList carries a tag error code.
        /// </summary>
        private async Task WriteDataSpecificAsync(CEPC epc)
        {
            var writeDataSpecificSuccess = false;
            // The memory bank value is cast to the reader's enum, and _data is copied with ToArray
            // at call time, so later edits to the collection do not affect this write.
            var resultOperationWriteTag = await ReaderFunctionsClass.ReaderFunctions.SyncWriteDataSpecificTask(epc, _password, (tTagMemoryBank)_memoryBankWrite.Value, _memoryAddressWrite, _data.ToArray()).ConfigureAwait(true);

            // The reader error code is checked before Timeout, and ResultData is read only when
            // both checks pass, so ResultData is never inspected after a reader error or a
            // timeout.
            if (resultOperationWriteTag.ReaderErrorCode != tReaderErrorCode.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {TranslateReaderErrorCode.Translate(resultOperationWriteTag.ReaderErrorCode)}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
            }
            else if (resultOperationWriteTag.Timeout)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {Resources.Timeout}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
            }
            else
            {
                if (resultOperationWriteTag.ResultData.ResultFlag == tResultFlag.NOERROR)
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {Resources.Successful}", Classes.EnumMessageType.Info)).ConfigureAwait(true);
                    writeDataSpecificSuccess = true;

                    // Each responding tag gets its own line, and the two branches differ only in
                    // message type, which is Info or Error according to that tag's error code.
                    foreach (var item in resultOperationWriteTag.ResultData.EPCList)
                    {
                        if (item.enTagErrorCode == tTagErrorCode.NOERROR)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(item.pEPC, " ")}: {TranslateTagErrorCode.Translate(item.enTagErrorCode)}", Classes.EnumMessageType.Info)).ConfigureAwait(true);
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(item.pEPC, " ")}: {TranslateTagErrorCode.Translate(item.enTagErrorCode)}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
                        }
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteDataSpecific: {TranslateResultFlag.Translate(resultOperationWriteTag.ResultData.ResultFlag)}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
                }
            }

            // Every path that leaves the flag false sets None, including a reader error, a timeout
            // and a non-NOERROR result flag.
            WriteDataSpecificGlowState = writeDataSpecificSuccess == true ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.None;
        }

        /// <summary>
        /// Sends _dataMask along with _data. Unlike the plain write, the glow is set only inside
        /// the result-flag branches, so after a reader error or a timeout
        /// WriteMaskedDataSpecificGlowState keeps whatever value it had before.
        /// </summary>
        private async Task WriteMaskedDataSpecificAsync(CEPC epc)
        {
            var resultOperationWriteTag = await ReaderFunctionsClass.ReaderFunctions.SyncWriteMaskedDataSpecificTask(epc, _password, (tTagMemoryBank)_memoryBankWrite.Value, _memoryAddressWrite, _data.ToArray(), _dataMask.ToArray()).ConfigureAwait(true);

            if (resultOperationWriteTag.ReaderErrorCode != tReaderErrorCode.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataSpecific: {TranslateReaderErrorCode.Translate(resultOperationWriteTag.ReaderErrorCode)}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
            }
            else if (resultOperationWriteTag.Timeout)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataSpecific: {Resources.Timeout}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
            }
            else
            {
                if (resultOperationWriteTag.ResultData.ResultFlag == tResultFlag.NOERROR)
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataSpecific: {Resources.Successful}", Classes.EnumMessageType.Info)).ConfigureAwait(true);
                    // OK needs at least one tag reporting NOERROR. An empty EPCList, or one in
                    // which every tag failed, leaves the glow at None even though the overall
                    // result was successful.
                    var writeMaskedDataSpecificSuccess = false;

                    foreach (var item in resultOperationWriteTag.ResultData.EPCList)
                    {
                        if (item.enTagErrorCode == tTagErrorCode.NOERROR)
                        {
                            writeMaskedDataSpecificSuccess = true;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(item.pEPC, " ")}: {TranslateTagErrorCode.Translate(item.enTagErrorCode)}", Classes.EnumMessageType.Info)).ConfigureAwait(true);
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(item.pEPC, " ")}: {TranslateTagErrorCode.Translate(item.enTagErrorCode)}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
                        }
                    }

                    WriteMaskedDataSpecificGlowState = writeMaskedDataSpecificSuccess == true ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.None;
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataSpecific: {TranslateResultFlag.Translate(resultOperationWriteTag.ResultData.ResultFlag)}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
                    // A failed result flag clears any earlier OK glow.
                    WriteMaskedDataSpecificGlowState = GlowBehavior.GlowState.None;
                }
            }
        }

        /// <summary>
        /// Takes no EPC, so every tag that answers is written. The responding tags become the new
        /// Tags collection, and the method then tries to reselect the tag that was selected before.
        /// </summary>
        private async Task WriteMaskedDataAnyAsync()
        {
            var writeMaskedDataAnySuccess = false;
            // The selected EPC is saved before the call because Tags and Tag are replaced at the
            // end. It is null when no tag is selected.
            var tag = _tag?.EPC;
            // The list is built locally and assigned once. On an error, a timeout or a failed
            // result flag it stays empty, so Tags is cleared and Tag becomes null.
            var lTags = new BindableCollection<TagWithDataAndTypeClass>();
            var resultOperationWriteTag = await ReaderFunctionsClass.ReaderFunctions.SyncWriteMaskedDataAnyTask(_password, (tTagMemoryBank)_memoryBankWrite.Value, _memoryAddressWrite, _data.ToArray(), _dataMask.ToArray()).ConfigureAwait(true);

            if (resultOperationWriteTag.ReaderErrorCode != tReaderErrorCode.NOERROR)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataAny: {TranslateReaderErrorCode.Translate(resultOperationWriteTag.ReaderErrorCode)}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
            }
            else if (resultOperationWriteTag.Timeout)
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataAny: {Resources.Timeout}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
            }
            else
            {
                if (resultOperationWriteTag.ResultData.ResultFlag == tResultFlag.NOERROR)
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataAny: {Resources.Successful}", Classes.EnumMessageType.Info)).ConfigureAwait(true);
                    writeMaskedDataAnySuccess = true;

                    foreach (var item in resultOperationWriteTag.ResultData.EPCList)
                    {
                        // Each entry keeps the port it was reported on, so the same EPC seen on
                        // two ports yields two entries.
                        var newTag = new TagWithDataAndTypeClass(item.pEPC, item.ubPort);

                        // Earlier entries with an equal EPC are marked MultipleTag, and so is the
                        // new one. For example, with responses A on port 1, B, then A on port 2,
                        // the third step flags both A entries and leaves B unflagged. The
                        // duplicates are kept rather than merged.
                        foreach (var itemInside in lTags.Where(t => t.EPC.Compare(newTag.EPC)))
                        {
                            itemInside.MultipleTag = true;
                            newTag.MultipleTag = true;
                        }

                        if (item.enTagErrorCode == tTagErrorCode.NOERROR)
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(newTag.EPC, " ")}: {TranslateTagErrorCode.Translate(item.enTagErrorCode)}", Classes.EnumMessageType.Info)).ConfigureAwait(true);
                        }
                        else
                        {
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(newTag.EPC, " ")}: {TranslateTagErrorCode.Translate(item.enTagErrorCode)}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
                        }

                        // The entry is added only after the duplicate scan, so it never matches
                        // itself.
                        lTags.Add(newTag);
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataAny: {TranslateResultFlag.Translate(resultOperationWriteTag.ResultData.ResultFlag)}", Classes.EnumMessageType.Error)).ConfigureAwait(true);
                }
            }

            Tags = lTags;
            // With duplicate EPCs, the first matching entry is reselected. If the saved EPC did
            // not respond, no match is found and Tag becomes null.
            Tag = lTags.FirstOrDefault(t => t.EPC.Compare(tag));
            // As in the specific write, OK follows the overall result flag regardless of the
            // per-tag error codes.
            WriteMaskedDataAnyGlowState = writeMaskedDataAnySuccess == true ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.None;
        }
    }
}
