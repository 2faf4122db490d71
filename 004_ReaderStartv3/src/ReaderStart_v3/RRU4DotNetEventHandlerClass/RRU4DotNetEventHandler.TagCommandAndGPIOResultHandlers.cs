/*
 * Passes results from the reader's callbacks to the rest of the program through pairs of shared
 * static members, one Data object and one Event object per command. Each handler writes its
 * arguments into its Data object, replacing whatever the previous result left there, and only then
 * calls Release on its Event object, discarding the return value. Byte arrays, including each row
 * of the action list, are copied into new arrays, and EPC lists go through the class's Copy
 * helper. The raw EPC ASync handler is the one handler that does not overwrite: it appends an
 * entry to a list.
 */
using RRU4DotNet;
using System;

namespace RRU4DotNetEventHandlerClass
{
    static partial class RRU4DotNetEventHandler
    {
        /// <summary>
        /// Sets all four Data fields before calling Release. A thread woken by the release then
        /// reads this call's values. If Release came first, a waiter could read a mix of the
        /// previous result's fields and this one's.
        /// </summary>
        private static void ResultHandlerTxGen2CommandLock(CRRU4 rru4, tResultFlag resultFlag, tTagErrorCode tagErrorCode, ushort handle)
        {
            // RRU4 records which CRRU4 instance raised the callback. Every handler in this class
            // stores it first, so a consumer can tell readers apart when results come from more
            // than one.
            DataTxGen2CommandLock.RRU4 = rru4;
            DataTxGen2CommandLock.ResultFlag = resultFlag;
            DataTxGen2CommandLock.TagErrorCode = tagErrorCode;
            DataTxGen2CommandLock.Handle = handle;
            _ = EventTxGen2CommandLock.Release();
        }

        /// <summary>
        /// Has the same four-field shape as the Lock handler but its own Data and Event pair. A
        /// BlockWrite result therefore never overwrites a pending Lock or BlockErase result, and
        /// releasing one event does not release another.
        /// </summary>
        private static void ResultHandlerTxGen2CommandBlockWrite(CRRU4 rru4, tResultFlag resultFlag, tTagErrorCode tagErrorCode, ushort handle)
        {
            DataTxGen2CommandBlockWrite.RRU4 = rru4;
            DataTxGen2CommandBlockWrite.ResultFlag = resultFlag;
            DataTxGen2CommandBlockWrite.TagErrorCode = tagErrorCode;
            DataTxGen2CommandBlockWrite.Handle = handle;
            _ = EventTxGen2CommandBlockWrite.Release();
        }

        /// <summary>
        /// Stores the same fields as the Lock and BlockWrite handlers, in the BlockErase Data
        /// object, and releases only the BlockErase event.
        /// </summary>
        private static void ResultHandlerTxGen2CommandBlockErase(CRRU4 rru4, tResultFlag resultFlag, tTagErrorCode tagErrorCode, ushort handle)
        {
            DataTxGen2CommandBlockErase.RRU4 = rru4;
            DataTxGen2CommandBlockErase.ResultFlag = resultFlag;
            DataTxGen2CommandBlockErase.TagErrorCode = tagErrorCode;
            DataTxGen2CommandBlockErase.Handle = handle;
            _ = EventTxGen2CommandBlockErase.Release();
        }

        /// <summary>
        /// Unlike the Lock, BlockWrite and BlockErase handlers, the Query family reports a ushort
        /// rn instead of a tag error code and handle, so only three fields are set before the
        /// release.
        /// </summary>
        private static void ResultHandlerTxGen2CommandQuery(CRRU4 rru4, tResultFlag resultFlag, ushort rn)
        {
            DataTxGen2CommandQuery.RRU4 = rru4;
            DataTxGen2CommandQuery.ResultFlag = resultFlag;
            DataTxGen2CommandQuery.RN = rn;
            _ = EventTxGen2CommandQuery.Release();
        }

