/*
 * Declares plain value-type records, nested in the static partial RRU4DotNetEventHandler class,
 * that each pair a CRRU4 reader reference with a tResultFlag and command-specific data. The
 * StructSync types share one identical four-field layout ending in a tEPCListEntry array. The
 * StructTxGen2Command types carry smaller per-command payloads, such as a handle, a tag error code
 * or read words, and none of them has an extended result mask. No type has constructors, methods
 * or validation, so the code that creates an instance must set each field itself, and any
 * reference field left unset stays null.
 */
using RRU4DotNet;
using NLog;
using ReaderHelperClass;
using System.Windows.Controls;

namespace RRU4DotNetEventHandlerClass
{
    static partial class RRU4DotNetEventHandler
    {
        /// <summary>
        /// Every StructSync type declares exactly these four public fields in this order. Because
        /// they are separate types, a value of one cannot be passed where another is expected; the
        /// fields have to be copied across one by one.
        /// </summary>
        public struct StructSyncAuthenticateAny
        {
            /// <summary>
            /// Copying the struct copies only this reference, so every copy points at the same
            /// CRRU4 object.
            /// </summary>
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            /// <summary>
            /// This sits beside ResultFlag rather than replacing it, so a consumer can inspect both
            /// the basic outcome and the extra mask for the same result.
            /// </summary>
            public tExtendedResultFlagMask ExtendedResultFlag;
            /// <summary>
            /// The struct holds only the array reference, so copies of the struct share one array
            /// and a change to an entry is seen through every copy. In
            /// default(StructSyncAuthenticateAny) this field is null, not an empty array, so
            /// readers should check for null before iterating.
            /// </summary>
            public tEPCListEntry[] EPCList;
        };
        /// <summary>
        /// This has the same layout as the Any variant above. The same holds for each Any/Specific
        /// pair below, so a change to one type of a pair usually has to be made to the other as
        /// well.
        /// </summary>
        public struct StructSyncAuthenticateSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncBlockEraseAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncBlockEraseSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncBlockPermalockAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncBlockPermalockSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        /// <summary>
        /// This struct stands alone: no Any or Specific partner is declared for it.
        /// </summary>
        public struct StructSyncGetEPCs
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncKillAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncKillSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncLockAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncLockSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncMultiReadDataAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncMultiReadDataSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncNXPG2XChangeEASAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncNXPG2XChangeEASSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        /// <summary>
        /// This has no Any/Specific partner either, but it keeps the same four fields as the other
        /// Sync results.
        /// </summary>
        public struct StructSyncNXPG2XEASAlarm
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncNXPG2XReadProtectAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncNXPG2XReadProtectSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncNXPG2XResetReadProtectAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncNXPG2XResetReadProtectSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        /// <summary>
        /// Only a Specific form of this result type is declared.
        /// </summary>
        public struct StructSyncRSSILEDBarSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncReadAfterWriteAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncReadAfterWriteSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncReadAndAuthenticateAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncReadAndAuthenticateSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncReadBufferAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncReadBufferSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncReadDataAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncReadDataSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncReadDataUntilEndOfBankAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncReadDataUntilEndOfBankSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncUntraceableAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncUntraceableSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncWriteDataAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncWriteDataSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        /// <summary>
        /// Neither this struct nor the ToSingleTag struct below has an Any partner, yet both keep
        /// the shared four-field layout.
        /// </summary>
        public struct StructSyncWriteEPCSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncWriteEPCToSingleTag
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncWriteMaskedDataAny
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        public struct StructSyncWriteMaskedDataSpecific
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tExtendedResultFlagMask ExtendedResultFlag;
            public tEPCListEntry[] EPCList;
        };
        /// <summary>
        /// Here the StructTxGen2Command types begin. Each one keeps RRU4 and ResultFlag, none has
        /// ExtendedResultFlag or an EPC list, and the fields after the first two differ from
        /// command to command.
        /// </summary>
        public struct StructTxGen2CommandACK
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            /// <summary>
            /// Unlike the single ushort fields in the other Tx structs, this is an array, so its
            /// length is not fixed by the type and it is null until it is assigned.
            /// </summary>
            public ushort[] PC;
            /// <summary>
            /// This is a CEPC object reference rather than a tEPCListEntry array, so an instance
            /// holds at most one EPC value.
            /// </summary>
            public CEPC EPC;
        };
        public struct StructTxGen2CommandAccess
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            /// <summary>
            /// Handle is a plain ushort value, so a default instance reads as zero rather than
            /// null.
            /// </summary>
            public ushort Handle;
        };
        /// <summary>
        /// BlockErase, BlockWrite, Kill, Lock and Write declare the same four fields (RRU4,
        /// ResultFlag, TagErrorCode, Handle), so code that formats one of them can be reused for
        /// the others by copying the fields.
        /// </summary>
        public struct StructTxGen2CommandBlockErase
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tTagErrorCode TagErrorCode;
            public ushort Handle;
        };
        public struct StructTxGen2CommandBlockWrite
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tTagErrorCode TagErrorCode;
            public ushort Handle;
        };
        public struct StructTxGen2CommandCustomCommand
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            /// <summary>
            /// Only here is RN a byte array. In Query, QueryAdjust, QueryRep and ReqRN it is a
            /// single ushort, so code that reads RN must handle the two shapes differently.
            /// </summary>
            public byte[] RN;
        };
        public struct StructTxGen2CommandKill
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tTagErrorCode TagErrorCode;
            public ushort Handle;
        };
        public struct StructTxGen2CommandLock
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tTagErrorCode TagErrorCode;
            public ushort Handle;
        };
        /// <summary>
        /// NAK and Select carry only the reader reference and the result flag; there is no payload
        /// to read.
        /// </summary>
        public struct StructTxGen2CommandNAK
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
        };
        /// <summary>
        /// Query, QueryAdjust, QueryRep and ReqRN each add only a ushort RN after the two shared
        /// fields.
        /// </summary>
        public struct StructTxGen2CommandQuery
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public ushort RN;
        };
        public struct StructTxGen2CommandQueryAdjust
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public ushort RN;
        };
        public struct StructTxGen2CommandQueryRep
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public ushort RN;
        };
        /// <summary>
        /// Read is the only Tx struct with a data payload. It also has the TagErrorCode and Handle
        /// fields used by the other access-style commands.
        /// </summary>
        public struct StructTxGen2CommandRead
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tTagErrorCode TagErrorCode;
            public ushort Handle;
            /// <summary>
            /// Data is an array reference, so copies of the struct share the same words, and it is
            /// null in a default instance.
            /// </summary>
            public ushort[] Data;
        };
        public struct StructTxGen2CommandReqRN
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public ushort RN;
        };
        public struct StructTxGen2CommandSelect
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
        };
        public struct StructTxGen2CommandWrite
        {
            public CRRU4 RRU4;
            public tResultFlag ResultFlag;
            public tTagErrorCode TagErrorCode;
            public ushort Handle;
        };
    }
}
