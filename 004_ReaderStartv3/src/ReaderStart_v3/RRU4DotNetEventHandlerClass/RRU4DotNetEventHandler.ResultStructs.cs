/*
 * Defines the value holders that carry reader results from RRU4DotNet callbacks to application
 * code, all nested in the static partial event handler class. Two classes with public mutable
 * fields describe internal errors and reader messages. A third class, for inter-process data,
 * exposes get-only properties and copies the incoming byte array once, in its constructor. Every
 * struct in the region below begins with the CRRU4 reader instance, so one receiver can serve
 * several readers and tell their results apart; the remaining fields are that operation's outputs.
 * Tag operations come in pairs: an AnyASync form with a coming/going flag, an extended result flag
 * and an EPC list, and an AnySync form with a result flag and a start/stop/heartbeat flag.
 */
using System;

namespace RRU4DotNetEventHandlerClass
{
    static partial class RRU4DotNetEventHandler
    {
        /// <summary>
        /// Holds an internal error value together with the reader that raised it. Both are public
        /// fields, so a receiver can overwrite them after construction.
        /// </summary>
        public class InternalErrorClass
        {
            public RRU4DotNet.CRRU4 RRU4;                      /// <param name="rru4">Object Instance</param>
            public RRU4DotNet.tInternalError InternalError;    /// <param name="internalError">Internal error</param>

            /// <summary>
            /// Stores both arguments exactly as passed, with no checks and no copying.
            /// </summary>
            public InternalErrorClass(RRU4DotNet.CRRU4 rru4, RRU4DotNet.tInternalError internalError)
            {
                this.RRU4 = rru4;
                this.InternalError = internalError;
            }
        }

        /// <summary>
        /// Holds one reader message. Every field stays writable after construction.
        /// </summary>
        public class ReaderMessageClass
        {
            public RRU4DotNet.CRRU4 RRU4;                          /// <param name="rru4">Object Instance</param>
            /// <summary>
            /// A 32-bit unsigned value, so it can range from 0 to 4,294,967,295.
            /// </summary>
            public UInt32 Timestamp;                               /// <param name="timestamp">Timestamp</param>
            /// <summary>
            /// A raw byte, not an enum, so any value from 0 to 255 is accepted and kept.
            /// </summary>
            public byte MessageType;                               /// <param name="messageType">Message Type</param>
            public RRU4DotNet.tErrorMessageId ErrorMessageId;      /// <param name="errorMessageId">Error message id</param>
            /// <summary>
            /// Tells apart a condition that begins from one that ends, using the tComingGoingFlag
            /// value supplied by the library.
            /// </summary>
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;    /// <param name="comingGoingFlag">Coming/going Flag</param>
        
            /// <summary>
            /// Assigns the five arguments to the fields of the same names, in parameter order,
            /// without validating any of them.
            /// </summary>
            public ReaderMessageClass(RRU4DotNet.CRRU4 rru4, UInt32 timestamp, byte messageType, RRU4DotNet.tErrorMessageId errorMessageId, RRU4DotNet.tComingGoingFlag comingGoingFlag)
            {
                this.RRU4 = rru4;
                this.Timestamp = timestamp;
                this.MessageType = messageType;
                this.ErrorMessageId = errorMessageId;
                this.ComingGoingFlag = comingGoingFlag;
            }
        }

        /// <summary>
        /// Unlike the two classes above, exposes get-only auto properties. The reader, flag and
        /// client id therefore cannot be reassigned once the constructor has run.
        /// </summary>
        public class ClassKBRPTInterProcComm
        {
            public RRU4DotNet.CRRU4 RRU4 { get; }                     /// <param name="rru4">Object Interface</param>
            public RRU4DotNet.tResultFlag ResultFlag { get; }         /// <param name="resultFlag">Result Flag - specifies if the invocation was OK or not</param>
            public ushort ClientId { get; }                           /// <param name="clientId">Client id</param>
            /// <summary>
            /// The getter returns the same array on every call. Callers can still change its
            /// elements, but they cannot replace the array.
            /// </summary>
            public byte[] Data { get; }                               /// <param name="data">Data</param>