        /// <summary>
        /// Has the same shape as the Query handler, with separate members. A QueryAdjust result
        /// arriving while a Query result is still unread leaves that Query result intact.
        /// </summary>
        private static void ResultHandlerTxGen2CommandQueryAdjust(CRRU4 rru4, tResultFlag resultFlag, ushort rn)
        {
            DataTxGen2CommandQueryAdjust.RRU4 = rru4;
            DataTxGen2CommandQueryAdjust.ResultFlag = resultFlag;
            DataTxGen2CommandQueryAdjust.RN = rn;
            _ = EventTxGen2CommandQueryAdjust.Release();
        }

        /// <summary>
        /// Stores the QueryRep result in the third Query-style pair of members. Its fields, flow
        /// and ordering match the Query and QueryAdjust handlers.
        /// </summary>
        private static void ResultHandlerTxGen2CommandQueryRep(CRRU4 rru4, tResultFlag resultFlag, ushort rn)
        {
            DataTxGen2CommandQueryRep.RRU4 = rru4;
            DataTxGen2CommandQueryRep.ResultFlag = resultFlag;
            DataTxGen2CommandQueryRep.RN = rn;
            _ = EventTxGen2CommandQueryRep.Release();
        }

        /// <summary>
        /// Here rn is a byte array, not a ushort. If rn is null, rn.Length throws after RRU4 and
        /// ResultFlag have already been replaced, so Release is never reached and the Data object
        /// holds a partial update.
        /// </summary>
        private static void ResultHandlerTxGen2CommandCustomCommand(CRRU4 rru4, tResultFlag resultFlag, byte[] rn)
        {
            DataTxGen2CommandCustomCommand.RRU4 = rru4;
            DataTxGen2CommandCustomCommand.ResultFlag = resultFlag;
            // Allocates a new array of the same length and copies into it, so later changes the
            // caller makes to its own array do not alter the stored result. An empty rn gives a
            // zero-length copy, and the release still happens.
            DataTxGen2CommandCustomCommand.RN = new byte[rn.Length];
            Array.Copy(rn, DataTxGen2CommandCustomCommand.RN, rn.Length);
            _ = EventTxGen2CommandCustomCommand.Release();
        }

        /// <summary>
        /// The buzzer result carries no payload beyond the flag, so only the reader and the result
        /// flag are stored before the release.
        /// </summary>
        private static void ResultHandlerActivateBuzzer(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataActivateBuzzer.RRU4 = rru4;
            DataActivateBuzzer.ResultFlag = resultFlag;
            _ = EventActivateBuzzer.Release();
        }

        /// <summary>
        /// Stores all five ushort input and output words and the ioCard number exactly as received,
        /// with no masking or conversion. A consumer gets the raw values together with the card
        /// they came from.
        /// </summary>
        private static void ResultHandlerGPIOGetIOData(CRRU4 rru4, tResultFlag resultFlag, byte ioCard, ushort physicalInputs, ushort logicInputs, ushort debouncedInputs, ushort logicOutputs, ushort physicalOutputs)
        {
            DataGPIOGetIOData.RRU4 = rru4;
            DataGPIOGetIOData.ResultFlag = resultFlag;
            DataGPIOGetIOData.IOCard = ioCard;
            DataGPIOGetIOData.PhysicalInputs = physicalInputs;
            DataGPIOGetIOData.LogicInputs = logicInputs;
            DataGPIOGetIOData.DebouncedInputs = debouncedInputs;
            DataGPIOGetIOData.LogicOutputs = logicOutputs;
            DataGPIOGetIOData.PhysicalOutputs = physicalOutputs;
            _ = EventGPIOGetIOData.Release();
        }

