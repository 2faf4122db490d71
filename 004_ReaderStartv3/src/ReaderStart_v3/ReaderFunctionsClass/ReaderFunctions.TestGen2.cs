/*
 * Turns bit-addressed Gen2 test reads and masked writes into the reader's word-addressed sync
 * tasks, always on the memory bank of the latest test settings. A bit offset becomes a word
 * pointer by dropping its low four bits, and a bit length becomes the count of words it touches. A
 * null tag or EPC selects the task that acts on every tag in the field; otherwise the task for
 * that one EPC is used. Read results come back as per-tag word arrays, and GetDataResult turns
 * them into byte arrays with the high byte first.
 */
using System.Linq;
using System.Threading.Tasks;

using RRU4DotNet;
using ReaderStartV3.Classes;

namespace ReaderFunctionsClass
{
    public static partial class ReaderFunctions
    {
        #region Gen2 test tasks (bit offsets; memory bank of the latest test settings)

        /// <summary>
        /// One tag's read result: its EPC, its error code and the words it returned, given as
        /// bytes.
        /// </summary>
        public struct StructGetDataListEntry
        {
            public CEPC pEPC;
            public tTagErrorCode enTagErrorCode;
            /// <summary>
            /// Set by GetDataResult to the length of pData, which is two bytes per word read.
            /// </summary>
            public uint uiDataSize;
            public byte[] pData;
        }

        /// <summary>
        /// The combined read result: the overall result flag, plus a DataList entry for each tag in
        /// the reader's EPC list.
        /// </summary>
        public struct StructSyncGetDataSpecific
        {
            public tResultFlag ResultFlag;
            public StructGetDataListEntry[] DataList;
        }

        /// <summary>
        /// Masked-write result, passing on the reader's flag and EPC list unchanged.
        /// </summary>
        public struct StructSyncWriteMaskedAsmPro88GeneralBits
        {
            public tResultFlag ResultFlag;
            public tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Reads the words holding the bits bitOffset .. bitOffset + bitLength - 1 of the test memory bank as bytes (high byte first);
        /// bitLength 0 reads until the end of the bank. No tag: every tag in the field.
        /// </summary>
        internal static async Task<ResultClass<StructSyncGetDataSpecific>> SyncGetDataSpecificTask(TagClass tag, uint password, uint bitOffset, uint bitLength)
        {
            // Taken from the settings on every call, so a change to the test settings applies to
            // the next read.
            var memoryBank = (tTagMemoryBank)TestGloballyVariables.LatestTestSettingsSpecificClass.MemoryBank;
            // Shifting right by four divides by 16 bits per word, so bit offset 20 gives word
            // pointer 1.
            var wordPointer = bitOffset >> 4;
            // Counts the words from the first bit's word to the last bit's word: offset 20 with
            // length 16 ends at bit 35, which is in word 2, so 2 - 1 + 1 = 2 words; length 0
            // passes 255 to the until-end-of-bank task.
            var wordCount = bitLength == 0 ? (byte)255 : (byte)(((bitOffset + bitLength - 1) >> 4) - wordPointer + 1);

            // With no tag, the tasks for any tag in the field are used, and a length of 0 picks
            // the until-end-of-bank variant.
            if (tag == null)
            {
                if (bitLength == 0)
                {
                    var untilEndOfBankAny = await SyncReadDataUntilEndOfBankAnyTask(password, memoryBank, wordPointer, wordCount);
                    return GetDataResult(untilEndOfBankAny.ReaderErrorCode, untilEndOfBankAny.Timeout, untilEndOfBankAny.ResultData.ResultFlag, untilEndOfBankAny.ResultData.EPCList);
                }

                var any = await SyncReadDataAnyTask(password, memoryBank, wordPointer, wordCount);
                return GetDataResult(any.ReaderErrorCode, any.Timeout, any.ResultData.ResultFlag, any.ResultData.EPCList);
            }

            // With a tag, the same two cases go to the tasks that address its EPC.
            if (bitLength == 0)
            {
                var untilEndOfBankSpecific = await SyncReadDataUntilEndOfBankSpecificTask(tag.EPC, password, memoryBank, wordPointer, wordCount);
                return GetDataResult(untilEndOfBankSpecific.ReaderErrorCode, untilEndOfBankSpecific.Timeout, untilEndOfBankSpecific.ResultData.ResultFlag, untilEndOfBankSpecific.ResultData.EPCList);
            }

            var specific = await SyncReadDataSpecificTask(tag.EPC, password, memoryBank, wordPointer, wordCount);
            return GetDataResult(specific.ReaderErrorCode, specific.Timeout, specific.ResultData.ResultFlag, specific.ResultData.EPCList);
        }