            /// <summary>
            /// Takes a private copy of data so that the instance keeps no link to the caller's
            /// buffer.
            /// </summary>
            public ClassKBRPTInterProcComm(RRU4DotNet.CRRU4 rru4, RRU4DotNet.tResultFlag resultFlag, ushort clientId, byte[] data)
            {
                this.RRU4 = rru4;
                this.ResultFlag = resultFlag;
                this.ClientId = clientId;
                // Allocates a new array of the caller's length. A 6-byte buffer, for example,
                // produces a separate 6-byte array, and an empty buffer produces an empty array. A
                // null data throws NullReferenceException here, before any property is assigned
                // and before anything is copied.
                Data = new byte[data.Length];
                // Both arrays have the same length, so copying data.Length elements moves the
                // whole buffer and cannot overrun. Later writes to the caller's buffer do not
                // appear in Data.
                Array.Copy(data, this.Data, data.Length);
            }
        }
    
        /// <summary>
        /// Application event delegate
        /// </summary>
        /// <param name="rru4">Object Interface</param>
        /// <param name="resultFlag">Result Flag - specifies if the invocation was OK or not</param>
        /// <param name="data">Byte data</param>
        public delegate void AppDelegate(RRU4DotNet.CRRU4 rru4, RRU4DotNet.tResultFlag resultFlag, byte[] data);

        #region Application Event Structs

        /// <summary>
        /// Async result of an authenticate run. As with every struct in this region, assignment
        /// copies the fields by value, while the reader reference and the EPC array are shared
        /// between copies. A default instance has null references and zero-valued enums.
        /// </summary>
        public struct StructASyncAuthenticateAnyASync
        {
            public RRU4DotNet.CRRU4 RRU4;                    // Object of CRRU4
            /// <summary>
            /// Marks whether this callback reports a tag coming into view or leaving it, as given
            /// by the library's tComingGoingFlag value.
            /// </summary>
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;                  // ComingGoingFlag     
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            /// <summary>
            /// The tags that this callback reports. It is null in a default-constructed struct, so
            /// check it before indexing.
            /// </summary>
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Sync counterpart of the struct above. It carries an overall result and a phase flag
        /// instead of a tag list.
        /// </summary>
        public struct StructASyncAuthenticateAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                      // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                        // tResultFlag     
            /// <summary>
            /// The tStartStopHeartbeatFlag value tells which phase of the synchronous run this
            /// callback reports.
            /// </summary>
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;    // start stop heartbeat flag
        }

        /// <summary>
        /// Async block-erase result. It has the same layout as the other AnyASync structs: flag,
        /// extended result mask and EPC list.
        /// </summary>
        public struct StructASyncBlockEraseAnyASync
        {
            public RRU4DotNet.CRRU4 RRU4;                     // Object of CRRU4
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;                   // tComingGoingFlag   
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Sync block-erase status. It has the same three-field layout as every AnySync struct
        /// here.
        /// </summary>
        public struct StructASyncBlockEraseAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                       // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                         // tResultFlag     
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;     // start stop heartbeat flag
        }

        /// <summary>
        /// Async block-permalock result, again carrying per-tag entries in EPCList.
        /// </summary>
        public struct StructASyncBlockPermalockAnyASync
        {
            public RRU4DotNet.CRRU4 RRU4;                    // Object of CRRU4
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;                  // tComingGoingFlag        
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Sync block-permalock status with the result flag and phase flag.
        /// </summary>
        public struct StructASyncBlockPermalockAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                     // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                       // tResultFlag     
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;    // start stop heartbeat flag
        }


        /// <summary>
        /// Sync status for an EPC read run. No tag data is carried in this struct, only the result
        /// and the phase.
        /// </summary>
        public struct StructASyncGetEPCsSync
        {
            public RRU4DotNet.CRRU4 RRU4;                   // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                 // tResultFlag
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;  // start stop heartbeat flag
        }

        /// <summary>
        /// Same shape as StructASyncGetEPCsSync, for the raw EPC read.
        /// </summary>
        public struct StructASyncGetRawEPCsSync
        {
            public RRU4DotNet.CRRU4 RRU4;                   // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                 // tResultFlag
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;  // start stop heartbeat flag
        }