        /// <summary>
        /// Echoes back the card and output numbers with the result flag, so a consumer can match
        /// the result to the output it set.
        /// </summary>
        private static void ResultHandlerGPIOSetOutput(CRRU4 rru4, tResultFlag resultFlag, byte ioCard, byte output)
        {
            DataGPIOSetOutput.RRU4 = rru4;
            DataGPIOSetOutput.ResultFlag = resultFlag;
            DataGPIOSetOutput.IOCard = ioCard;
            DataGPIOSetOutput.Output = output;
            _ = EventGPIOSetOutput.Release();
        }

        /// <summary>
        /// Records which action list the add applied to. The Clear, Set and Get action-list
        /// handlers keep their own Data and Event members.
        /// </summary>
        private static void ResultHandlerGPIOAddActionToActionlist(CRRU4 rru4, tResultFlag resultFlag, byte actionlist)
        {
            DataGPIOAddActionToActionlist.RRU4 = rru4;
            DataGPIOAddActionToActionlist.ResultFlag = resultFlag;
            DataGPIOAddActionToActionlist.Actionlist = actionlist;
            _ = EventGPIOAddActionToActionlist.Release();
        }

        /// <summary>
        /// Stores the same three fields as the add handler, but in the Clear members. A clear
        /// result and an add result can be pending at the same time without overwriting each other.
        /// </summary>
        private static void ResultHandlerGPIOClearActionlist(CRRU4 rru4, tResultFlag resultFlag, byte actionlist)
        {
            DataGPIOClearActionlist.RRU4 = rru4;
            DataGPIOClearActionlist.ResultFlag = resultFlag;
            DataGPIOClearActionlist.Actionlist = actionlist;
            _ = EventGPIOClearActionlist.Release();
        }

        /// <summary>
        /// Stores the card, input and edge values as bytes exactly as the callback delivers them.
        /// </summary>
        private static void ResultHandlerGPIOAssignInputToActionlist(CRRU4 rru4, tResultFlag resultFlag, byte ioCard, byte input, byte edge)
        {
            DataGPIOAssignInputToActionlist.RRU4 = rru4;
            DataGPIOAssignInputToActionlist.ResultFlag = resultFlag;
            DataGPIOAssignInputToActionlist.IOCard = ioCard;
            DataGPIOAssignInputToActionlist.Input = input;
            DataGPIOAssignInputToActionlist.Edge = edge;
            _ = EventGPIOAssignInputToActionlist.Release();
        }

        /// <summary>
        /// Performs a deep copy of a jagged array: the outer array and every row are reallocated.
        /// </summary>
        private static void ResultHandlerGPIOGetActionlist(CRRU4 rru4, tResultFlag resultFlag, byte actionlist, byte[][] actions)
        {
            DataGPIOGetActionlist.RRU4 = rru4;
            DataGPIOGetActionlist.ResultFlag = resultFlag;
            DataGPIOGetActionlist.Actionlist = actionlist;
            // Recreates the outer array with the same count, and the loop copies each row into its
            // own new array. Copying only the outer array would leave the rows shared with the
            // caller. Example: rows of lengths 3 and 0 give a stored array of 2 rows, of lengths 3
            // and 0. A null row throws partway through, which leaves Actions partly filled and
            // skips Release.
            DataGPIOGetActionlist.Actions = new byte[actions.Length][];
            for (int k = 0; k < actions.Length; k++)
            {
                DataGPIOGetActionlist.Actions[k] = new byte[actions[k].Length];
                Array.Copy(actions[k], DataGPIOGetActionlist.Actions[k], actions[k].Length);
            }
            _ = EventGPIOGetActionlist.Release();
        }

        /// <summary>
        /// Has the same shape as the Add and Clear action-list handlers, with its own pair of
        /// members, so it does not touch the Get handler's Actions array.
        /// </summary>
        private static void ResultHandlerGPIOSetActionlist(CRRU4 rru4, tResultFlag resultFlag, byte actionlist)
        {
            DataGPIOSetActionlist.RRU4 = rru4;
            DataGPIOSetActionlist.ResultFlag = resultFlag;
            DataGPIOSetActionlist.Actionlist = actionlist;
            _ = EventGPIOSetActionlist.Release();
        }

