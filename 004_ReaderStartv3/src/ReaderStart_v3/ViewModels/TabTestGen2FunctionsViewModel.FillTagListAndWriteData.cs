/*
 * Implements two asynchronous Gen2 tag operations. One reads the first two TID words of a given
 * tag to name its manufacturer and type; the other writes data to any tag in the field and
 * rebuilds the tag list from the reply. Both check the reader error code, then the timeout, then
 * the result flag, in that order, and publish every outcome as a status message through the event
 * aggregator. FillTagListAsync changes only the tag it is given. WriteDataAsync replaces Tags,
 * selects the earlier tag again by EPC and sets the glow state.
 */
using Caliburn.Micro;
using ReaderFunctionsClass;
using RRU4DotNetEventHandlerClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Helper;
using ReaderStartV3.Properties;
using System;
using System.Linq;
using System.Threading.Tasks;
using RRU4Dot = RRU4DotNet;

namespace ReaderStartV3.ViewModels
{
	#region class TabTestGen2FunctionsViewModel
	internal sealed partial class TabTestGen2FunctionsViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
	{
        #region Member Functions
		#region private async Task FillTagListAsync(TagWithDataAndTypeClass tag)
		private async Task FillTagListAsync(TagWithDataAndTypeClass tag)
		{
				// Reads two words starting at word 0 of the TID bank of the tag with this EPC,
				// using the stored password.
				var resultSyncReadDataSpecific = await ReaderFunctions.SyncReadDataSpecificTask(
					tag.EPC,
					this._password, 
					RRU4Dot.tTagMemoryBank.TID,
					0,
					2,
                    false);

			if (resultSyncReadDataSpecific.ReaderErrorCode == RRU4Dot.tReaderErrorCode.NOERROR)
			{
			    // A timeout is reported as an error, and the result flag is not consulted.
			    if (resultSyncReadDataSpecific.Timeout)
			    {
			        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
			                $"SyncReadDataSpecific: {ReaderStartV3.Properties.Resources.Timeout}",
			                Classes.EnumMessageType.Error));
			    }
			    else if (resultSyncReadDataSpecific.ResultData.ResultFlag == RRU4Dot.tResultFlag.NOERROR)
				{
					await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"SyncReadDataSpecific: {ReaderStartV3.Properties.Resources.Successful}",
						Classes.EnumMessageType.Info));

					RRU4Dot.tEPCListEntry[] epcListEntries = resultSyncReadDataSpecific.ResultData.EPCList;

					// Each entry is one tag's answer. Only entries without a tag error are
					// identified, so with several Gen2 entries the last one sets the manufacturer
					// and type.
					foreach (RRU4Dot.tEPCListEntry epclistentry in epcListEntries)
					{
						if (epclistentry.enTagErrorCode == RRU4Dot.tTagErrorCode.NOERROR)
						{
							await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$@"{ReaderStartV3.Properties.Resources.Tag}: {EPCToString.FormatNullEPC(epclistentry.pEPC, " ")}: {epclistentry.rguwData[0]:X4} {epclistentry.rguwData[1]:X4}: {TranslateTagErrorCode.Translate(epclistentry.enTagErrorCode)}",
								Classes.EnumMessageType.Info));

