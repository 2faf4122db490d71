/*
 * Reads a block of tag memory through the reader and shows the words per tag. ReadDataSpecific
 * addresses one tag by EPC and merges the answers into the existing Tags collection.
 * ReadDataAnyTask reads every tag in the field and replaces Tags with a new collection. Both
 * translate reader error, timeout, result flag and per-tag error into status messages and glow
 * states, then reselect the tag that was selected before.
 */
using Caliburn.Micro;
using Effects;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Helper;
using ReaderStartV3.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ReaderStartV3.ViewModels
{
    internal sealed partial class TabTestGen2FunctionsViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        private async Task ReadDataSpecific(TagClass tag)
        {
            // EPC and port/property are saved before the read because Tags is changed below, and
            // they are used to reselect the same entry afterwards.
            var oldEPC = tag.EPCAsString;
            var oldPortAndProperty = tag.PortAndProperty;
            // The read uses the bank, start address and word count set on this tab. The bank must
            // have a value, or the cast fails.
            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructSyncReadDataSpecific> result = await ReaderFunctions.SyncReadDataSpecificTask(tag.EPC, this._password, (tTagMemoryBank)this._memoryBankRead!.Value, this._memoryAddressRead, this._wordCount, false);
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultData!.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncReadDataSpecific: {Resources.Successful}", Classes.EnumMessageType.Info));
                        var EPCList = result.ResultData.EPCList;
                        var addedTags = new List<TagWithDataAndTypeClass>();
                        for (int i = 0; i < EPCList!.Length; i++)
                        {
                            var tEPCListEntry = EPCList[i];
                            // Each answer entry becomes a new tag object, and old entries are
                            // removed rather than updated.
                            TagWithDataAndTypeClass newTag = new TagWithDataAndTypeClass(tEPCListEntry.pEPC, tEPCListEntry.ubPort)!;

                            TagWithDataAndTypeClass? existingTag;
                            // This removes every existing entry with the same EPC and
                            // port/property. Entries added earlier in this same answer are spared,
                            // so a tag reported twice on one port keeps both rows. The loop
                            // repeats until no match is left.
                            while ((existingTag = this.Tags?.FirstOrDefault(e => string.Equals(e.EPCAsString, newTag.EPCAsString, StringComparison.Ordinal) && e.PortAndProperty == newTag.PortAndProperty && !addedTags.Any(a => ReferenceEquals(a, e)))) != null)
                            {
                                this.Tags!.Remove(existingTag);
                            }

                            // Without a Tags collection the entry is skipped entirely, including
                            // its status message.
                            if (this.Tags == null)
                            {
                                continue;
                            }

                            // Any remaining entry with the same EPC but a different port, or one
                            // added earlier in this answer, marks both as multiple.
                            foreach (var multipleTag in this.Tags.Where(e => string.Equals(e.EPCAsString, newTag.EPCAsString, StringComparison.Ordinal)))
                            {
                                multipleTag.MultipleTag = true;
                                newTag.MultipleTag = true;
                            }

                            if (tEPCListEntry.enTagErrorCode == tTagErrorCode.NOERROR)
                            {
                                newTag.DataMemoryBank = $"{Resources.Data} ({Resources.ResourceManager.GetString(this._memoryBankRead.Value.ToString(), Resources.Culture)})";
                                // Word addresses count up from the start address. Starting at
                                // address 2 with 3 words gives addresses 2, 3 and 4.
                                for (uint loopCountRRUWordData = 0; loopCountRRUWordData < tEPCListEntry.rguwData!.Length; loopCountRRUWordData++)
                                {
                                    newTag.Data!.Add(new TagDataClass(this._memoryAddressRead + loopCountRRUWordData, tEPCListEntry.rguwData[loopCountRRUWordData])!);
                                }
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(newTag.EPC, " ")}: {TranslateTagErrorCode.Translate(tEPCListEntry.enTagErrorCode)}", Classes.EnumMessageType.Info));
                            }
                            else
                            {
                                // A tag error still adds the tag, just without data, so it stays
                                // visible in the list.
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(newTag.EPC, " ")}: {TranslateTagErrorCode.Translate(tEPCListEntry.enTagErrorCode)}", Classes.EnumMessageType.Error));
                            }
                            this.Tags.Add(newTag);
                            addedTags.Add(newTag);
                        }

                        // Reselection needs both EPC and port/property to match, which gives null
                        // when the old entry was replaced by one on another port.
                        this.Tag = this.Tags?.FirstOrDefault(e => string.Equals(e.EPCAsString, oldEPC, StringComparison.Ordinal) && e.PortAndProperty == oldPortAndProperty)!;
                        if (this._tag != null)
                        {
                            this._tag.IsSelected = true;
                        }
                        this.ReadDataSpecificGlowState = GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncReadDataSpecific: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", Classes.EnumMessageType.Error));
                        this.ReadDataSpecificGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncReadDataSpecific: {Resources.Timeout}", Classes.EnumMessageType.Error));
                    this.ReadDataSpecificGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncReadDataSpecific: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}", Classes.EnumMessageType.Error));
                this.ReadDataSpecificGlowState = GlowBehavior.GlowState.Error;
            }
        }

        private async Task ReadDataAnyTask()
        {
            var oldEPC = this._tag?.EPCAsString;
            // This stays Error unless the result flag is NOERROR. It is written to the property
            // once at the end, so the glow changes only once per read.
            var _readDataAnyGlowState = GlowBehavior.GlowState.Error; // Initialize GlowState for data retrieval.
            // A new collection is built here, so tags from earlier reads are never kept.
            BindableCollection<TagWithDataAndTypeClass> tags = new BindableCollection<TagWithDataAndTypeClass>();

            var result = await ReaderFunctions.SyncReadDataAnyTask(this._password, (tTagMemoryBank)this._memoryBankRead!.Value, this._memoryAddressRead, this._wordCount, false);
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultData!.ResultFlag == tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncReadDataAny: {Resources.Successful}", Classes.EnumMessageType.Info));
                        _readDataAnyGlowState = GlowBehavior.GlowState.OK;
                        // Result handling is at the end of the method
                        var EPCList = result.ResultData.EPCList;
                        for (int i = 0; i < EPCList!.Length; i++)
                        {
                            var tEPCListEntry = EPCList[i];
                            TagWithDataAndTypeClass newTag = new TagWithDataAndTypeClass(tEPCListEntry.pEPC, tEPCListEntry.ubPort)!;

                            // Only tags from this same answer are compared, so marking multiples
                            // ignores what was listed before.
                            foreach (var tag in from tag in tags
                                                where string.Equals(tag.EPCAsString, newTag.EPCAsString, StringComparison.Ordinal)
                                                select tag)
                            {
                                tag.MultipleTag = true;
                                newTag.MultipleTag = true;
                            }

                            if (tEPCListEntry.enTagErrorCode == tTagErrorCode.NOERROR)
                            {
                                newTag.DataMemoryBank = $"{Resources.Data} ({Resources.ResourceManager.GetString(this._memoryBankRead.Value.ToString(), Resources.Culture)})";
                                for (uint loopCountRRUWordData = 0; loopCountRRUWordData < tEPCListEntry.rguwData!.Length; loopCountRRUWordData++)
                                {
                                    newTag.Data!.Add(new TagDataClass(this._memoryAddressRead + loopCountRRUWordData, tEPCListEntry.rguwData[loopCountRRUWordData])!);
                                }
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(newTag.EPC, " ")}: {TranslateTagErrorCode.Translate(tEPCListEntry.enTagErrorCode)}", Classes.EnumMessageType.Info));
                            }
                            else
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(newTag.EPC, " ")}: {TranslateTagErrorCode.Translate(tEPCListEntry.enTagErrorCode)}", Classes.EnumMessageType.Error));
                            }
                            // Tags with an error are added too. Their data list stays empty.
                            tags.Add(newTag); // Add epc to the tag list.
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncReadDataAny: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncReadDataAny: {Resources.Timeout}", Classes.EnumMessageType.Error));
                }
            }
            else
            {
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncReadDataAny: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}", Classes.EnumMessageType.Error));
            }
            // Tags is replaced on every path, so a failed read leaves an empty list.
            this.Tags = tags;
            // Unlike ReadDataSpecific, reselection matches on EPC only and takes the first match.
            // A tag seen on several ports is reselected on whichever port came first.
            this.Tag = tags.FirstOrDefault(e => string.Equals(e.EPCAsString, oldEPC, StringComparison.Ordinal))!;
            this.ReadDataAnyGlowState = _readDataAnyGlowState;
        }
    }
}