        /// <summary>
        /// Stores only the LED number with the flag; the LEDMode handlers further down use separate
        /// members.
        /// </summary>
        private static void ResultHandlerSetLED(CRRU4 rru4, tResultFlag resultFlag, byte ledNumber)
        {
            DataSetLED.RRU4 = rru4;
            DataSetLED.ResultFlag = resultFlag;
            DataSetLED.LEDNumber = ledNumber;
            _ = EventSetLED.Release();
        }

        /// <summary>
        /// The Sync handlers that carry EPC lists store a result flag, an extended result flag mask
        /// and the EPC list.
        /// </summary>
        private static void ResultHandlerSyncBlockPermalockAny(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataSyncBlockPermalockAny.RRU4 = rru4;
            DataSyncBlockPermalockAny.ResultFlag = resultFlag;
            DataSyncBlockPermalockAny.ExtendedResultFlag = extendedResultFlag;
            // The stored list comes from the class's Copy helper rather than from the incoming
            // reference.
            DataSyncBlockPermalockAny.EPCList = Copy(epcList);
            _ = EventSyncBlockPermalockAny.Release();
        }

        /// <summary>
        /// The Specific variant has its own members, separate from the Any variant's, so results of
        /// the two selection modes are kept apart.
        /// </summary>
        private static void ResultHandlerSyncBlockPermalockSpecific(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataSyncBlockPermalockSpecific.RRU4 = rru4;
            DataSyncBlockPermalockSpecific.ResultFlag = resultFlag;
            DataSyncBlockPermalockSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncBlockPermalockSpecific.EPCList = Copy(epcList);
            _ = EventSyncBlockPermalockSpecific.Release();
        }

        /// <summary>
        /// The NXPG2X Sync handlers for ReadProtect, ResetReadProtect, ChangeEAS and EASAlarm all
        /// follow the BlockPermalock shape. Each Any and Specific variant writes to its own Data
        /// object and releases its own Event.
        /// </summary>
        private static void ResultHandlerSyncNXPG2XReadProtectAny(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataSyncNXPG2XReadProtectAny.RRU4 = rru4;
            DataSyncNXPG2XReadProtectAny.ResultFlag = resultFlag;
            DataSyncNXPG2XReadProtectAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncNXPG2XReadProtectAny.EPCList = Copy(epcList);
            _ = EventSyncNXPG2XReadProtectAny.Release();
        }

        private static void ResultHandlerSyncNXPG2XReadProtectSpecific(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataSyncNXPG2XReadProtectSpecific.RRU4 = rru4;
            DataSyncNXPG2XReadProtectSpecific.ResultFlag = resultFlag;
            DataSyncNXPG2XReadProtectSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncNXPG2XReadProtectSpecific.EPCList = Copy(epcList);
            _ = EventSyncNXPG2XReadProtectSpecific.Release();
        }

        private static void ResultHandlerSyncNXPG2XResetReadProtectAny(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataSyncNXPG2XResetReadProtectAny.RRU4 = rru4;
            DataSyncNXPG2XResetReadProtectAny.ResultFlag = resultFlag;
            DataSyncNXPG2XResetReadProtectAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncNXPG2XResetReadProtectAny.EPCList = Copy(epcList);
            _ = EventSyncNXPG2XResetReadProtectAny.Release();
        }

        private static void ResultHandlerSyncNXPG2XResetReadProtectSpecific(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataSyncNXPG2XResetReadProtectSpecific.RRU4 = rru4;
            DataSyncNXPG2XResetReadProtectSpecific.ResultFlag = resultFlag;
            DataSyncNXPG2XResetReadProtectSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncNXPG2XResetReadProtectSpecific.EPCList = Copy(epcList);
            _ = EventSyncNXPG2XResetReadProtectSpecific.Release();
        }