							// If a Gen2 tag ( class identifier 0xE2 )
							uint TagHeaderValue = ((uint)epclistentry.rguwData[0] << 16) | (uint)(epclistentry.rguwData[1]);
							// Example: words 0xE280 and 0x1160 give a header of 0xE2801160, whose
							// top byte passes this test.
							if ((TagHeaderValue & 0xFF000000) == 0xE2000000)
							{
								// From 0xE2801160, the manufacturer is bits 12 to 23 (0x801) and
								// the type is the low 12 bits (0x160).
								uint tagManufacturerValue = (TagHeaderValue >> 12) & 0xFFF;
								uint tagTypeValue = TagHeaderValue & 0xFFF;

								// Takes the first table entry whose manufacturer id matches. The
								// result is null when none does.
								var tagIdentification = TagIdentificationClass.TagIdentifications.FirstOrDefault(c => c.TagManufacturer.Id == tagManufacturerValue);

							    // An unknown manufacturer still shows its code as three hex
							    // digits, for example "(0x801)".
							    tag.TagManufacturer = tagIdentification?.TagManufacturer.Description ?? 
							                                $"{Resources.UnknownManufacturer} (0x{tagManufacturerValue:X3})";

							    // A type matches when its Id equals the masked type value, so one
							    // entry can cover several values. A null type list or no match
							    // falls back to the unknown type text.
							    tag.TagType = tagIdentification?.TagTypes?.FirstOrDefault(c => c.Id == (c.Mask & tagTypeValue))?.Description ??
							                        $"{Resources.UnknownType} (0x{tagTypeValue:X3})";
							}
							else
							{
								// A tag that is not Gen2 is reported, and the tag's manufacturer
								// and type are left unchanged.
								await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
									$"{ReaderStartV3.Properties.Resources.NotAGen2Tag}",
									Classes.EnumMessageType.Error));
							}
						}
						else
						{
							await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"{ReaderStartV3.Properties.Resources.Tag}: {EPCToString.FormatNullEPC(epclistentry.pEPC, " ")}: {TranslateTagErrorCode.Translate(epclistentry.enTagErrorCode)}",
								Classes.EnumMessageType.Error));
						}
					}
				}
				else
				{
					await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"SyncReadDataSpecific: {TranslateResultFlag.Translate(resultSyncReadDataSpecific.ResultData.ResultFlag)}",
						Classes.EnumMessageType.Error));
				}
			}
			else
			{
				await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
					$"SyncReadDataSpecific: {TranslateReaderErrorCode.Translate(resultSyncReadDataSpecific.ReaderErrorCode)}",
					Classes.EnumMessageType.Error));
			}
        }
		#endregion
		#region private async Task WriteDataAsync()
		private async Task WriteDataAsync()
		{
		    // Built locally and assigned to Tags at the end on every path, so any failure leaves
		    // an empty list.
		    BindableCollection<TagWithDataAndTypeClass> tags = new BindableCollection<TagWithDataAndTypeClass>();

		    bool writeSucceeded = false;
            // Keeps the EPC of the selected tag before the write so it can be selected again
            // afterwards. It is null when no tag is selected.
            var tag = this._tag?.EPC;

            // The write is not addressed to an EPC. It uses the chosen memory bank, the start
            // address and the data as an array.
            var resultSyncWriteDataAny = await ReaderFunctions.SyncWriteDataAnyTask(
					this._password,
					(RRU4Dot.tTagMemoryBank)this._memoryBankWrite.Value,
					this._memoryAddressWrite,
					this._data.ToArray());

			if (resultSyncWriteDataAny.ReaderErrorCode == RRU4Dot.tReaderErrorCode.NOERROR)
			{
			    if (resultSyncWriteDataAny.Timeout)
			    {
			        await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
			            $"SyncWriteDataAny: {ReaderStartV3.Properties.Resources.Timeout}",
			            Classes.EnumMessageType.Error));
			    }
			    else if (resultSyncWriteDataAny.ResultData.ResultFlag == RRU4Dot.tResultFlag.NOERROR)
				{
					await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"SyncWriteDataAny: {ReaderStartV3.Properties.Resources.Successful}",
						Classes.EnumMessageType.Info));

                    // Set as soon as the result flag is NOERROR, even when some tags report their
                    // own errors.
                    writeSucceeded = true;

                    RRU4Dot.tEPCListEntry[] epcListEntries = resultSyncWriteDataAny.ResultData.EPCList;

					foreach (RRU4Dot.tEPCListEntry epclistentry in epcListEntries)
					{
						TagWithDataAndTypeClass newTag = new TagWithDataAndTypeClass(epclistentry.pEPC, epclistentry.ubPort);

                        // Runs before newTag is added, so it never matches itself. If three
                        // entries share one EPC, all three end up with MultipleTag set.
                        foreach (var c in tags.Where(c => c.EPC.Compare(newTag.EPC)))
                        {
                            c.MultipleTag = true;
                            newTag.MultipleTag = true;
                        }

                        if (epclistentry.enTagErrorCode == RRU4Dot.tTagErrorCode.NOERROR)
						{
							await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"{ReaderStartV3.Properties.Resources.Tag}: {EPCToString.FormatNullEPC(newTag.EPC, " ")}: {TranslateTagErrorCode.Translate(epclistentry.enTagErrorCode)}",
								Classes.EnumMessageType.Info));
						}
						else
						{
							await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"{ReaderStartV3.Properties.Resources.Tag}: {EPCToString.FormatNullEPC(newTag.EPC, " ")}: {TranslateTagErrorCode.Translate(epclistentry.enTagErrorCode)}",
								Classes.EnumMessageType.Error));
						}

                        // Each entry is added, including those with a tag error.
                        tags.Add(newTag);
					}
				}
				else
				{
					await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"SyncWriteDataAny: {TranslateResultFlag.Translate(resultSyncWriteDataAny.ResultData.ResultFlag)}",
						Classes.EnumMessageType.Error));
				}
			}
			else
			{
				await this._eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
					$"SyncWriteDataAny: {TranslateReaderErrorCode.Translate(resultSyncWriteDataAny.ReaderErrorCode)}",
					Classes.EnumMessageType.Error));
			}

		    this.Tags = tags;
		    // Selects the new entry with the earlier EPC, or null if no entry matches it.
		    this.Tag = this.Tags.FirstOrDefault(c => c.EPC.Compare(tag));
		    // Glows OK only when the whole write succeeded; otherwise the glow is cleared.
		    this.WriteDataAnyGlowState = writeSucceeded ? Effects.GlowBehavior.GlowState.OK : Effects.GlowBehavior.GlowState.None;
		}
		#endregion
        #endregion
	}
	#endregion
}