        /// <summary>
        /// All four read paths pass their reader error code, timeout, flag and EPC list here. A
        /// null EPC list leaves DataList null, not empty.
        /// </summary>
        private static ResultClass<StructSyncGetDataSpecific> GetDataResult(tReaderErrorCode readerErrorCode, bool timeout, tResultFlag resultFlag, tEPCListEntry[] epcList)
        {
            return new ResultClass<StructSyncGetDataSpecific>
            {
                ReaderErrorCode = readerErrorCode,
                Timeout = timeout,
                ResultData = new StructSyncGetDataSpecific
                {
                    ResultFlag = resultFlag,
                    DataList = epcList?.Select(e =>
                    {
                        // Each word is split high byte first, so 0x1234 becomes 0x12, 0x34; a tag
                        // with no word array gets an empty array and a size of 0.
                        var data = (e.rguwData ?? new ushort[0]).SelectMany(w => new[] { (byte)(w >> 8), (byte)w }).ToArray();
                        return new StructGetDataListEntry { pEPC = e.pEPC, enTagErrorCode = e.enTagErrorCode, uiDataSize = (uint)data.Length, pData = data };
                    }).ToArray()
                }
            };
        }

        /// <summary>
        /// Masked write of the test memory bank: data from the word of bit bitOffset on, mask given from the word of bit bitOffsetMask on
        /// (data words without a mask word are left unchanged). No EPC: every tag in the field.
        /// </summary>
        internal static async Task<ResultClass<StructSyncWriteMaskedAsmPro88GeneralBits>> SyncWriteMaskedAsmPro88GeneralBitsTask(CEPC epc, uint password, uint bitOffset, uint bitOffsetMask, ushort[] data, ushort[] mask)
        {
            // Like the read task, this uses the bank of the latest test settings.
            var memoryBank = (tTagMemoryBank)TestGloballyVariables.LatestTestSettingsSpecificClass.MemoryBank;
            var wordPointer = bitOffset >> 4;
            // Lines up one mask word with each data word by their word addresses. The long cast
            // lets the index go below zero instead of wrapping. With data at word 2, the mask at
            // word 1 and two mask words, data word 0 uses mask[1] and data word 1 falls outside
            // the mask, so it gets 0.
            var maskWords = data.Select((d, i) => (long)wordPointer + i - (bitOffsetMask >> 4)).Select(m => m >= 0 && m < mask.Length ? mask[m] : (ushort)0).ToArray();
            var result = new ResultClass<StructSyncWriteMaskedAsmPro88GeneralBits>();

            // A null EPC writes to any tag in the field; otherwise only the tag with that EPC is
            // addressed.
            if (epc == null)
            {
                var any = await SyncWriteMaskedDataAnyTask(password, memoryBank, wordPointer, data, maskWords);
                result.ReaderErrorCode = any.ReaderErrorCode;
                result.Timeout = any.Timeout;
                // Copies the reader's error code, timeout, flag and EPC list into this method's
                // own result type.
                result.ResultData = new StructSyncWriteMaskedAsmPro88GeneralBits { ResultFlag = any.ResultData.ResultFlag, EPCList = any.ResultData.EPCList };
            }
            else
            {
                var specific = await SyncWriteMaskedDataSpecificTask(epc, password, memoryBank, wordPointer, data, maskWords);
                result.ReaderErrorCode = specific.ReaderErrorCode;
                result.Timeout = specific.Timeout;
                result.ResultData = new StructSyncWriteMaskedAsmPro88GeneralBits { ResultFlag = specific.ResultData.ResultFlag, EPCList = specific.ResultData.EPCList };
            }

            return result;
        }

        #endregion
    }
}