        private static void ResultHandlerSyncNXPG2XChangeEASAny(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataSyncNXPG2XChangeEASAny.RRU4 = rru4;
            DataSyncNXPG2XChangeEASAny.ResultFlag = resultFlag;
            DataSyncNXPG2XChangeEASAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncNXPG2XChangeEASAny.EPCList = Copy(epcList);
            _ = EventSyncNXPG2XChangeEASAny.Release();
        }

        private static void ResultHandlerSyncNXPG2XChangeEASSpecific(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataSyncNXPG2XChangeEASSpecific.RRU4 = rru4;
            DataSyncNXPG2XChangeEASSpecific.ResultFlag = resultFlag;
            DataSyncNXPG2XChangeEASSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncNXPG2XChangeEASSpecific.EPCList = Copy(epcList);
            _ = EventSyncNXPG2XChangeEASSpecific.Release();
        }

        private static void ResultHandlerSyncNXPG2XEASAlarm(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataSyncNXPG2XEASAlarm.RRU4 = rru4;
            DataSyncNXPG2XEASAlarm.ResultFlag = resultFlag;
            DataSyncNXPG2XEASAlarm.ExtendedResultFlag = extendedResultFlag;
            DataSyncNXPG2XEASAlarm.EPCList = Copy(epcList);
            _ = EventSyncNXPG2XEASAlarm.Release();
        }

        /// <summary>
        /// Adds a new entry to a list instead of overwriting a single Data object, so earlier
        /// reports remain until a consumer removes them. Each call adds exactly one entry and calls
        /// Release once, which keeps the number of releases equal to the number of entries added.
        /// </summary>
        private static void ResultHandlerASyncGetRawEPCsASync(CRRU4 rru4, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            ListASyncGetRawEPCs.Add(new ASyncGetRawEPCsASyncClass(rru4, extendedResultFlag, epcList));
            _ = EventASyncGetRawEPCsASync.Release();
        }

        /// <summary>
        /// This Sync counterpart of the raw EPC flow carries a start, stop or heartbeat flag and no
        /// EPC data. It has its own members, separate from the list the ASync handler fills.
        /// </summary>
        private static void ResultHandlerASyncGetRawEPCsSync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncGetRawEPCsSync.RRU4 = rru4;
            DataASyncGetRawEPCsSync.ResultFlag = resultFlag;
            DataASyncGetRawEPCsSync.StartStopHeartbeatFlag = startStopHeartbeatFlag;
            _ = EventASyncGetRawEPCsSync.Release();
        }

