/*
 * Reads a tag memory bank over the air through three reader calls and merges the replies into the
 * view model's Tags collection. Each method awaits its reader task and then checks the reader
 * error code, the timeout and the result flag, in that order. A failing check publishes one
 * translated status message through the event aggregator. On success, every EPC list entry becomes
 * a tag object whose Data holds the returned words with consecutive addresses from zero, and
 * entries that share an EPC are flagged MultipleTag. Afterwards the selected Tag and a per-action
 * glow state are updated; these properties are shared with the rest of the partial class.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Effects;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using static ReaderFunctionsClass.ReaderFunctions;

namespace ReaderStartV3.ViewModels
{
    internal sealed partial class TabTestGen2FunctionsViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        /// <summary>
        /// Edit: Synchronously Read Data from a specific tag over air.
        /// </summary>
        public async Task SyncReadDataSpecificTaskAsync(TagWithDataAndTypeClass? tag)
        {
            // A null tag returns before the glow is cleared or any reader call is made, so nothing
            // in the view changes.
            if (tag is null) return;

            // Used only in the multi-entry branch, where a fresh object is built for each EPC list
            // entry.
            TagWithDataAndTypeClass newTag;
            //Clear glow effect
            ReadDataSpecificGlowState = GlowBehavior.GlowState.None;

            // The bank selected in _memoryBankRead is cast to the reader library's bank enum, and
            // the target tag is addressed by its EPC together with the current _password.
            var readDataTask = SyncReadDataSpecificTask(tag.EPC, _password, (RRU4DotNet.tTagMemoryBank)_memoryBankRead.Value, 0, 255);

            //Wait for result
            var result = await readDataTask;

            // The nested checks go from reader failure to timeout to the command's result flag.
            // The EPC list is read only when all three pass, and each failing level publishes its
            // own error text.
            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                // A timed-out call is reported on its own, and its result data is never read.
                if (result.Timeout == false)
                {
                    // ResultFlag is the command-level outcome; when it is not NOERROR, its
                    // translated text becomes the status message.
                    if (result.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        //Publish status: Successful
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataSpecificTaskAsync) + ": " + Properties.Resources.Successful, Classes.EnumMessageType.Info));

                        //Glow this tab and its submenu entry
                        ReadDataSpecificGlowState = GlowBehavior.GlowState.OK;

                        //Remember the tag(s) with data
                        if(result.ResultData.EPCList.Length == 1)
                        {
                            // Exactly one reply entry is treated as the requested tag itself, so
                            // the existing tag object is updated in place instead of being
                            // replaced in Tags.
                            RRU4DotNet.tEPCListEntry tagFromResult = result.ResultData.EPCList[0];
                            // The green flash starts whenever one entry came back, even if that
                            // entry carries a tag error; in that case the error branch also starts
                            // the red flash.
                            tag.FlashGreenStart();

                            //Set precise status message
                            if (tagFromResult.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                tag.Message = Properties.Resources.EpcUnchanged;

                                //Read data successfully
                                ushort address = 0;

                                // Old words are cleared first so that a shorter reply leaves no
                                // stale entries. The label is built from the bank enum's name
                                // looked up in the resources; ResourceManager.GetString returns
                                // null for an unknown name, which leaves the parentheses empty.
                                tag.Data.Clear();
                                //Format as DataMemoryBank (BankIdName)
                                tag.DataMemoryBank = Properties.Resources.Data + " (" + Properties.Resources.ResourceManager.GetString(_memoryBankRead.Value.ToString(), Properties.Resources.Culture) + ")";

                                foreach (var item in tagFromResult.rguwData)
                                {
                                    // Addresses follow reply order, so three words become
                                    // addresses 0, 1 and 2.
                                    tag.Data.Add(new TagDataClass(address++, item));
                                }
                            }
                            else
                            {
                                //Format tag status message
                                tag.Message = Properties.Resources.TagErrorCode + ": " + Helper.TranslateTagErrorCode.Translate(tagFromResult.enTagErrorCode);
                                // The tag keeps its previous Data here; only the message and the
                                // flash change.
                                tag.FlashRedStart();
                            }
                        }
                        else
                        {
                            //Remove existing catched tags with data, for the case of missing
                            if(Tags is not null)
                            {
                                TagWithDataAndTypeClass? i;

                                // Every entry whose EPC equals the requested one is removed, one
                                // per pass, because Remove takes out a single item and
                                // FirstOrDefault is run again until no match is left. With zero
                                // reply entries, the requested tag ends up removed and nothing is
                                // added.
                                while ((i = Tags?.FirstOrDefault(i => i.EPC.Compare(tag.EPC))) != null)
                                {
                                    Tags?.Remove(i);
                                }
                            }

                            //Process multiple tags
                            foreach (var tagFromResult in result.ResultData.EPCList)
                            {
                                //Create new tag
                                newTag = new TagWithDataAndTypeClass(tagFromResult.pEPC, tagFromResult.ubPort);

                                //Mark tags with the same EPC as multiple tags
                                if (Tags?.Where(i => i.EPC.Compare(tagFromResult.pEPC)) is not null)
                                {
                                    // Enumerable.Where never returns null, so the check above only
                                    // guards against a null Tags. Matches for the requested EPC
                                    // were removed earlier, so any match here was added earlier in
                                    // this loop; for example, the second of two replies with one
                                    // EPC flags both.
                                    foreach (var item in Tags.Where(i => i.EPC.Compare(tagFromResult.pEPC)))
                                    {
                                        item.MultipleTag = true;
                                        newTag.MultipleTag = true;
                                    }
                                }

                                // Data and label are filled only when the entry has no tag error,
                                // but the tag is added to Tags in both cases, with an Info or an
                                // Error status line.
                                if (tagFromResult.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                                {
                                    //Read data successfully
                                    ushort address = 0;

                                    //Format as DataMemoryBank (BankIdName)
                                    newTag.DataMemoryBank = Properties.Resources.Data + " (" + Properties.Resources.ResourceManager.GetString(_memoryBankRead.Value.ToString(), Properties.Resources.Culture) + ")";

                                    foreach (var item in tagFromResult.rguwData)
                                    {
                                        // Unlike the single-entry branch, which reuses the
                                        // existing object, addresses start at zero on a new tag
                                        // object.
                                        newTag.Data.Add(new TagDataClass(address++, item));
                                    }

                                    //Update status bar
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Tag + ": " + Helper.EPCToString.FormatNullEPC(newTag.EPC, " ")
                                                                                                                + ": " + Helper.TranslateTagErrorCode.Translate(tagFromResult.enTagErrorCode), Classes.EnumMessageType.Info));
                                }
                                else
                                {
                                    //Update status bar
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Tag + ": " + Helper.EPCToString.FormatNullEPC(newTag.EPC, " ")
                                                                                                                + ": " + Helper.TranslateTagErrorCode.Translate(tagFromResult.enTagErrorCode), Classes.EnumMessageType.Error));
                                }

                                // Nothing is added when Tags is null, and no message says so.
                                Tags?.Add(newTag);
                            }
                        }

                        //Reselect the selected tag
                        Tag = Tags?.FirstOrDefault(i => i.IsSelected);
                    }
                    else
                    {
                        //Update status bar
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataSpecificTaskAsync) + ": " + Helper.TranslateResultFlag.Translate(result.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    //Update status bar
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataSpecificTaskAsync) + ": " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else
            {
                //Update status bar
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataSpecificTaskAsync) + ": " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), Classes.EnumMessageType.Error));
            }
        }

        /// <summary>
        /// Edit: Synchronously Read Data Until End Of Bank from a specific tag over air.
        /// </summary>
        public async Task SyncReadDataUntilEndOfBankSpecific(TagClass tag)
        {
            // Reused for each stale entry found in Tags during the removal loop.
            TagWithDataAndTypeClass? sameTag;
            // Holds the tags added during this call; the removal step skips them so that replies
            // with a repeated EPC do not delete each other.
            var addedTags = new List<TagWithDataAndTypeClass>();
            // Stays false on any failure, so the glow is cleared at the end rather than kept from
            // an earlier run.
            var glow = false;

            // EPC and PortAndProperty are captured before the await so the same entry can be
            // reselected after Tags has been rebuilt; both values must match.
            var oldEPC = tag.EPC;
            var oldPortAndProperty = tag.PortAndProperty;
            // Uses the same bank and password handling as the single read and addresses the passed
            // tag by its EPC.
            var readDataTask = SyncReadDataUntilEndOfBankSpecificTask(tag.EPC, _password, (RRU4DotNet.tTagMemoryBank)_memoryBankRead.Value, 0, 255);

            //Wait for result
            var result = await readDataTask;

            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        //Publish status: Successful
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataUntilEndOfBankSpecific) + ": " + Properties.Resources.Successful, Classes.EnumMessageType.Info));

                        //Glow this tab and its submenu entry
                        glow = true;

                        //Remember the tag(s) with data
                        foreach (var tagFromResult in result.ResultData.EPCList)
                        {
                            //Create new tag
                            var newTag = new TagWithDataAndTypeClass(tagFromResult.pEPC, tagFromResult.ubPort);

                            //Remove existing catched tags with data
                            while ((sameTag = Tags?.FirstOrDefault(i => i.EPC.Compare(newTag.EPC) && !addedTags.Any(a => ReferenceEquals(a, i)))) != null)
                            {
                                // Example: two replies carry the EPC of one listed entry. The
                                // first pass removes the old entry and adds A. The second removes
                                // nothing, because A is in addedTags, and then flags A and the new
                                // tag as MultipleTag.
                                Tags?.Remove(sameTag);
                            }

                            // With no Tags collection, the entry is dropped without any status
                            // message, and the loop moves on to the next reply.
                            if (Tags is null) continue;

                            //Mark tags with the same EPC as multiple tags
                            foreach (var item in Tags.Where(i => i.EPC.Compare(newTag.EPC)))
                            {
                                item.MultipleTag = true;
                                newTag.MultipleTag = true;
                            }

                            // Addresses count up from zero for each tag as uint, one per returned
                            // word.
                            if (tagFromResult.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                //Read data successfully
                                uint address = 0;

                                //Format as DataMemoryBank (BankIdName)
                                newTag.DataMemoryBank = Properties.Resources.Data + " (" + Properties.Resources.ResourceManager.GetString(_memoryBankRead.Value.ToString(), Properties.Resources.Culture) + ")";

                                foreach (var item in tagFromResult.rguwData)
                                {
                                    newTag.Data.Add(new TagDataClass(address++, item));
                                }

                                //Update status bar
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Tag + ": " + Helper.EPCToString.FormatNullEPC(newTag.EPC, " ")
                                                                                                            + ": " + Helper.TranslateTagErrorCode.Translate(tagFromResult.enTagErrorCode), Classes.EnumMessageType.Info));
                            }
                            else
                            {
                                //Update status bar
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Tag + ": " + Helper.EPCToString.FormatNullEPC(newTag.EPC, " ")
                                                                                                            + ": " + Helper.TranslateTagErrorCode.Translate(tagFromResult.enTagErrorCode), Classes.EnumMessageType.Error));
                            }

                            Tags.Add(newTag);
                            // Recording the tag in addedTags right after adding it keeps later
                            // iterations from removing it.
                            addedTags.Add(newTag);
                        }

                        //Reselect the previously selected tag
                        Tag = Tags?.FirstOrDefault(i => i.EPC.Compare(oldEPC) && i.PortAndProperty == oldPortAndProperty);

                        // Nothing is marked when _tag is null, for example when no rebuilt entry
                        // matched both captured values.
                        if (_tag is not null)
                        {
                            _tag.IsSelected = true;
                        }
                    }
                    else
                    {
                        //Update status bar
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataUntilEndOfBankSpecific) + ": " + Helper.TranslateResultFlag.Translate(result.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    //Update status bar
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataUntilEndOfBankSpecific) + ": " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else
            {
                //Update status bar
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataUntilEndOfBankSpecific) + ": " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), Classes.EnumMessageType.Error));
            }

            //Glow this tab and its submenu entry, or clear the glow effect
            ReadDataUntilEndOfBankSpecificGlowState = glow ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.None;
        }

        /// <summary>
        /// Edit: Synchronously Read Data Until End Of Bank Any from any tag over air.
        /// </summary>
        public async Task SyncReadDataUntilEndOfBankAny()
        {
            // Set only after all three checks pass; the glow state is written once at the end from
            // this flag.
            var glow = false;
            // Only the EPC of the current selection is kept, so when several tags share that EPC,
            // the first one in the new list is reselected.
            var tag = _tag?.EPC;
            // Results go into a new collection that replaces Tags completely; earlier entries are
            // never merged in.
            var tags = new BindableCollection<TagWithDataAndTypeClass>();

            // Unlike the two specific reads, no EPC is passed to this call.
            var readDataUntilEndOfBankAnyTask = SyncReadDataUntilEndOfBankAnyTask(_password, (RRU4DotNet.tTagMemoryBank)_memoryBankRead.Value, 0, 255);

            //Wait for result
            var result = await readDataUntilEndOfBankAnyTask;

            // Same three-level check as the other reads; any failure leaves the local collection
            // empty.
            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        //Publish status: Successful
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataUntilEndOfBankAny) + ": " + Properties.Resources.Successful, Classes.EnumMessageType.Info));

                        //Glow this tab and its submenu entry
                        glow = true;

                        //Remember the tag(s) with data
                        foreach (var tagFromResult in result.ResultData.EPCList)
                        {
                            //Create new tag
                            var newTag = new TagWithDataAndTypeClass(tagFromResult.pEPC, tagFromResult.ubPort);

                            //Mark tags with the same EPC as multiple tags
                            foreach (var item in tags.Where(i => i.EPC.Compare(newTag.EPC)))
                            {
                                // Duplicates are found only among the entries of this reply, since
                                // the collection starts empty.
                                item.MultipleTag = true;
                                newTag.MultipleTag = true;
                            }

                            // Per-tag data, label and status handling are the same as in the
                            // specific read until end of bank.
                            if (tagFromResult.enTagErrorCode == RRU4DotNet.tTagErrorCode.NOERROR)
                            {
                                //Read data successfully
                                uint address = 0;

                                //Format as DataMemoryBank (BankIdName)
                                newTag.DataMemoryBank = Properties.Resources.Data + " (" + Properties.Resources.ResourceManager.GetString(_memoryBankRead.Value.ToString(), Properties.Resources.Culture) + ")";

                                foreach (var item in tagFromResult.rguwData)
                                {
                                    newTag.Data.Add(new TagDataClass(address++, item));
                                }

                                //Update status bar
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Tag + ": " + Helper.EPCToString.FormatNullEPC(newTag.EPC, " ")
                                                                                                            + ": " + Helper.TranslateTagErrorCode.Translate(tagFromResult.enTagErrorCode), Classes.EnumMessageType.Info));
                            }
                            else
                            {
                                //Update status bar
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Properties.Resources.Tag + ": " + Helper.EPCToString.FormatNullEPC(newTag.EPC, " ")
                                                                                                            + ": " + Helper.TranslateTagErrorCode.Translate(tagFromResult.enTagErrorCode), Classes.EnumMessageType.Error));
                            }

                            tags.Add(newTag);
                        }
                    }
                    else
                    {
                        //Update status bar
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataUntilEndOfBankAny) + ": " + Helper.TranslateResultFlag.Translate(result.ResultData.ResultFlag), Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    //Update status bar
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataUntilEndOfBankAny) + ": " + Properties.Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else
            {
                //Update status bar
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(nameof(SyncReadDataUntilEndOfBankAny) + ": " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode), Classes.EnumMessageType.Error));
            }

            // Runs on every path, so a reader error, a timeout or a failed result flag replaces
            // Tags with an empty collection.
            Tags = tags;

            //Reselect the previously selected tag
            Tag = tags.FirstOrDefault(i => i.EPC.Compare(tag));

            //Glow this tab and its submenu entry, or clear the glow effect
            ReadDataUntilEndOfBankAnyGlowState = glow ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.None;
        }
    }
}