        /// <summary>
        /// Carries a tag rate next to the result flag instead of a phase flag.
        /// </summary>
        public struct StructASyncGetTagRate
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            /// <summary>
            /// An unsigned 16-bit value, so rates from 0 to 65,535 fit.
            /// </summary>
            public ushort TagRate;
        }

        /// <summary>
        /// Async kill result with per-tag entries in EPCList.
        /// </summary>
        public struct StructASyncKillAnyASync
        {
            public RRU4DotNet.CRRU4 RRU4;                 // Object of CRRU4
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;               // tComingGoingFlag 
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Sync kill status with the result flag and phase flag.
        /// </summary>
        public struct StructASyncKillAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                  // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                    // tResultFlag     
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag; // start stop heartbeat flag
        }

        /// <summary>
        /// Async lock result with per-tag entries in EPCList.
        /// </summary>
        public struct StructASyncLockAnyASync
        {
            public RRU4DotNet.CRRU4 RRU4;                   // Object of CRRU4
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;                 // tComingGoingFlag    
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Sync lock status with the result flag and phase flag.
        /// </summary>
        public struct StructASyncLockAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                     // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                       // tResultFlag     
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;    // start stop heartbeat flag
        }

        /// <summary>
        /// Sync status for a multi-read run. As with GetEPCs, no tag data is carried here.
        /// </summary>
        public struct StructASyncMultiReadDataAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                             // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                               // tResultFlag   
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;            // start stop heartbeat flag
        }

        /// <summary>
        /// Async result for the EAS change command, using the common AnyASync layout.
        /// </summary>
        public struct StructASyncNXPG2XChangeEASAnyASync
        {
            public RRU4DotNet.CRRU4 RRU4;                  // Object of CRRU4
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;                // tComingGoingFlag  
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Sync status for the EAS change command.
        /// </summary>
        public struct StructASyncNXPG2XChangeEASAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                    // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                      // tResultFlag
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;  // start stop heartbeat flag
        }

        /// <summary>
        /// Async EAS alarm result, whose name has no "Any" but whose layout matches the AnyASync
        /// structs.
        /// </summary>
        public struct StructASyncNXPG2XEASAlarmASync
        {
            public RRU4DotNet.CRRU4 RRU4;                     // Object of CRRU4
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;                   // tComingGoingFlag       
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Sync EAS alarm status, laid out like the AnySync structs.
        /// </summary>
        public struct StructASyncNXPG2XEASAlarmSync
        {
            public RRU4DotNet.CRRU4 RRU4;                    // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                 // tResultFlag
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;  // start stop heartbeat flag
        }

        /// <summary>
        /// Async read-protect result with per-tag entries.
        /// </summary>
        public struct StructASyncNXPG2XReadProtectAnyASync
        {
            public RRU4DotNet.CRRU4 RRU4;                   // Object of CRRU4
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;                  // tComingGoingFlag  
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Sync read-protect status.
        /// </summary>
        public struct StructASyncNXPG2XReadProtectAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                 // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                 // tResultFlag
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;  // start stop heartbeat flag
        }

        /// <summary>
        /// Async reset-read-protect result with per-tag entries.
        /// </summary>
        public struct StructASyncNXPG2XResetReadProtectAnyASync
        {
            public RRU4DotNet.CRRU4 RRU4;                  // Object of CRRU4
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;                // tComingGoingFlag      
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Sync reset-read-protect status.
        /// </summary>
        public struct StructASyncNXPG2XResetReadProtectAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                   // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                 // tResulttFlag
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;  // start stop heartbeat flag
        }

        /// <summary>
        /// Sync status for a combined read-and-authenticate run. It holds no tag data.
        /// </summary>
        public struct StructASyncReadAndAuthenticateAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                  // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                // tResultFlag    
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag; // start stop heartbeat flag
        }

        /// <summary>
        /// Async read-buffer result. The EPC list holds the tags whose buffers were reported.
        /// </summary>
        public struct StructASyncReadBufferAnyASync
        {
            public RRU4DotNet.CRRU4 RRU4;               // Object of CRRU4
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;              // Coming Going Flag
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;   // EPC list
        }

        /// <summary>
        /// Sync read-buffer status.
        /// </summary>
        public struct StructASyncReadBufferAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                   // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                 // Result
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;  // start stop heartbeat flag
        }

        /// <summary>
        /// Async read-data result with per-tag entries.
        /// </summary>
        public struct StructASyncReadDataAnyASync
        {
            public RRU4DotNet.CRRU4 RRU4;               // Object of CRRU4
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;              // Coming Going Flag
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;   // EPC list
        }

        /// <summary>
        /// Sync read-data status.
        /// </summary>
        public struct StructASyncReadDataAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                   // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                 // Result
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;  // start stop heartbeat flag
        }

        /// <summary>
        /// Sync status for reading to the end of a memory bank. It has the same three fields as the
        /// other sync structs.
        /// </summary>
        public struct StructASyncReadDataUntilEndOfBankAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                             // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                               // tResultFlag   
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;            // start stop heartbeat flag
        }

        /// <summary>
        /// Result of a stop command. It has only a result flag, with no phase flag, because it
        /// reports a single outcome.
        /// </summary>
        public struct StructASyncStopCommand
        {
            public RRU4DotNet.CRRU4 RRU4;                     // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                       // tResulttFlag
        }

        /// <summary>
        /// Async untraceable result with per-tag entries.
        /// </summary>
        public struct StructASyncUntraceableAnyASync
        {
            public RRU4DotNet.CRRU4 RRU4;                      // Object of CRRU4
            public RRU4DotNet.tComingGoingFlag ComingGoingFlag;                    // tComingGoingFlag  
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Sync untraceable status.
        /// </summary>
        public struct StructASyncUntraceableAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                     // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                       // tResultFlag     
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;    // start stop heartbeat flag
        }

        /// <summary>
        /// Sync write-data status. No async write struct with an EPC list is defined in this
        /// region.
        /// </summary>
        public struct StructASyncWriteDataAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                     // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                       // tResultFlag   
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;    // start stop heartbeat flag
        }

        /// <summary>
        /// Sync masked-write status, with the same fields as StructASyncWriteDataAnySync.
        /// </summary>
        public struct StructASyncWriteMaskedDataAnySync
        {
            public RRU4DotNet.CRRU4 RRU4;                 // Object of CRRU4
            public RRU4DotNet.tResultFlag ResultFlag;                   // tResultFlag   
            public RRU4DotNet.tStartStopHeartbeatFlag StartStopHeartbeatFlag;// start stop heartbeat flag
        }

        /// <summary>
        /// The first of the plain result structs, which hold only the reader and a success flag.
        /// Any extra fields in later structs identify the port, card or list that the result
        /// belongs to.
        /// </summary>
        public struct StructActivateBuzzer
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructCarrierOnOff
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructClearErrorStatus
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// Combines a plain result flag with the extended mask and EPC list. One callback therefore
        /// reports both the command outcome and the tags.
        /// </summary>
        public struct StructDirectBulkGetEPCs
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            /// <param name="extendedResultFlag">Extended result flag</param>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            /// <summary>
            /// The bulk tag list. It is null in a default instance, as in the async structs.
            /// </summary>
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        public struct StructEN302208TestmodulationOnOff
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructEnterConfigPassword
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// The three firmware-update structs below each report only a result flag, one for each
        /// step.
        /// </summary>
        public struct StructFirmwareUpdateFlash
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructFirmwareUpdatePrepare
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructFirmwareUpdateTransmitData
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// Actionlist echoes which list the add applied to, so results for different lists can be
        /// told apart.
        /// </summary>
        public struct StructGPIOAddActionToActionlist
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Actionlist;
        }

        /// <summary>
        /// IOCard, Input and Edge echo the assignment that the result refers to, each as a raw byte
        /// from 0 to 255.
        /// </summary>
        public struct StructGPIOAssignInputToActionlist
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte IOCard;
            public byte Input;
            public byte Edge;
        }

        public struct StructGPIOClearActionlist
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Actionlist;
        }

        public struct StructGPIOGetActionlist
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Actionlist;
            /// <summary>
            /// A jagged array: each action is its own byte array, so the actions may differ in
            /// length. The outer array and each inner array can be null, and each needs its own
            /// check.
            /// </summary>
            public byte[][] Actions;
        }

        /// <summary>
        /// Five unsigned 16-bit readings for one IO card, holding physical, logic and debounced
        /// inputs and logic and physical outputs.
        /// </summary>
        public struct StructGPIOGetIOData
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte IOCard;
            public ushort PhysicalInputs;
            public ushort LogicInputs;
            public ushort DebouncedInputs;
            public ushort LogicOutputs;
            public ushort PhysicalOutputs;
        }

        public struct StructGPIOSetActionlist
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Actionlist;
        }

        public struct StructGPIOSetOutput
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte IOCard;
            public byte Output;
        }

        /// <summary>
        /// Three byte counts, each from 0 to 255. This struct has no result flag, so it carries no
        /// success indication of its own.
        /// </summary>
        public struct StructGetASyncObservedListParameters
        {
            public RRU4DotNet.CRRU4 RRU4;
            public byte ObservedGlimpsedTimeoutCount;
            public byte ObservedThresholdCount;
            public byte ObservedTimeoutCount;
        }

        /// <summary>
        /// The current parameter set number as a byte. Like several getters below, it has no result
        /// flag.
        /// </summary>
        public struct StructGetActiveParameterSet
        {
            public RRU4DotNet.CRRU4 RRU4;
            public byte ParameterSet;
        }

        public struct StructGetAntennaList
        {
            public RRU4DotNet.CRRU4 RRU4;
            /// <summary>
            /// A single byte, so the mask has room for eight bits at most.
            /// </summary>
            public byte AntennaPortMask;
        }

        /// <summary>
        /// Keeps separate antenna modes for sync and async operation, since a reader reports both.
        /// </summary>
        public struct StructGetAntennaMode
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tAntennaMode AntennaModeSync;
            public RRU4DotNet.tAntennaMode AntennaModeAsync;
        }

        /// <summary>
        /// Port names which antenna the values belong to. CableLoss is unsigned (0 to 255), while
        /// AntennaGain is signed (-128 to 127), so a gain of -3 fits but a loss of -3 does not.
        /// </summary>
        public struct StructGetCableLossAndAntennaGain
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Port;
            public byte CableLoss;
            public sbyte AntennaGain;
        }

        public struct StructGetCarrierFollowUpTime
        {
            public RRU4DotNet.CRRU4 RRU4;
            /// <summary>
            /// An unsigned 16-bit time from 0 to 65,535; the unit is not given here.
            /// </summary>
            public ushort CarrierFollowUpTime;
        }

        public struct StructGetCommunicationStandard
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tCommunicationStandard CommunicationStandard;
        }

        public struct StructGetDefaultParameterSet
        {
            public RRU4DotNet.CRRU4 RRU4;
            public byte ParameterSet;
        }

        /// <summary>
        /// Serial number and revision arrive as strings, so they are passed on as received with no
        /// numeric parsing.
        /// </summary>
        public struct StructGetDeviceSerialNumber
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public string SerialNumber;
            public string Revision;
        }

        public struct StructGetDeviceTypeNumber
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public string TypeNumber;
        }

        public struct StructGetETSILBTReferenceNoiseValue
        {
            public RRU4DotNet.CRRU4 RRU4;
            public byte ETSILBTReferenceNoiseValue;
        }

        /// <summary>
        /// Port identifies which port's list this is. ChannelList holds one byte per channel and is
        /// null in a default instance.
        /// </summary>
        public struct StructGetETSIPortChannelList
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Port;
            public byte[] ChannelList;
        }

        public struct StructGetETSIPortChannelSwitchingMode
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tETSIPortChannelSwitchingMode ETSIPortChannelSwitchingMode;
        }

        public struct StructGetErrorStatus
        {
            public RRU4DotNet.CRRU4 RRU4;
            /// <summary>
            /// A 32-bit unsigned status word.
            /// </summary>
            public UInt32 ErrorStatus;
        }

        public struct StructGetExtendedResultFlag
        {
            public RRU4DotNet.CRRU4 RRU4;
            /// <summary>
            /// Reports the currently configured extended result mask rather than the outcome of a
            /// tag operation.
            /// </summary>
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
        }

        /// <summary>
        /// Two single descriptions plus an array of module descriptions, one string per module. The
        /// array is null in a default instance.
        /// </summary>
        public struct StructGetHwVersion
        {
            public RRU4DotNet.CRRU4 RRU4;
            public string CPUDescription;
            public string PADescription;
            public string[] ModuleDescriptionList;
        }

        public struct StructGetIOCardExtendedInfo
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte IOCard;
            /// <summary>
            /// Card-specific extended information as raw bytes; its layout is left to the caller.
            /// </summary>
            public byte[] Data;
        }

        public struct StructGetIOCardHwConfig
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte IOCard;
            /// <summary>
            /// Typed hardware configuration for the card named in IOCard.
            /// </summary>
            public RRU4DotNet.tIOCardConfigData IOCardConfigData;
        }

        public struct StructGetIOCardProtocolConfig
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte IOCard;
            /// <summary>
            /// The protocol configuration is returned as raw bytes, unlike the typed hardware
            /// config above.
            /// </summary>
            public byte[] ProtocolConfigData;
        }

        public struct StructGetInitialQ
        {
            public RRU4DotNet.CRRU4 RRU4;
            /// <summary>
            /// A single byte, with no result flag alongside it.
            /// </summary>
            public byte InitialQ;
        }

        public struct StructGetLEDMode
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public RRU4DotNet.tLEDMode LEDMode;
        }

        /// <summary>
        /// The license key is returned as a string.
        /// </summary>
        public struct StructGetLicenseKey
        {
            public RRU4DotNet.CRRU4 RRU4;
            public string LicenseKey;
        }

        public struct StructGetMaxAirCommErrorCount
        {
            public RRU4DotNet.CRRU4 RRU4;
            /// <summary>
            /// A byte count, so at most 255.
            /// </summary>
            public byte MaxAirCommErrorCount;
        }

        public struct StructGetMode
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tCommandFunctionMode CommandFunctionMode;
        }

        public struct StructGetModulationType
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tModulationType ModulationType;
        }

        /// <summary>
        /// NoiseValue is unsigned (0 to 255), while NoiseLevel is a signed 16-bit value that can
        /// hold negative levels.
        /// </summary>
        public struct StructGetNoiseValue
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte NoiseValue;
            public short NoiseLevel;
        }

        /// <summary>
        /// ConfigID says which parameter was read, and Value holds it as a 32-bit unsigned number
        /// whatever the parameter's real type.
        /// </summary>
        public struct StructGetParameterByConfigID
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public RRU4DotNet.tConfigId ConfigID;
            public UInt32 Value;
        }

        public struct StructGetPortMultiplexSequenceAndExposureTime
        {
            public RRU4DotNet.CRRU4 RRU4;
            /// <summary>
            /// One entry per step of the port sequence. It is null in a default instance.
            /// </summary>
            public RRU4DotNet.tPortMultiplexAndExposureTimeListEntry[] PortMultiplexAndExposureTimeList;
        }

        /// <summary>
        /// Port echoes which port the PortPower byte belongs to.
        /// </summary>
        public struct StructGetPortPower
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Port;
            public byte PortPower;
        }

        public struct StructGetProfile
        {
            public RRU4DotNet.CRRU4 RRU4;
            public byte ProfileNumber;
        }

        public struct StructGetProfileList
        {
            public RRU4DotNet.CRRU4 RRU4;
            /// <summary>
            /// The profile entries as an array, possibly empty and null in a default instance.
            /// </summary>
            public RRU4DotNet.tProfileListEntry[] ProfileList;
        }

        /// <summary>
        /// Three independent bytes, one each for Sel, Session and Target.
        /// </summary>
        public struct StructGetSelSessionAndTarget
        {
            public RRU4DotNet.CRRU4 RRU4;
            public byte Sel;

            public byte Session;

            public byte Target;
        }

        /// <summary>
        /// Filter names which select filter these values describe, and OnOffFlag tells whether it
        /// is enabled.
        /// </summary>
        public struct StructGetSelectFilterData
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Filter;
            public RRU4DotNet.tOnOffFlag OnOffFlag;
            public byte Target;
            public byte Action;
            public RRU4DotNet.tTagMemoryBank TagMemoryBank;
            /// <summary>
            /// A 32-bit unsigned bit offset into the chosen memory bank.
            /// </summary>
            public UInt32 BitPointer;
            /// <summary>
            /// A byte, so the mask length is limited to 255 bits.
            /// </summary>
            public byte MaskBitLength;
            /// <summary>
            /// The mask bytes, null in a default instance.
            /// </summary>
            public byte[] MaskData;
        }

        public struct StructGetSelectFilterOnOff
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Filter;
            public RRU4DotNet.tOnOffFlag OnOffFlag;
        }

        /// <summary>
        /// The version is split into three 16-bit parts and a 32-bit build number.
        /// </summary>
        public struct StructGetSwVersion
        {
            public RRU4DotNet.CRRU4 RRU4;
            public UInt16 HVer;
            public UInt16 LVer;
            public UInt16 SubVer;
            public UInt32 BuildNumber;
        }

        public struct StructGetTemperature
        {
            public RRU4DotNet.CRRU4 RRU4;
            /// <summary>
            /// A signed 16-bit value, so readings below zero can be represented.
            /// </summary>
            public short Temperature;
        }

        public struct StructGetTime
        {
            public RRU4DotNet.CRRU4 RRU4;
            /// <summary>
            /// A 32-bit unsigned count of seconds, from 0 to 4,294,967,295.
            /// </summary>
            public UInt32 Seconds;
        }

        public struct StructGetUptimeInMilliseconds
        {
            public RRU4DotNet.CRRU4 RRU4;
            /// <summary>
            /// A 32-bit unsigned count of milliseconds, which tops out at 4,294,967,295 ms, about
            /// 49.7 days of uptime.
            /// </summary>
            public UInt32 MilliSeconds;
        }

        public struct StructGetUptimeInSeconds
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            /// <summary>
            /// The same 32-bit range counted in seconds covers about 136 years. This getter also
            /// carries a result flag, unlike the millisecond variant.
            /// </summary>
            public UInt32 Seconds;
        }

        /// <summary>
        /// Each of the HSM structs below reports a result flag, and those that return data add one
        /// byte array for it.
        /// </summary>
        public struct StructHSMAuthenticate
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructHSMDecrypt
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            /// <summary>
            /// The decrypted bytes. Check ResultFlag before using them.
            /// </summary>
            public byte[] Plaintext;
        }

        public struct StructHSMEncrypt
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            /// <summary>
            /// The encrypted bytes, null in a default instance.
            /// </summary>
            public byte[] Ciphertext;
        }

        public struct StructHSMGetChallenge
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            /// <summary>
            /// The challenge bytes returned by the HSM call.
            /// </summary>
            public byte[] Challenge;
        }

        public struct StructHSMGetRandomData
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            /// <summary>
            /// The random bytes returned by the HSM call. Their length is whatever the array holds.
            /// </summary>
            public byte[] RandomData;
        }

        public struct StructHSMSetAESKey
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructHSMSetPublicCertificate
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
           
        }

        public struct StructHSMSetWrappingKey
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructEVSANEXGetPortInfo
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            /// <summary>
            /// Port identifies the queried port. AntennaId is 16-bit and AntennaCount an 8-bit
            /// count.
            /// </summary>
            public byte Port;

            public UInt16 AntennaId;
            public byte AntennaCount;
        }

        /// <summary>
        /// Same split as StructGetSwVersion, but the build field is named Build and a result flag
        /// is added.
        /// </summary>
        public struct StructEVSANEXGetSwVersion
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public UInt16 HVer;
            public UInt16 LVer;
            public UInt16 SubVer;
            public UInt32 Build;
        }

        public struct StructEVSANEXInitializePort
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Port;
        }

        /// <summary>
        /// Port and LEDNumber echo which LED on which port the result refers to.
        /// </summary>
        public struct StructEVSANEXSetLED
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Port;
            public byte LEDNumber;
        }

        public struct StructLoadFactoryDefaults
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// Each measurement struct holds one float with no result flag beside it.
        /// </summary>
        public struct StructMeasureRxPower
        {
            public RRU4DotNet.CRRU4 RRU4;
            public float Value;
        }

        public struct StructMeasureTxPower
        {
            public RRU4DotNet.CRRU4 RRU4;
            public float Value;
        }

        public struct StructMeasureVSWR
        {
            public RRU4DotNet.CRRU4 RRU4;
            public float Value;
        }

        /// <summary>
        /// Like the direct bulk read, it pairs a plain result flag with the extended mask and the
        /// tags that were found.
        /// </summary>
        public struct StructOpenNoninventoriedTag
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        /// <summary>
        /// Same fields as StructOpenNoninventoriedTag, for opening a chosen tag.
        /// </summary>
        public struct StructOpenSpecificTag
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public RRU4DotNet.tExtendedResultFlagMask ExtendedResultFlag;
            public RRU4DotNet.tEPCListEntry[] EPCList;
        }

        public struct StructRandomModulationOnOff
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// A custom command reports a 16-bit result id and raw response bytes, and has no result
        /// flag. The meaning of Data depends on ResultCommandId.
        /// </summary>
        public struct StructReaderCustomCommand
        {
            public RRU4DotNet.CRRU4 RRU4;
            public UInt16 ResultCommandId;
            public byte[] Data;
        }

        /// <summary>
        /// Only the outcome of the reboot request is reported.
        /// </summary>
        public struct StructRebootSystem
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSaveActiveParameterSet
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// The setter structs from here on mostly hold just a result flag. Where a Port, IOCard,
        /// Filter, LEDNumber or ConfigID appears, it echoes which target was set.
        /// </summary>
        public struct StructSetASyncObservedListParameters
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetActiveParameterSet
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetAntenna
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetAntennaMode
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// Port echoes which port's loss and gain were set. The values themselves are not returned.
        /// </summary>
        public struct StructSetCableLossAndAntennaGain
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Port;
        }

        public struct StructSetCarrierFollowUpTime
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetCommunicationStandard
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetConfigPassword
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetDefaultParameterSet
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// Port echoes which port's channel list was set.
        /// </summary>
        public struct StructSetETSIPortChannelList
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Port;
        }

        public struct StructSetETSIPortChannelSwitchingMode
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetExtendedResultFlag
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetFrequency
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// IOCard echoes which card's hardware config was set.
        /// </summary>
        public struct StructSetIOCardHwConfig
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte IOCard;
        }

        /// <summary>
        /// IOCard echoes which card's protocol config was set.
        /// </summary>
        public struct StructSetIOCardProtocolConfig
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte IOCard;
        }

        public struct StructSetInitialQ
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// LEDNumber echoes which LED was set.
        /// </summary>
        public struct StructSetLED
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte LEDNumber;
        }

        public struct StructSetLEDMode
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetLicenseKey
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetMaxAirCommErrorCount
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetMode
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetModulationType
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// ConfigID echoes which parameter was written, but the written value is not echoed.
        /// </summary>
        public struct StructSetParameterByConfigID
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public RRU4DotNet.tConfigId ConfigID;
        }

        public struct StructSetPortMultiplexSequenceAndExposureTime
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// Port echoes which port's power was set.
        /// </summary>
        public struct StructSetPortPower
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Port;
        }

        public struct StructSetProfile
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        public struct StructSetSelSessionAndTarget
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// Filter echoes which select filter's data was written.
        /// </summary>
        public struct StructSetSelectFilterData
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Filter;
        }

        /// <summary>
        /// Filter echoes which select filter was switched.
        /// </summary>
        public struct StructSetSelectFilterOnOff
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
            public byte Filter;
        }

        public struct StructSetTime
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        /// <summary>
        /// Reports only whether the inventory started. No tags are carried in this struct.
        /// </summary>
        public struct StructStartInventory
        {
            public RRU4DotNet.CRRU4 RRU4;
            public RRU4DotNet.tResultFlag ResultFlag;
        }

        #endregion
    }
}