        /// <summary>
        /// The ASync handlers for the permalock and NXPG2X operations store a coming/going flag
        /// where the Sync handlers store a result flag. Unlike the raw EPC handler, they overwrite
        /// one Data object, so a second report before the first is read replaces it.
        /// </summary>
        private static void ResultHandlerASyncBlockPermalockAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataASyncBlockPermalockAnyASync.RRU4 = rru4;
            DataASyncBlockPermalockAnyASync.ComingGoingFlag = comingGoingFlag;
            DataASyncBlockPermalockAnyASync.ExtendedResultFlag = extendedResultFlag;
            DataASyncBlockPermalockAnyASync.EPCList = Copy(epcList);
            _ = EventASyncBlockPermalockAnyASync.Release();
        }

        /// <summary>
        /// Reports start, stop or heartbeat state for the BlockPermalock ASync operation, and its
        /// members are separate from the ASync EPC report members.
        /// </summary>
        private static void ResultHandlerASyncBlockPermalockAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncBlockPermalockAnySync.RRU4 = rru4;
            DataASyncBlockPermalockAnySync.ResultFlag = resultFlag;
            DataASyncBlockPermalockAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;
            _ = EventASyncBlockPermalockAnySync.Release();
        }

        /// <summary>
        /// Has the same four-field shape as the BlockPermalock ASync handler, with separate
        /// ReadProtect members.
        /// </summary>
        private static void ResultHandlerASyncNXPG2XReadProtectAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataASyncNXPG2XReadProtectAnyASync.RRU4 = rru4;
            DataASyncNXPG2XReadProtectAnyASync.ComingGoingFlag = comingGoingFlag;
            DataASyncNXPG2XReadProtectAnyASync.ExtendedResultFlag = extendedResultFlag;
            DataASyncNXPG2XReadProtectAnyASync.EPCList = Copy(epcList);
            _ = EventASyncNXPG2XReadProtectAnyASync.Release();
        }

        private static void ResultHandlerASyncNXPG2XReadProtectAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncNXPG2XReadProtectAnySync.RRU4 = rru4;
            DataASyncNXPG2XReadProtectAnySync.ResultFlag = resultFlag;
            DataASyncNXPG2XReadProtectAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;
            _ = EventASyncNXPG2XReadProtectAnySync.Release();
        }

        /// <summary>
        /// The ResetReadProtect ASync and Sync handlers repeat the pattern: the ASync handler
        /// stores the EPC report, the Sync handler stores the status flag, and each has its own
        /// Event.
        /// </summary>
        private static void ResultHandlerASyncNXPG2XResetReadProtectAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataASyncNXPG2XResetReadProtectAnyASync.RRU4 = rru4;
            DataASyncNXPG2XResetReadProtectAnyASync.ComingGoingFlag = comingGoingFlag;
            DataASyncNXPG2XResetReadProtectAnyASync.ExtendedResultFlag = extendedResultFlag;
            DataASyncNXPG2XResetReadProtectAnyASync.EPCList = Copy(epcList);
            _ = EventASyncNXPG2XResetReadProtectAnyASync.Release();
        }

        private static void ResultHandlerASyncNXPG2XResetReadProtectAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncNXPG2XResetReadProtectAnySync.RRU4 = rru4;
            DataASyncNXPG2XResetReadProtectAnySync.ResultFlag = resultFlag;
            DataASyncNXPG2XResetReadProtectAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;
            _ = EventASyncNXPG2XResetReadProtectAnySync.Release();
        }

        /// <summary>
        /// The ChangeEAS ASync report and its Sync status use separate Data objects, so reading one
        /// does not consume the other.
        /// </summary>
        private static void ResultHandlerASyncNXPG2XChangeEASAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataASyncNXPG2XChangeEASAnyASync.RRU4 = rru4;
            DataASyncNXPG2XChangeEASAnyASync.ComingGoingFlag = comingGoingFlag;
            DataASyncNXPG2XChangeEASAnyASync.ExtendedResultFlag = extendedResultFlag;
            DataASyncNXPG2XChangeEASAnyASync.EPCList = Copy(epcList);
            _ = EventASyncNXPG2XChangeEASAnyASync.Release();
        }

        private static void ResultHandlerASyncNXPG2XChangeEASAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncNXPG2XChangeEASAnySync.RRU4 = rru4;
            DataASyncNXPG2XChangeEASAnySync.ResultFlag = resultFlag;
            DataASyncNXPG2XChangeEASAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;
            _ = EventASyncNXPG2XChangeEASAnySync.Release();
        }

        /// <summary>
        /// Completes the ASync and Sync pattern for EASAlarm, with the same fields and ordering as
        /// the other ASync and Sync pairs.
        /// </summary>
        private static void ResultHandlerASyncNXPG2XEASAlarmASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataASyncNXPG2XEASAlarmASync.RRU4 = rru4;
            DataASyncNXPG2XEASAlarmASync.ComingGoingFlag = comingGoingFlag;
            DataASyncNXPG2XEASAlarmASync.ExtendedResultFlag = extendedResultFlag;
            DataASyncNXPG2XEASAlarmASync.EPCList = Copy(epcList);
            _ = EventASyncNXPG2XEASAlarmASync.Release();
        }

        private static void ResultHandlerASyncNXPG2XEASAlarmSync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncNXPG2XEASAlarmSync.RRU4 = rru4;
            DataASyncNXPG2XEASAlarmSync.ResultFlag = resultFlag;
            DataASyncNXPG2XEASAlarmSync.StartStopHeartbeatFlag = startStopHeartbeatFlag;
            _ = EventASyncNXPG2XEASAlarmSync.Release();
        }

        /// <summary>
        /// Stores the same fields as the Sync EPC-list handlers above, with its own members.
        /// </summary>
        private static void ResultHandlerSyncWriteEPCSpecific(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataSyncWriteEPCSpecific.RRU4 = rru4;
            DataSyncWriteEPCSpecific.ResultFlag = resultFlag;
            DataSyncWriteEPCSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncWriteEPCSpecific.EPCList = Copy(epcList);
            _ = EventSyncWriteEPCSpecific.Release();
        }

        /// <summary>
        /// Strings are immutable in .NET, so storing the references directly cannot be changed by
        /// the caller afterwards, and no copy is made as it is for the byte arrays. Null strings
        /// are stored as null.
        /// </summary>
        private static void ResultHandlerGetDeviceSerialNumber(CRRU4 rru4, tResultFlag resultFlag, string serialNumber, string revision)
        {
            DataGetDeviceSerialNumber.RRU4 = rru4;
            DataGetDeviceSerialNumber.ResultFlag = resultFlag;
            DataGetDeviceSerialNumber.SerialNumber = serialNumber;
            DataGetDeviceSerialNumber.Revision = revision;
            _ = EventGetDeviceSerialNumber.Release();
        }

        /// <summary>
        /// Stores the type number string directly, for the same reason as the serial number
        /// handler.
        /// </summary>
        private static void ResultHandlerGetDeviceTypeNumber(CRRU4 rru4, tResultFlag resultFlag, string typeNumber)
        {
            DataGetDeviceTypeNumber.RRU4 = rru4;
            DataGetDeviceTypeNumber.ResultFlag = resultFlag;
            DataGetDeviceTypeNumber.TypeNumber = typeNumber;
            _ = EventGetDeviceTypeNumber.Release();
        }

        /// <summary>
        /// Copies data into a new array of equal length. A null data array throws after RRU4,
        /// ResultFlag and IOCard are already updated, so the release is skipped.
        /// </summary>
        private static void ResultHandlerGetIOCardExtendedInfo(CRRU4 rru4, tResultFlag resultFlag, byte ioCard, byte[] data)
        {
            DataGetIOCardExtendedInfo.RRU4 = rru4;
            DataGetIOCardExtendedInfo.ResultFlag = resultFlag;
            DataGetIOCardExtendedInfo.IOCard = ioCard;
            DataGetIOCardExtendedInfo.Data = new byte[data.Length];
            Array.Copy(data, DataGetIOCardExtendedInfo.Data, data.Length);
            _ = EventGetIOCardExtendedInfo.Release();
        }

        /// <summary>
        /// Stores the LED mode reported by the reader, and is kept apart from SetLEDMode so that a
        /// get and a set result can both be pending.
        /// </summary>
        private static void ResultHandlerGetLEDMode(CRRU4 rru4, tResultFlag resultFlag, tLEDMode ledMode)
        {
            DataGetLEDMode.RRU4 = rru4;
            DataGetLEDMode.ResultFlag = resultFlag;
            DataGetLEDMode.LEDMode = ledMode;
            _ = EventGetLEDMode.Release();
        }

        /// <summary>
        /// The set result carries no payload beyond the flag, like the buzzer handler.
        /// </summary>
        private static void ResultHandlerSetLEDMode(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataSetLEDMode.RRU4 = rru4;
            DataSetLEDMode.ResultFlag = resultFlag;
            _ = EventSetLEDMode.Release();
        }
    }
}
