/*
 * Receives results from CRRU4 reader callbacks and passes them on to code waiting for them. Each
 * handler either writes its arguments into a shared static data holder or appends them as a new
 * entry to a shared list, and then calls Release on the event object that belongs to it. Every
 * handler writes its data before calling Release, so code woken by that event finds this call's
 * values already in place. A holder keeps only one result, and a later callback overwrites it; the
 * list-based handlers (EPC lists, internal errors and reader messages) keep every callback as its
 * own entry.
 */
using System;

using RRU4DotNet;

namespace RRU4DotNetEventHandlerClass
{
    static partial class RRU4DotNetEventHandler
    {
        #region ResultHandlerASyncBlockEraseAnyASync

        /// <summary>
        /// Writes all four values into the single DataASyncBlockEraseAnyASync holder before
        /// Release. A second callback that arrives before the waiter has read the holder replaces
        /// the first call's flags and list. The EPC list is passed through Copy rather than stored
        /// as given, so the holder does not take the caller's array reference directly.
        /// </summary>
        private static void ResultHandlerASyncBlockEraseAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataASyncBlockEraseAnyASync.RRU4 = rru4;
            DataASyncBlockEraseAnyASync.ComingGoingFlag = comingGoingFlag;
            DataASyncBlockEraseAnyASync.ExtendedResultFlag = extendedResultFlag;
            DataASyncBlockEraseAnyASync.EPCList = Copy(epcList);

            EventASyncBlockEraseAnyASync.Release();
        }

        #endregion
        #region ResultHandlerASyncBlockEraseAnySync

        /// <summary>
        /// Uses its own holder and event, separate from the ASync handler above, so the result flag
        /// and start/stop/heartbeat flag of this callback can be awaited independently of the
        /// EPC-list callbacks for the same operation.
        /// </summary>
        private static void ResultHandlerASyncBlockEraseAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncBlockEraseAnySync.RRU4 = rru4;
            DataASyncBlockEraseAnySync.ResultFlag = resultFlag;
            DataASyncBlockEraseAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;

            EventASyncBlockEraseAnySync.Release();
        }

        #endregion
        #region ResultHandlerASyncGetEPCsAsync

        /// <summary>
        /// Unlike the block-erase handler, this one appends a new entry on every call instead of
        /// overwriting one holder, so a burst of EPC callbacks is kept in full. Release is called
        /// once for each appended entry. The list is passed to the ASyncGetEPCsASyncClass
        /// constructor unchanged, with no Copy call here. The method is public, so code outside
        /// this class can also feed results in.
        /// </summary>
        public static void ResultHandlerASyncGetEPCsASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            ListASyncGetEPCs.Add(new ASyncGetEPCsASyncClass(rru4, comingGoingFlag, extendedResultFlag, epcList));

            EventASyncGetEPCsASync.Release();
        }

        #endregion
        #region ResultHandlerASyncGetEPCsSync

        /// <summary>
        /// Public like its ASync partner, but it stores into a single holder. Each new sync
        /// callback therefore replaces the previous result flag and start/stop/heartbeat flag.
        /// </summary>
        public static void ResultHandlerASyncGetEPCsSync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncGetEPCsSync.RRU4 = rru4;
            DataASyncGetEPCsSync.ResultFlag = resultFlag;
            DataASyncGetEPCsSync.StartStopHeartbeatFlag = startStopHeartbeatFlag;

            EventASyncGetEPCsSync.Release();
        }

        #endregion
        #region ResultHandlerASyncGetTagRate

        /// <summary>
        /// The tag rate is a ushort, so any value from 0 to 65535 is stored exactly as received,
        /// next to the result flag that says whether it is valid.
        /// </summary>
        private static void ResultHandlerASyncGetTagRate(CRRU4 rru4, tResultFlag resultFlag, ushort tagRate)
        {
            DataASyncGetTagRate.RRU4 = rru4;
            DataASyncGetTagRate.ResultFlag = resultFlag;
            DataASyncGetTagRate.TagRate = tagRate;

            EventASyncGetTagRate.Release();
        }

        #endregion
        #region ResultHandlerASyncKillAnyASync

        /// <summary>
        /// Follows the same single-holder pattern as the block-erase handler: the EPC list goes
        /// through Copy, and a later callback overwrites all three result fields.
        /// </summary>
        private static void ResultHandlerASyncKillAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataASyncKillAnyASync.RRU4 = rru4;
            DataASyncKillAnyASync.ComingGoingFlag = comingGoingFlag;
            DataASyncKillAnyASync.ExtendedResultFlag = extendedResultFlag;
            DataASyncKillAnyASync.EPCList = Copy(epcList);

            EventASyncKillAnyASync.Release();
        }

        #endregion
        #region ResultHandlerASyncKillAnySync

        /// <summary>
        /// Stores only the result and start/stop/heartbeat flags; there is no EPC list in the
        /// sync-side callback.
        /// </summary>
        private static void ResultHandlerASyncKillAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncKillAnySync.RRU4 = rru4;
            DataASyncKillAnySync.ResultFlag = resultFlag;
            DataASyncKillAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;

            EventASyncKillAnySync.Release();
        }

        #endregion
        #region ResultHandlerASyncLockAnyASync

        /// <summary>
        /// Same single-holder pattern as the kill and block-erase handlers: Copy for the list, then
        /// Release.
        /// </summary>
        private static void ResultHandlerASyncLockAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataASyncLockAnyASync.RRU4 = rru4;
            DataASyncLockAnyASync.ComingGoingFlag = comingGoingFlag;
            DataASyncLockAnyASync.ExtendedResultFlag = extendedResultFlag;
            DataASyncLockAnyASync.EPCList = Copy(epcList);

            EventASyncLockAnyASync.Release();
        }

        #endregion
        #region ResultHandlerASyncLockAnySync

        private static void ResultHandlerASyncLockAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncLockAnySync.RRU4 = rru4;
            DataASyncLockAnySync.ResultFlag = resultFlag;
            DataASyncLockAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;

            EventASyncLockAnySync.Release();
        }

        #endregion
        #region ResultHandlerASyncReadDataAnyASync

        /// <summary>
        /// Internal rather than private, so other code in the assembly can call it directly. It
        /// still overwrites one holder, unlike the list-based read handlers below.
        /// </summary>
        internal static void ResultHandlerASyncReadDataAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            DataASyncReadDataAnyASync.RRU4 = rru4;
            DataASyncReadDataAnyASync.ComingGoingFlag = comingGoingFlag;
            DataASyncReadDataAnyASync.ExtendedResultFlag = extendedResultFlag;
            DataASyncReadDataAnyASync.EPCList = Copy(epcList);

            EventASyncReadDataAnyASync.Release();
        }

        #endregion
        #region ResultHandlerASyncReadDataAnySync

        internal static void ResultHandlerASyncReadDataAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncReadDataAnySync.RRU4 = rru4;
            DataASyncReadDataAnySync.ResultFlag = resultFlag;
            DataASyncReadDataAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;

            EventASyncReadDataAnySync.Release();
        }

        #endregion
        #region ResultHandlerASyncReadDataUntilEndOfBankAnyASync

        /// <summary>
        /// Reuses ASyncGetEPCsASyncClass as its entry type but has its own list and event, so these
        /// results never mix with GetEPCs entries. Each call adds one entry and one Release.
        /// </summary>
        internal static void ResultHandlerASyncReadDataUntilEndOfBankAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            ListASyncReadDataUntilEndOfBankAny.Add(new ASyncGetEPCsASyncClass(rru4, comingGoingFlag, extendedResultFlag, epcList));

            EventASyncReadDataUntilEndOfBankAnyASync.Release();
        }

        #endregion
        #region ResultHandlerASyncReadDataUntilEndOfBankAnySync

        /// <summary>
        /// Single holder for the sync side of the read-until-end-of-bank operation; it is
        /// overwritten on every callback.
        /// </summary>
        internal static void ResultHandlerASyncReadDataUntilEndOfBankAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncReadDataUntilEndOfBankAnySync.RRU4 = rru4;
            DataASyncReadDataUntilEndOfBankAnySync.ResultFlag = resultFlag;
            DataASyncReadDataUntilEndOfBankAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;

            EventASyncReadDataUntilEndOfBankAnySync.Release();
        }

        #endregion
        #region ResultHandlerASyncMultiReadDataAnyASync

        /// <summary>
        /// Appends to ListASyncMultiReadDataAny, so multiple read callbacks from one operation are
        /// all kept. The entry type is shared with GetEPCs.
        /// </summary>
        internal static void ResultHandlerASyncMultiReadDataAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            ListASyncMultiReadDataAny.Add(new ASyncGetEPCsASyncClass(rru4, comingGoingFlag, extendedResultFlag, epcList));

            EventASyncMultiReadDataAnyASync.Release();
        }

        #endregion
        #region ResultHandlerASyncMultiReadDataAnySync

        internal static void ResultHandlerASyncMultiReadDataAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncMultiReadDataAnySync.RRU4 = rru4;
            DataASyncMultiReadDataAnySync.ResultFlag = resultFlag;
            DataASyncMultiReadDataAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;

            EventASyncMultiReadDataAnySync.Release();
        }

        #endregion
        #region ResultHandlerASyncReadAndAuthenticateAnyASync

        /// <summary>
        /// Same list-and-Release pattern as the multi-read handler, with its own list and event.
        /// </summary>
        internal static void ResultHandlerASyncReadAndAuthenticateAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            ListASyncReadAndAuthenticateAny.Add(new ASyncGetEPCsASyncClass(rru4, comingGoingFlag, extendedResultFlag, epcList));

            EventASyncReadAndAuthenticateAnyASync.Release();
        }

        #endregion
        #region ResultHandlerASyncReadAndAuthenticateAnySync

        internal static void ResultHandlerASyncReadAndAuthenticateAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncReadAndAuthenticateAnySync.RRU4 = rru4;
            DataASyncReadAndAuthenticateAnySync.ResultFlag = resultFlag;
            DataASyncReadAndAuthenticateAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;

            EventASyncReadAndAuthenticateAnySync.Release();
        }

        #endregion
        #region ResultHandlerASyncStopCommand

        /// <summary>
        /// Receives only a result flag; there is no start/stop/heartbeat flag and no EPC list for
        /// the stop command.
        /// </summary>
        private static void ResultHandlerASyncStopCommand(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataASyncStopCommand.RRU4 = rru4;
            DataASyncStopCommand.ResultFlag = resultFlag;

            EventASyncStopCommand.Release();
        }

        #endregion
        #region ResultHandlerASyncWriteDataAnySync

        /// <summary>
        /// Sync side of write-data: one holder, overwritten on each call.
        /// </summary>
        private static void ResultHandlerASyncWriteDataAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncWriteDataAnySync.RRU4 = rru4;
            DataASyncWriteDataAnySync.ResultFlag = resultFlag;
            DataASyncWriteDataAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;

            EventASyncWriteDataAnySync.Release();
        }

        #endregion
        #region ResultHandlerASyncWriteDataAnyASync

        /// <summary>
        /// Write results are collected in a list like GetEPCs, unlike the read-data handler, which
        /// overwrites a holder.
        /// </summary>
        private static void ResultHandlerASyncWriteDataAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            ListASyncWriteDataAny.Add(new ASyncGetEPCsASyncClass(rru4, comingGoingFlag, extendedResultFlag, epcList));

            EventASyncWriteDataAnyASync.Release();
        }

        #endregion
        #region ResultHandlerASyncWriteMaskedDataAnySync

        private static void ResultHandlerASyncWriteMaskedDataAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            DataASyncWriteMaskedDataAnySync.RRU4 = rru4;
            DataASyncWriteMaskedDataAnySync.ResultFlag = resultFlag;
            DataASyncWriteMaskedDataAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;

            EventASyncWriteMaskedDataAnySync.Release();
        }

        #endregion
        #region ResultHandlerASyncWriteMaskedDataAnyASync

        /// <summary>
        /// Masked-write results are appended to their own list, with one Release per entry.
        /// </summary>
        private static void ResultHandlerASyncWriteMaskedDataAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
        {
            ListASyncWriteMaskedDataAny.Add(new ASyncGetEPCsASyncClass(rru4, comingGoingFlag, extendedResultFlag, epcList));

            EventASyncWriteMaskedDataAnyASync.Release();
        }

        #endregion
        #region ResultHandlerFirmwareUpdateFlash

        /// <summary>
        /// The flash, prepare and transmit-data steps of a firmware update each have their own
        /// holder and event, so a waiter can tell which step a result flag belongs to.
        /// </summary>
        private static void ResultHandlerFirmwareUpdateFlash(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataFirmwareUpdateFlash.RRU4 = rru4;
            DataFirmwareUpdateFlash.ResultFlag = resultFlag;

            EventFirmwareUpdateFlash.Release();
        }

        #endregion
        #region ResultHandlerFirmwareUpdatePrepare

        private static void ResultHandlerFirmwareUpdatePrepare(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataFirmwareUpdatePrepare.RRU4 = rru4;
            DataFirmwareUpdatePrepare.ResultFlag = resultFlag;

            EventFirmwareUpdatePrepare.Release();
        }

        #endregion
        #region ResultHandlerFirmwareUpdateTransmitData

        private static void ResultHandlerFirmwareUpdateTransmitData(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataFirmwareUpdateTransmitData.RRU4 = rru4;
            DataFirmwareUpdateTransmitData.ResultFlag = resultFlag;

            EventFirmwareUpdateTransmitData.Release();
        }

        #endregion
        #region ResultHandlerGetActiveParameterSet

        /// <summary>
        /// The active parameter set is stored as a raw byte, with no range check here.
        /// </summary>
        private static void ResultHandlerGetActiveParameterSet(CRRU4 rru4, byte parameterSet)
        {
            DataGetActiveParameterSet.RRU4 = rru4;
            DataGetActiveParameterSet.ParameterSet = parameterSet;

            EventGetActiveParameterSet.Release();
        }

        #endregion
        #region ResultHandlerGetAntennaMode

        /// <summary>
        /// Two modes arrive together, and both are written before Release so the waiter sees a
        /// matching pair from the same callback.
        /// </summary>
        private static void ResultHandlerGetAntennaMode(CRRU4 rru4, tAntennaMode antennaModeSync, tAntennaMode antennaModeAsync)
        {
            DataGetAntennaMode.RRU4 = rru4;
            DataGetAntennaMode.AntennaModeSync = antennaModeSync;
            DataGetAntennaMode.AntennaModeAsync = antennaModeAsync;

            EventGetAntennaMode.Release();
        }

        #endregion
        #region ResultHandlerGetASyncObservedListParameters

        private static void ResultHandlerGetASyncObservedListParameters(CRRU4 rru4, byte observedGlimpsedTimeoutCount, byte observedThresholdCount, byte observedTimeoutCount)
        {
            DataGetASyncObservedListParameters.RRU4 = rru4;
            DataGetASyncObservedListParameters.ObservedGlimpsedTimeoutCount = observedGlimpsedTimeoutCount;
            DataGetASyncObservedListParameters.ObservedThresholdCount = observedThresholdCount;
            DataGetASyncObservedListParameters.ObservedTimeoutCount = observedTimeoutCount;

            EventGetASyncObservedListParameters.Release();
        }

        #endregion
        #region ResultHandlerGetCableLossAndAntennaGain

        /// <summary>
        /// The antenna gain is an sbyte and can be negative (−128 to 127), while cable loss is a
        /// byte (0 to 255). The port is stored so the waiter can match the answer to the port it
        /// asked about.
        /// </summary>
        private static void ResultHandlerGetCableLossAndAntennaGain(CRRU4 rru4, tResultFlag resultFlag, byte port, byte cableLoss, sbyte sbAntennaGain)
        {
            DataGetCableLossAndAntennaGain.RRU4 = rru4;
            DataGetCableLossAndAntennaGain.ResultFlag = resultFlag;
            DataGetCableLossAndAntennaGain.Port = port;
            DataGetCableLossAndAntennaGain.CableLoss = cableLoss;
            DataGetCableLossAndAntennaGain.AntennaGain = sbAntennaGain;

            EventGetCableLossAndAntennaGain.Release();
        }

        #endregion
        #region ResultHandlerGetCarrierFollowUpTime

        /// <summary>
        /// Stores the follow-up time as a ushort; no result flag comes with this callback.
        /// </summary>
        private static void ResultHandlerGetCarrierFollowUpTime(CRRU4 rru4, ushort carrierFollowUpTime)
        {
            DataGetCarrierFollowUpTime.RRU4 = rru4;
            DataGetCarrierFollowUpTime.CarrierFollowUpTime = carrierFollowUpTime;

            EventGetCarrierFollowUpTime.Release();
        }

        #endregion
        #region ResultHandlerGetCommunicationStandard

        private static void ResultHandlerGetCommunicationStandard(CRRU4 rru4, tCommunicationStandard communicationStandard)
        {
            DataGetCommunicationStandard.RRU4 = rru4;
            DataGetCommunicationStandard.CommunicationStandard = communicationStandard;

            EventGetCommunicationStandard.Release();
        }

        #endregion
        #region ResultHandlerGetDefaultParameterSet

        private static void ResultHandlerGetDefaultParameterSet(CRRU4 rru4, byte parameterSet)
        {
            DataGetDefaultParameterSet.RRU4 = rru4;
            DataGetDefaultParameterSet.ParameterSet = parameterSet;

            EventGetDefaultParameterSet.Release();
        }

        #endregion
        #region ResultHandlerGetErrorStatus

        /// <summary>
        /// The error status is a uint stored unchanged; the handler does not split it into bits.
        /// </summary>
        private static void ResultHandlerGetErrorStatus(CRRU4 rru4, uint errorStatus)
        {
            DataGetErrorStatus.RRU4 = rru4;
            DataGetErrorStatus.ErrorStatus = errorStatus;

            EventGetErrorStatus.Release();
        }

        #endregion
        #region ResultHandlerClearErrorStatus

        /// <summary>
        /// This clear-status result uses a holder separate from the get-status holder above, so the
        /// two calls never overwrite each other.
        /// </summary>
        private static void ResultHandlerClearErrorStatus(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataClearErrorStatus.RRU4 = rru4;
            DataClearErrorStatus.ResultFlag = resultFlag;

            EventClearErrorStatus.Release();
        }

        #endregion
        #region ResultHandlerGetETSIPortChannelList

        /// <summary>
        /// Allocates a new array of the same length and copies into it, so later changes to the
        /// caller's array are not seen. An empty list gives a zero-length array. If channelList is
        /// null, reading Length throws after RRU4, ResultFlag and Port have been written, and
        /// Release is never reached.
        /// </summary>
        private static void ResultHandlerGetETSIPortChannelList(CRRU4 rru4, tResultFlag resultFlag, byte port, byte[] channelList)
        {
            DataGetETSIPortChannelList.RRU4 = rru4;
            DataGetETSIPortChannelList.ResultFlag = resultFlag;
            DataGetETSIPortChannelList.Port = port;
            DataGetETSIPortChannelList.ChannelList = new byte[channelList.Length];
            Array.Copy(channelList, DataGetETSIPortChannelList.ChannelList, channelList.Length);

            EventGetETSIPortChannelList.Release();
        }

        #endregion
        #region ResultHandlerGetETSIPortChannelSwitchingMode

        private static void ResultHandlerGetETSIPortChannelSwitchingMode(CRRU4 rru4, tETSIPortChannelSwitchingMode etsiPortChannelSwitchingMode)
        {
            DataGetETSIPortChannelSwitchingMode.RRU4 = rru4;
            DataGetETSIPortChannelSwitchingMode.ETSIPortChannelSwitchingMode = etsiPortChannelSwitchingMode;

            EventGetETSIPortChannelSwitchingMode.Release();
        }

        #endregion
        #region ResultHandlerGetExtendedResultFlag

        private static void ResultHandlerGetExtendedResultFlag(CRRU4 rru4, tExtendedResultFlagMask extendedResultFlag)
        {
            DataGetExtendedResultFlag.RRU4 = rru4;
            DataGetExtendedResultFlag.ExtendedResultFlag = extendedResultFlag;

            EventGetExtendedResultFlag.Release();
        }

        #endregion
        #region ResultHandlerGetHwVersion

        /// <summary>
        /// The module list is copied into a new array, but the strings themselves are shared, which
        /// is harmless because .NET strings are immutable. A null list throws before Release,
        /// leaving the CPU and PA descriptions already written.
        /// </summary>
        private static void ResultHandlerGetHwVersion(CRRU4 rru4, string cpuDescription, string paDescription, string[] moduleDescriptionList)
        {
            DataGetHwVersion.RRU4 = rru4;
            DataGetHwVersion.CPUDescription = cpuDescription;
            DataGetHwVersion.PADescription = paDescription;
            DataGetHwVersion.ModuleDescriptionList = new string[moduleDescriptionList.Length];
            Array.Copy(moduleDescriptionList, DataGetHwVersion.ModuleDescriptionList, moduleDescriptionList.Length);

            EventGetHwVersion.Release();
        }

        #endregion
        #region ResultHandlerGetInitialQ

        private static void ResultHandlerGetInitialQ(CRRU4 rru4, byte initialQ)
        {
            DataGetInitialQ.RRU4 = rru4;
            DataGetInitialQ.InitialQ = initialQ;

            EventGetInitialQ.Release();
        }

        #endregion
        #region ResultHandlerGetIOCardHwConfig

        /// <summary>
        /// The config data is stored as given, with no copy step, unlike the byte-array arguments
        /// of the neighbouring handlers.
        /// </summary>
        private static void ResultHandlerGetIOCardHwConfig(CRRU4 rru4, tResultFlag resultFlag, byte ioCard, tIOCardConfigData ioCardConfigData)
        {
            DataGetIOCardHwConfig.RRU4 = rru4;
            DataGetIOCardHwConfig.ResultFlag = resultFlag;
            DataGetIOCardHwConfig.IOCard = ioCard;
            DataGetIOCardHwConfig.IOCardConfigData = ioCardConfigData;

            EventGetIOCardHwConfig.Release();
        }

        #endregion
        #region ResultHandlerGetIOCardProtocolConfig

        /// <summary>
        /// Copies the protocol bytes into a fresh array of equal length, so a zero-length input
        /// stays zero-length.
        /// </summary>
        private static void ResultHandlerGetIOCardProtocolConfig(CRRU4 rru4, tResultFlag resultFlag, byte ioCard, byte[] protocolConfigData)
        {
            DataGetIOCardProtocolConfig.RRU4 = rru4;
            DataGetIOCardProtocolConfig.ResultFlag = resultFlag;
            DataGetIOCardProtocolConfig.IOCard = ioCard;
            DataGetIOCardProtocolConfig.ProtocolConfigData = new byte[protocolConfigData.Length];
            Array.Copy(protocolConfigData, DataGetIOCardProtocolConfig.ProtocolConfigData, protocolConfigData.Length);

            EventGetIOCardProtocolConfig.Release();
        }

        #endregion
        #region ResultHandlerGetLicenseKey

        /// <summary>
        /// The key string is stored as received, with no length or format check.
        /// </summary>
        private static void ResultHandlerGetLicenseKey(CRRU4 rru4, string licenseKey)
        {
            DataGetLicenseKey.RRU4 = rru4;
            DataGetLicenseKey.LicenseKey = licenseKey;

            EventGetLicenseKey.Release();
        }

        #endregion
        #region ResultHandlerGetMaxAirCommErrorCount

        private static void ResultHandlerGetMaxAirCommErrorCount(CRRU4 rru4, byte maxAirCommErrorCount)
        {
            DataGetMaxAirCommErrorCount.RRU4 = rru4;
            DataGetMaxAirCommErrorCount.MaxAirCommErrorCount = maxAirCommErrorCount;

            EventGetMaxAirCommErrorCount.Release();
        }

        #endregion
        #region ResultHandlerGetMode

        /// <summary>
        /// Only the mode is stored; there is no result flag for this query.
        /// </summary>
        private static void ResultHandlerGetMode(CRRU4 rru4, tCommandFunctionMode commandFunctionMode)
        {
            DataGetMode.RRU4 = rru4;
            DataGetMode.CommandFunctionMode = commandFunctionMode;

            EventGetMode.Release();
        }

        #endregion
        #region ResultHandlerGetModulationType

        private static void ResultHandlerGetModulationType(CRRU4 rru4, tModulationType modulationType)
        {
            DataGetModulationType.RRU4 = rru4;
            DataGetModulationType.ModulationType = modulationType;

            EventGetModulationType.Release();
        }

        #endregion
        #region ResultHandlerGetParameterByConfigID

        /// <summary>
        /// The config ID is kept next to its value, so a waiter can confirm that the answer matches
        /// the ID it requested.
        /// </summary>
        private static void ResultHandlerGetParameterByConfigID(CRRU4 rru4, tResultFlag resultFlag, tConfigId configID, uint value)
        {
            DataGetParameterByConfigID.RRU4 = rru4;
            DataGetParameterByConfigID.ResultFlag = resultFlag;
            DataGetParameterByConfigID.ConfigID = configID;
            DataGetParameterByConfigID.Value = value;

            EventGetParameterByConfigID.Release();
        }

        #endregion
        #region ResultHandlerGetPortMultiplexSequenceAndExposureTime

        /// <summary>
        /// The elements are copied one by one into a newly allocated array of the same length; the
        /// array object is never the caller's.
        /// </summary>
        private static void ResultHandlerGetPortMultiplexSequenceAndExposureTime(CRRU4 rru4, tPortMultiplexAndExposureTimeListEntry[] portMultiplexAndExposureTimeList)
        {
            DataGetPortMultiplexSequenceAndExposureTime.RRU4 = rru4;
            DataGetPortMultiplexSequenceAndExposureTime.PortMultiplexAndExposureTimeList = new tPortMultiplexAndExposureTimeListEntry[portMultiplexAndExposureTimeList.Length];
            Array.Copy(portMultiplexAndExposureTimeList, DataGetPortMultiplexSequenceAndExposureTime.PortMultiplexAndExposureTimeList, portMultiplexAndExposureTimeList.Length);

            EventGetPortMultiplexSequenceAndExposureTime.Release();
        }

        #endregion
        #region ResultHandlerGetPortPower

        private static void ResultHandlerGetPortPower(CRRU4 rru4, tResultFlag resultFlag, byte port, byte portPower)
        {
            DataGetPortPower.RRU4 = rru4;
            DataGetPortPower.ResultFlag = resultFlag;
            DataGetPortPower.Port = port;
            DataGetPortPower.PortPower = portPower;

            EventGetPortPower.Release();
        }

        #endregion
        #region ResultHandlerGetProfile

        private static void ResultHandlerGetProfile(CRRU4 rru4, byte profileNumber)
        {
            DataGetProfile.RRU4 = rru4;
            DataGetProfile.ProfileNumber = profileNumber;

            EventGetProfile.Release();
        }

        #endregion
        #region ResultHandlerGetProfileList

        /// <summary>
        /// The profile list is copied the same way as the port sequence list.
        /// </summary>
        private static void ResultHandlerGetProfileList(CRRU4 rru4, tProfileListEntry[] profileList)
        {
            DataGetProfileList.RRU4 = rru4;
            DataGetProfileList.ProfileList = new tProfileListEntry[profileList.Length];
            Array.Copy(profileList, DataGetProfileList.ProfileList, profileList.Length);


            EventGetProfileList.Release();
        }

        #endregion
        #region ResultHandlerGetSelectFilterData

        /// <summary>
        /// MaskData is sized from maskData.Length, not from maskBitLength, and the handler does not
        /// compare the two. For example, 12 mask bits with a 2-byte array are stored as 12 and a
        /// 2-element array.
        /// </summary>
        private static void ResultHandlerGetSelectFilterData(CRRU4 rru4, tResultFlag resultFlag, byte filter, tOnOffFlag onOffFlag, byte target, byte action, tTagMemoryBank tagMemoryBank, uint bitPointer, byte maskBitLength, byte[] maskData)
        {
            DataGetSelectFilterData.RRU4 = rru4;
            DataGetSelectFilterData.ResultFlag = resultFlag;
            DataGetSelectFilterData.Filter = filter;
            DataGetSelectFilterData.OnOffFlag = onOffFlag;
            DataGetSelectFilterData.Target = target;
            DataGetSelectFilterData.Action = action;
            DataGetSelectFilterData.TagMemoryBank = tagMemoryBank;
            DataGetSelectFilterData.BitPointer = bitPointer;
            DataGetSelectFilterData.MaskBitLength = maskBitLength;
            DataGetSelectFilterData.MaskData = new byte[maskData.Length];
            Array.Copy(maskData, DataGetSelectFilterData.MaskData, maskData.Length);

            EventGetSelectFilterData.Release();
        }

        #endregion
        #region ResultHandlerGetSelectFilterOnOff

        /// <summary>
        /// Stores the filter index so that the on/off flag can be matched to the filter it
        /// describes.
        /// </summary>
        private static void ResultHandlerGetSelectFilterOnOff(CRRU4 rru4, tResultFlag resultFlag, byte filter, tOnOffFlag onOffFlag)
        {
            DataGetSelectFilterOnOff.RRU4 = rru4;
            DataGetSelectFilterOnOff.ResultFlag = resultFlag;
            DataGetSelectFilterOnOff.Filter = filter;
            DataGetSelectFilterOnOff.OnOffFlag = onOffFlag;

            EventGetSelectFilterOnOff.Release();
        }

        #endregion
        #region ResultHandlerGetSelSessionAndTarget

        private static void ResultHandlerGetSelSessionAndTarget(CRRU4 rru4, byte sel, byte session, byte target)
        {
            DataGetSelSessionAndTarget.RRU4 = rru4;
            DataGetSelSessionAndTarget.Sel = sel;
            DataGetSelSessionAndTarget.Session = session;
            DataGetSelSessionAndTarget.Target = target;

            EventGetSelSessionAndTarget.Release();
        }

        #endregion
        #region ResultHandlerGetSwVersion

        /// <summary>
        /// The four version parts are stored separately and not combined. For example, 2, 5, 1 and
        /// 340 stay four fields.
        /// </summary>
        private static void ResultHandlerGetSwVersion(CRRU4 rru4, ushort hVer, ushort lVer, ushort subVer, uint buildNumber)
        {
            DataGetSwVersion.RRU4 = rru4;
            DataGetSwVersion.HVer = hVer;
            DataGetSwVersion.LVer = lVer;
            DataGetSwVersion.SubVer = subVer;
            DataGetSwVersion.BuildNumber = buildNumber;

            EventGetSwVersion.Release();
        }

        #endregion
        #region ResultHandlerGetTemperature

        /// <summary>
        /// The temperature is a signed short, so values below zero are kept as they are.
        /// </summary>
        private static void ResultHandlerGetTemperature(CRRU4 rru4, short temperature)
        {
            DataGetTemperature.RRU4 = rru4;
            DataGetTemperature.Temperature = temperature;

            EventGetTemperature.Release();
        }

        #endregion
        #region ResultHandlerGetTime

        /// <summary>
        /// The int is cast to uint. In C#'s default unchecked context a negative value wraps
        /// around: −1 becomes 4294967295, while 100 stays 100.
        /// </summary>
        private static void ResultHandlerGetTime(CRRU4 rru4, int seconds)
        {
            DataGetTime.RRU4 = rru4;
            DataGetTime.Seconds = (uint)seconds;

            EventGetTime.Release();
        }

        #endregion
        #region ResultHandlerGetUptimeInMilliseconds

        /// <summary>
        /// A uint of milliseconds can hold at most 4294967295 ms, which is about 49.7 days. This
        /// callback carries no result flag, unlike the uptime-in-seconds handler below.
        /// </summary>
        private static void ResultHandlerGetUptimeInMilliseconds(CRRU4 rru4, uint milliSeconds)
        {
            DataGetUptimeInMilliseconds.RRU4 = rru4;
            DataGetUptimeInMilliseconds.MilliSeconds = milliSeconds;

            EventGetUptimeInMilliseconds.Release();
        }

        #endregion
        #region ResultHandlerGetUptimeInSeconds

        private static void ResultHandlerGetUptimeInSeconds(CRRU4 rru4, tResultFlag resultFlag, uint seconds)
        {
            DataGetUptimeInSeconds.RRU4 = rru4;
            DataGetUptimeInSeconds.ResultFlag = resultFlag;
            DataGetUptimeInSeconds.Seconds = seconds;

            EventGetUptimeInSeconds.Release();
        }

        #endregion
        #region ResultHandlerInternalError

        /// <summary>
        /// Internal errors are appended rather than overwritten, so several errors reported in a
        /// row are all kept, each with its own Release.
        /// </summary>
        private static void ResultHandlerInternalError(CRRU4 rru4, tInternalError publicError)
        {
            ListInternalError.Add(new InternalErrorClass(rru4, publicError));

            EventInternalError.Release();
        }

        #endregion
        #region ResultHandlerLoadFactoryDefaults

        private static void ResultHandlerLoadFactoryDefaults(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataLoadFactoryDefaults.RRU4 = rru4;
            DataLoadFactoryDefaults.ResultFlag = resultFlag;

            EventLoadFactoryDefaults.Release();
        }

        #endregion
        #region ResultHandlerMessage

        /// <summary>
        /// Each reader message becomes its own list entry that keeps its timestamp, type, error ID
        /// and coming/going flag together.
        /// </summary>
        private static void ResultHandlerMessage(CRRU4 rru4, uint timestamp, byte messageType, tErrorMessageId errorMessageId, tComingGoingFlag comingGoingFlag)
        {
            ListReaderMessage.Add(new ReaderMessageClass(rru4, timestamp, messageType, errorMessageId, comingGoingFlag));

            EventMessage.Release();
        }

        #endregion
        #region ResultHandlerRebootSystem

        /// <summary>
        /// Only the result flag of the reboot request is stored.
        /// </summary>
        private static void ResultHandlerRebootSystem(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataRebootSystem.RRU4 = rru4;
            DataRebootSystem.ResultFlag = resultFlag;

            EventRebootSystem.Release();
        }

        #endregion
        #region ResultHandlerSaveActiveParameterSet

        /// <summary>
        /// Saving and setting the active parameter set report into separate holders.
        /// </summary>
        private static void ResultHandlerSaveActiveParameterSet(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataSaveActiveParameterSet.RRU4 = rru4;
            DataSaveActiveParameterSet.ResultFlag = resultFlag;

            EventSaveActiveParameterSet.Release();
        }

        #endregion
        #region ResultHandlerSetActiveParameterSet

        private static void ResultHandlerSetActiveParameterSet(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataSetActiveParameterSet.RRU4 = rru4;
            DataSetActiveParameterSet.ResultFlag = resultFlag;

            EventSetActiveParameterSet.Release();
        }

        #endregion
        #region ResultHandlerSetAntennaMode

        private static void ResultHandlerSetAntennaMode(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataSetAntennaMode.RRU4 = rru4;
            DataSetAntennaMode.ResultFlag = resultFlag;

            EventSetAntennaMode.Release();
        }

        #endregion
        #region ResultHandlerSetASyncObservedListParameters

        private static void ResultHandlerSetASyncObservedListParameters(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataSetASyncObservedListParameters.RRU4 = rru4;
            DataSetASyncObservedListParameters.ResultFlag = resultFlag;

            EventSetASyncObservedListParameters.Release();
        }

        #endregion
        #region ResultHandlerSetCableLossAndAntennaGain

        /// <summary>
        /// Unlike the get handler, this one stores only the result flag and the port; the loss and
        /// gain values are not echoed back.
        /// </summary>
        private static void ResultHandlerSetCableLossAndAntennaGain(CRRU4 rru4, tResultFlag resultFlag, byte port)
        {
            DataSetCableLossAndAntennaGain.RRU4 = rru4;
            DataSetCableLossAndAntennaGain.ResultFlag = resultFlag;
            DataSetCableLossAndAntennaGain.Port = port;

            EventSetCableLossAndAntennaGain.Release();
        }

        #endregion
        #region ResultHandlerSetCarrierFollowUpTime

        private static void ResultHandlerSetCarrierFollowUpTime(CRRU4 rru4, tResultFlag resultFlag)
        {
            DataSetCarrierFollowUpTime.RRU4 = rru4;
            DataSetCarrierFollowUpTime.ResultFlag = resultFlag;

            EventSetCarrierFollowUpTime.Release();
        }

        #endregion
    }
}
