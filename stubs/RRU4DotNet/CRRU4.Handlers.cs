// Stands in for the RRU4DotNet driver and the reader device behind it: the registration of the result handlers,
// one per command (two for the asynchronous commands: start/stop and the tags), as the program registers them.
using System;
using TagsResult = System.Action<RRU4DotNet.CRRU4, RRU4DotNet.tResultFlag, RRU4DotNet.tExtendedResultFlagMask, RRU4DotNet.tEPCListEntry[]>;
using StartStop = System.Action<RRU4DotNet.CRRU4, RRU4DotNet.tResultFlag, RRU4DotNet.tStartStopHeartbeatFlag>;
using TagsComingGoing = System.Action<RRU4DotNet.CRRU4, RRU4DotNet.tComingGoingFlag, RRU4DotNet.tExtendedResultFlagMask, RRU4DotNet.tEPCListEntry[]>;
using Result = System.Action<RRU4DotNet.CRRU4, RRU4DotNet.tResultFlag>;
using ResultByte = System.Action<RRU4DotNet.CRRU4, RRU4DotNet.tResultFlag, byte>;
using ByteValue = System.Action<RRU4DotNet.CRRU4, byte>;

namespace RRU4DotNet
{
    public partial class CRRU4
    {
        public void SetResultHandlerASyncBlockEraseAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncBlockEraseAny", handler); Handler("ASyncBlockEraseAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncGetEPCs(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncGetEPCs", handler); Handler("ASyncGetEPCs.ASync", aSyncHandler); }
        public void SetResultHandlerASyncGetTagRate(Action<CRRU4, tResultFlag, ushort> handler) => Handler("ASyncGetTagRate", handler);
        public void SetResultHandlerASyncKillAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncKillAny", handler); Handler("ASyncKillAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncLockAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncLockAny", handler); Handler("ASyncLockAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncReadDataAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncReadDataAny", handler); Handler("ASyncReadDataAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncReadDataUntilEndOfBankAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncReadDataUntilEndOfBankAny", handler); Handler("ASyncReadDataUntilEndOfBankAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncMultiReadDataAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncMultiReadDataAny", handler); Handler("ASyncMultiReadDataAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncReadAndAuthenticateAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncReadAndAuthenticateAny", handler); Handler("ASyncReadAndAuthenticateAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncStopCommand(Result handler) => Handler("ASyncStopCommand", handler);
        public void SetResultHandlerASyncWriteDataAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncWriteDataAny", handler); Handler("ASyncWriteDataAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncWriteMaskedDataAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncWriteMaskedDataAny", handler); Handler("ASyncWriteMaskedDataAny.ASync", aSyncHandler); }
        public void SetResultHandlerCarrierOnOff(Result handler) => Handler("CarrierOnOff", handler);
        public void SetResultHandlerReaderCustomCommand(Action<CRRU4, ushort, byte[]> handler) => Handler("ReaderCustomCommand", handler);
        public void SetResultHandlerEN302208TestmodulationOnOff(Result handler) => Handler("EN302208TestmodulationOnOff", handler);
        public void SetResultHandlerFirmwareUpdateFlash(Result handler) => Handler("FirmwareUpdateFlash", handler);
        public void SetResultHandlerFirmwareUpdatePrepare(Result handler) => Handler("FirmwareUpdatePrepare", handler);
        public void SetResultHandlerFirmwareUpdateTransmitData(Result handler) => Handler("FirmwareUpdateTransmitData", handler);
        public void SetResultHandlerGetActiveParameterSet(ByteValue handler) => Handler("GetActiveParameterSet", handler);
        public void SetResultHandlerGetAntennaList(ByteValue handler) => Handler("GetAntennaList", handler);
        public void SetResultHandlerGetAntennaMode(Action<CRRU4, tAntennaMode, tAntennaMode> handler) => Handler("GetAntennaMode", handler);
        public void SetResultHandlerGetASyncObservedListParameters(Action<CRRU4, byte, byte, byte> handler) => Handler("GetASyncObservedListParameters", handler);
        public void SetResultHandlerGetCableLossAndAntennaGain(Action<CRRU4, tResultFlag, byte, byte, sbyte> handler) => Handler("GetCableLossAndAntennaGain", handler);
        public void SetResultHandlerGetCarrierFollowUpTime(Action<CRRU4, ushort> handler) => Handler("GetCarrierFollowUpTime", handler);
        public void SetResultHandlerGetCommunicationStandard(Action<CRRU4, tCommunicationStandard> handler) => Handler("GetCommunicationStandard", handler);
        public void SetResultHandlerGetDefaultParameterSet(ByteValue handler) => Handler("GetDefaultParameterSet", handler);
        public void SetResultHandlerGetErrorStatus(Action<CRRU4, uint> handler) => Handler("GetErrorStatus", handler);
        public void SetResultHandlerClearErrorStatus(Result handler) => Handler("ClearErrorStatus", handler);
        public void SetResultHandlerGetETSILBTReferenceNoiseValue(ByteValue handler) => Handler("GetETSILBTReferenceNoiseValue", handler);
        public void SetResultHandlerGetETSIPortChannelList(Action<CRRU4, tResultFlag, byte, byte[]> handler) => Handler("GetETSIPortChannelList", handler);
        public void SetResultHandlerGetETSIPortChannelSwitchingMode(Action<CRRU4, tETSIPortChannelSwitchingMode> handler) => Handler("GetETSIPortChannelSwitchingMode", handler);
        public void SetResultHandlerGetExtendedResultFlag(Action<CRRU4, tExtendedResultFlagMask> handler) => Handler("GetExtendedResultFlag", handler);
        public void SetResultHandlerGetHwVersion(Action<CRRU4, string, string, string[]> handler) => Handler("GetHwVersion", handler);
        public void SetResultHandlerGetInitialQ(ByteValue handler) => Handler("GetInitialQ", handler);
        public void SetResultHandlerGetIOCardHwConfig(Action<CRRU4, tResultFlag, byte, tIOCardConfigData> handler) => Handler("GetIOCardHwConfig", handler);
        public void SetResultHandlerGetIOCardProtocolConfig(Action<CRRU4, tResultFlag, byte, byte[]> handler) => Handler("GetIOCardProtocolConfig", handler);
        public void SetResultHandlerGetLicenseKey(Action<CRRU4, string> handler) => Handler("GetLicenseKey", handler);
        public void SetResultHandlerGetMaxAirCommErrorCount(ByteValue handler) => Handler("GetMaxAirCommErrorCount", handler);
        public void SetResultHandlerGetMode(Action<CRRU4, tCommandFunctionMode> handler) => Handler("GetMode", handler);
        public void SetResultHandlerGetModulationType(Action<CRRU4, tModulationType> handler) => Handler("GetModulationType", handler);
        public void SetResultHandlerGetNoiseValue(Action<CRRU4, tResultFlag, byte, short> handler) => Handler("GetNoiseValue", handler);
        public void SetResultHandlerGetParameterByConfigId(Action<CRRU4, tResultFlag, tConfigId, uint> handler) => Handler("GetParameterByConfigId", handler);
        public void SetResultHandlerGetPortMultiplexSequenceAndExposureTime(Action<CRRU4, tPortMultiplexAndExposureTimeListEntry[]> handler) => Handler("GetPortMultiplexSequenceAndExposureTime", handler);
        public void SetResultHandlerGetPortPower(Action<CRRU4, tResultFlag, byte, byte> handler) => Handler("GetPortPower", handler);
        public void SetResultHandlerGetProfile(ByteValue handler) => Handler("GetProfile", handler);
        public void SetResultHandlerGetProfileList(Action<CRRU4, tProfileListEntry[]> handler) => Handler("GetProfileList", handler);
        public void SetResultHandlerGetSelectFilterData(Action<CRRU4, tResultFlag, byte, tOnOffFlag, byte, byte, tTagMemoryBank, uint, byte, byte[]> handler) => Handler("GetSelectFilterData", handler);
        public void SetResultHandlerGetSelectFilterOnOff(Action<CRRU4, tResultFlag, byte, tOnOffFlag> handler) => Handler("GetSelectFilterOnOff", handler);
        public void SetResultHandlerGetSelSessionAndTarget(Action<CRRU4, byte, byte, byte> handler) => Handler("GetSelSessionAndTarget", handler);
        public void SetResultHandlerGetSwVersion(Action<CRRU4, ushort, ushort, ushort, uint> handler) => Handler("GetSwVersion", handler);
        public void SetResultHandlerGetTemperature(Action<CRRU4, short> handler) => Handler("GetTemperature", handler);
        public void SetResultHandlerGetTime(Action<CRRU4, int> handler) => Handler("GetTime", handler);
        public void SetResultHandlerGetUptimeInMilliseconds(Action<CRRU4, uint> handler) => Handler("GetUptimeInMilliseconds", handler);
        public void SetResultHandlerGetUptimeInSeconds(Action<CRRU4, tResultFlag, uint> handler) => Handler("GetUptimeInSeconds", handler);
        public void SetResultHandlerInternalError(Action<CRRU4, tInternalError> handler) => Handler("InternalError", handler);
        public void SetResultHandlerLoadFactoryDefaults(Result handler) => Handler("LoadFactoryDefaults", handler);
        public void SetResultHandlerMeasureRxPower(Action<CRRU4, float> handler) => Handler("MeasureRxPower", handler);
        public void SetResultHandlerMeasureTxPower(Action<CRRU4, float> handler) => Handler("MeasureTxPower", handler);
        public void SetResultHandlerMeasureVSWR(Action<CRRU4, float> handler) => Handler("MeasureVSWR", handler);
        public void SetResultHandlerMessage(Action<CRRU4, uint, byte, tErrorMessageId, tComingGoingFlag> handler) => Handler("Message", handler);
        public void SetResultHandlerOpenNoninventoriedTag(TagsResult handler) => Handler("OpenNoninventoriedTag", handler);
        public void SetResultHandlerOpenSpecificTag(TagsResult handler) => Handler("OpenSpecificTag", handler);
        public void SetResultHandlerRandomModulationOnOff(Result handler) => Handler("RandomModulationOnOff", handler);
        public void SetResultHandlerRebootSystem(Result handler) => Handler("RebootSystem", handler);
        public void SetResultHandlerSaveActiveParameterSet(Result handler) => Handler("SaveActiveParameterSet", handler);
        public void SetResultHandlerSetActiveParameterSet(Result handler) => Handler("SetActiveParameterSet", handler);
        public void SetResultHandlerSetAntenna(Result handler) => Handler("SetAntenna", handler);
        public void SetResultHandlerSetAntennaMode(Result handler) => Handler("SetAntennaMode", handler);
        public void SetResultHandlerSetASyncObservedListParameters(Result handler) => Handler("SetASyncObservedListParameters", handler);
        public void SetResultHandlerSetCableLossAndAntennaGain(ResultByte handler) => Handler("SetCableLossAndAntennaGain", handler);
        public void SetResultHandlerSetCarrierFollowUpTime(Result handler) => Handler("SetCarrierFollowUpTime", handler);
        public void SetResultHandlerSetCommunicationStandard(Result handler) => Handler("SetCommunicationStandard", handler);
        public void SetResultHandlerSetDefaultParameterSet(Result handler) => Handler("SetDefaultParameterSet", handler);
        public void SetResultHandlerSetETSIPortChannelList(ResultByte handler) => Handler("SetETSIPortChannelList", handler);
        public void SetResultHandlerSetETSIPortChannelSwitchingMode(Result handler) => Handler("SetETSIPortChannelSwitchingMode", handler);
        public void SetResultHandlerSetExtendedResultFlag(Result handler) => Handler("SetExtendedResultFlag", handler);
        public void SetResultHandlerSetFrequency(Result handler) => Handler("SetFrequency", handler);
        public void SetResultHandlerSetInitialQ(Result handler) => Handler("SetInitialQ", handler);
        public void SetResultHandlerSetIOCardHwConfig(ResultByte handler) => Handler("SetIOCardHwConfig", handler);
        public void SetResultHandlerSetIOCardProtocolConfig(ResultByte handler) => Handler("SetIOCardProtocolConfig", handler);
        public void SetResultHandlerSetLicenseKey(Result handler) => Handler("SetLicenseKey", handler);
        public void SetResultHandlerSetMaxAirCommErrorCount(Result handler) => Handler("SetMaxAirCommErrorCount", handler);
        public void SetResultHandlerSetMode(Result handler) => Handler("SetMode", handler);
        public void SetResultHandlerSetModulationType(Result handler) => Handler("SetModulationType", handler);
        public void SetResultHandlerSetParameterByConfigId(Action<CRRU4, tResultFlag, tConfigId> handler) => Handler("SetParameterByConfigId", handler);
        public void SetResultHandlerSetPortMultiplexSequenceAndExposureTime(Result handler) => Handler("SetPortMultiplexSequenceAndExposureTime", handler);
        public void SetResultHandlerSetPortPower(ResultByte handler) => Handler("SetPortPower", handler);
        public void SetResultHandlerSetProfile(Result handler) => Handler("SetProfile", handler);
        public void SetResultHandlerSetSelectFilterData(ResultByte handler) => Handler("SetSelectFilterData", handler);
        public void SetResultHandlerSetSelectFilterOnOff(ResultByte handler) => Handler("SetSelectFilterOnOff", handler);
        public void SetResultHandlerSetSelSessionAndTarget(Result handler) => Handler("SetSelSessionAndTarget", handler);
        public void SetResultHandlerSetTime(Result handler) => Handler("SetTime", handler);
        public void SetResultHandlerStartInventory(Result handler) => Handler("StartInventory", handler);
        public void SetResultHandlerSyncBlockEraseAny(TagsResult handler) => Handler("SyncBlockEraseAny", handler);
        public void SetResultHandlerSyncBlockEraseSpecific(TagsResult handler) => Handler("SyncBlockEraseSpecific", handler);
        public void SetResultHandlerSyncBulkGetEPCs(TagsResult handler) => Handler("SyncBulkGetEPCs", handler);
        public void SetResultHandlerSyncGetEPCs(TagsResult handler) => Handler("SyncGetEPCs", handler);
        public void SetResultHandlerSyncRSSILedBarSpecific(TagsResult handler) => Handler("SyncRSSILedBarSpecific", handler);
        public void SetResultHandlerSyncKillAny(TagsResult handler) => Handler("SyncKillAny", handler);
        public void SetResultHandlerSyncKillSpecific(TagsResult handler) => Handler("SyncKillSpecific", handler);
        public void SetResultHandlerSyncLockAny(TagsResult handler) => Handler("SyncLockAny", handler);
        public void SetResultHandlerSyncLockSpecific(TagsResult handler) => Handler("SyncLockSpecific", handler);
        public void SetResultHandlerSyncReadDataAny(TagsResult handler) => Handler("SyncReadDataAny", handler);
        public void SetResultHandlerSyncReadAfterWriteAny(TagsResult handler) => Handler("SyncReadAfterWriteAny", handler);
        public void SetResultHandlerSyncReadDataUntilEndOfBankAny(TagsResult handler) => Handler("SyncReadDataUntilEndOfBankAny", handler);
        public void SetResultHandlerSyncMultiReadDataAny(TagsResult handler) => Handler("SyncMultiReadDataAny", handler);
        public void SetResultHandlerSyncReadAndAuthenticateAny(TagsResult handler) => Handler("SyncReadAndAuthenticateAny", handler);
        public void SetResultHandlerSyncReadDataSpecific(TagsResult handler) => Handler("SyncReadDataSpecific", handler);
        public void SetResultHandlerSyncReadAfterWriteSpecific(TagsResult handler) => Handler("SyncReadAfterWriteSpecific", handler);
        public void SetResultHandlerSyncReadDataUntilEndOfBankSpecific(TagsResult handler) => Handler("SyncReadDataUntilEndOfBankSpecific", handler);
        public void SetResultHandlerSyncMultiReadDataSpecific(TagsResult handler) => Handler("SyncMultiReadDataSpecific", handler);
        public void SetResultHandlerSyncReadAndAuthenticateSpecific(TagsResult handler) => Handler("SyncReadAndAuthenticateSpecific", handler);
        public void SetResultHandlerSyncWriteDataAny(TagsResult handler) => Handler("SyncWriteDataAny", handler);
        public void SetResultHandlerSyncWriteDataSpecific(TagsResult handler) => Handler("SyncWriteDataSpecific", handler);
        public void SetResultHandlerSyncWriteEPCToSingleTag(TagsResult handler) => Handler("SyncWriteEPCToSingleTag", handler);
        public void SetResultHandlerSyncWriteMaskedDataAny(TagsResult handler) => Handler("SyncWriteMaskedDataAny", handler);
        public void SetResultHandlerSyncWriteMaskedDataSpecific(TagsResult handler) => Handler("SyncWriteMaskedDataSpecific", handler);
        public void SetResultHandlerTxGen2CommandAccess(Action<CRRU4, tResultFlag, ushort> handler) => Handler("TxGen2CommandAccess", handler);
        public void SetResultHandlerTxGen2CommandACK(Action<CRRU4, tResultFlag, ushort[], CEPC> handler) => Handler("TxGen2CommandACK", handler);
        public void SetResultHandlerTxGen2CommandBlockErase(Action<CRRU4, tResultFlag, tTagErrorCode, ushort> handler) => Handler("TxGen2CommandBlockErase", handler);
        public void SetResultHandlerTxGen2CommandBlockWrite(Action<CRRU4, tResultFlag, tTagErrorCode, ushort> handler) => Handler("TxGen2CommandBlockWrite", handler);
        public void SetResultHandlerTxGen2CommandCustomCommand(Action<CRRU4, tResultFlag, byte[]> handler) => Handler("TxGen2CommandCustomCommand", handler);
        public void SetResultHandlerTxGen2CommandKill(Action<CRRU4, tResultFlag, tTagErrorCode, ushort> handler) => Handler("TxGen2CommandKill", handler);
        public void SetResultHandlerTxGen2CommandLock(Action<CRRU4, tResultFlag, tTagErrorCode, ushort> handler) => Handler("TxGen2CommandLock", handler);
        public void SetResultHandlerTxGen2CommandNAK(Result handler) => Handler("TxGen2CommandNAK", handler);
        public void SetResultHandlerTxGen2CommandQuery(Action<CRRU4, tResultFlag, ushort> handler) => Handler("TxGen2CommandQuery", handler);
        public void SetResultHandlerTxGen2CommandQueryAdjust(Action<CRRU4, tResultFlag, ushort> handler) => Handler("TxGen2CommandQueryAdjust", handler);
        public void SetResultHandlerTxGen2CommandQueryRep(Action<CRRU4, tResultFlag, ushort> handler) => Handler("TxGen2CommandQueryRep", handler);
        public void SetResultHandlerTxGen2CommandRead(Action<CRRU4, tResultFlag, tTagErrorCode, ushort, ushort[]> handler) => Handler("TxGen2CommandRead", handler);
        public void SetResultHandlerTxGen2CommandReqRN(Action<CRRU4, tResultFlag, ushort> handler) => Handler("TxGen2CommandReqRN", handler);
        public void SetResultHandlerTxGen2CommandSelect(Result handler) => Handler("TxGen2CommandSelect", handler);
        public void SetResultHandlerTxGen2CommandWrite(Action<CRRU4, tResultFlag, tTagErrorCode, ushort> handler) => Handler("TxGen2CommandWrite", handler);
        public void SetResultHandlerActivateBuzzer(Result handler) => Handler("ActivateBuzzer", handler);
        public void SetResultHandlerGPIOGetIOData(Action<CRRU4, tResultFlag, byte, ushort, ushort, ushort, ushort, ushort> handler) => Handler("GPIOGetIOData", handler);
        public void SetResultHandlerGPIOSetOutput(Action<CRRU4, tResultFlag, byte, byte> handler) => Handler("GPIOSetOutput", handler);
        public void SetResultHandlerGPIOAddActionToActionlist(ResultByte handler) => Handler("GPIOAddActionToActionlist", handler);
        public void SetResultHandlerGPIOClearActionlist(ResultByte handler) => Handler("GPIOClearActionlist", handler);
        public void SetResultHandlerGPIOAssignInputToActionlist(Action<CRRU4, tResultFlag, byte, byte, byte> handler) => Handler("GPIOAssignInputToActionlist", handler);
        public void SetResultHandlerGPIOGetActionlist(Action<CRRU4, tResultFlag, byte, byte[][]> handler) => Handler("GPIOGetActionlist", handler);
        public void SetResultHandlerGPIOSetActionlist(ResultByte handler) => Handler("GPIOSetActionlist", handler);
        public void SetResultHandlerSetLED(ResultByte handler) => Handler("SetLED", handler);
        public void SetResultHandlerSyncBlockPermalockAny(TagsResult handler) => Handler("SyncBlockPermalockAny", handler);
        public void SetResultHandlerSyncBlockPermalockSpecific(TagsResult handler) => Handler("SyncBlockPermalockSpecific", handler);
        public void SetResultHandlerSyncNXPG2XReadProtectAny(TagsResult handler) => Handler("SyncNXPG2XReadProtectAny", handler);
        public void SetResultHandlerSyncNXPG2XReadProtectSpecific(TagsResult handler) => Handler("SyncNXPG2XReadProtectSpecific", handler);
        public void SetResultHandlerSyncNXPG2XResetReadProtectAny(TagsResult handler) => Handler("SyncNXPG2XResetReadProtectAny", handler);
        public void SetResultHandlerSyncNXPG2XResetReadProtectSpecific(TagsResult handler) => Handler("SyncNXPG2XResetReadProtectSpecific", handler);
        public void SetResultHandlerSyncNXPG2XChangeEASAny(TagsResult handler) => Handler("SyncNXPG2XChangeEASAny", handler);
        public void SetResultHandlerSyncNXPG2XChangeEASSpecific(TagsResult handler) => Handler("SyncNXPG2XChangeEASSpecific", handler);
        public void SetResultHandlerSyncNXPG2XEASAlarm(TagsResult handler) => Handler("SyncNXPG2XEASAlarm", handler);
        public void SetResultHandlerASyncGetRawEPCs(StartStop handler, Action<CRRU4, tExtendedResultFlagMask, tEPCListEntry[]> aSyncHandler) { Handler("ASyncGetRawEPCs", handler); Handler("ASyncGetRawEPCs.ASync", aSyncHandler); }
        public void SetResultHandlerASyncBlockPermalockAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncBlockPermalockAny", handler); Handler("ASyncBlockPermalockAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncNXPG2XReadProtectAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncNXPG2XReadProtectAny", handler); Handler("ASyncNXPG2XReadProtectAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncNXPG2XResetReadProtectAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncNXPG2XResetReadProtectAny", handler); Handler("ASyncNXPG2XResetReadProtectAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncNXPG2XChangeEASAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncNXPG2XChangeEASAny", handler); Handler("ASyncNXPG2XChangeEASAny.ASync", aSyncHandler); }
        public void SetResultHandlerASyncNXPG2XEASAlarm(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncNXPG2XEASAlarm", handler); Handler("ASyncNXPG2XEASAlarm.ASync", aSyncHandler); }
        public void SetResultHandlerSyncWriteEPCSpecific(TagsResult handler) => Handler("SyncWriteEPCSpecific", handler);
        public void SetResultHandlerGetDeviceSerialNumber(Action<CRRU4, tResultFlag, string, string> handler) => Handler("GetDeviceSerialNumber", handler);
        public void SetResultHandlerGetDeviceTypeNumber(Action<CRRU4, tResultFlag, string> handler) => Handler("GetDeviceTypeNumber", handler);
        public void SetResultHandlerGetIOCardExtendedInfo(Action<CRRU4, tResultFlag, byte, byte[]> handler) => Handler("GetIOCardExtendedInfo", handler);
        public void SetResultHandlerGetLEDMode(Action<CRRU4, tResultFlag, tLEDMode> handler) => Handler("GetLEDMode", handler);
        public void SetResultHandlerSetLEDMode(Result handler) => Handler("SetLEDMode", handler);
        public void SetResultHandlerKBRPTInterProcComm(Action<CRRU4, tResultFlag, ushort, byte[]> handler) => Handler("KBRPTInterProcComm", handler);
        public void SetResultHandlerEVSANEXInitializePort(ResultByte handler) => Handler("EVSANEXInitializePort", handler);
        public void SetResultHandlerEVSANEXGetPortInfo(Action<CRRU4, tResultFlag, byte, ushort, byte> handler) => Handler("EVSANEXGetPortInfo", handler);
        public void SetResultHandlerEVSANEXSetLED(Action<CRRU4, tResultFlag, byte, byte> handler) => Handler("EVSANEXSetLED", handler);
        public void SetResultHandlerEVSANEXGetSwVersion(Action<CRRU4, tResultFlag, ushort, ushort, ushort, uint> handler) => Handler("EVSANEXGetSwVersion", handler);
        public void SetResultHandlerDirectBulkGetEPCs(TagsResult handler) => Handler("DirectBulkGetEPCs", handler);
        public void SetResultHandlerSetConfigPassword(Result handler) => Handler("SetConfigPassword", handler);
        public void SetResultHandlerEnterConfigPassword(Result handler) => Handler("EnterConfigPassword", handler);
        public void SetResultHandlerSyncAuthenticateAny(TagsResult handler) => Handler("SyncAuthenticateAny", handler);
        public void SetResultHandlerSyncAuthenticateSpecific(TagsResult handler) => Handler("SyncAuthenticateSpecific", handler);
        public void SetResultHandlerASyncAuthenticateAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncAuthenticateAny", handler); Handler("ASyncAuthenticateAny.ASync", aSyncHandler); }
        public void SetResultHandlerSyncUntraceableAny(TagsResult handler) => Handler("SyncUntraceableAny", handler);
        public void SetResultHandlerSyncUntraceableSpecific(TagsResult handler) => Handler("SyncUntraceableSpecific", handler);
        public void SetResultHandlerASyncUntraceableAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncUntraceableAny", handler); Handler("ASyncUntraceableAny.ASync", aSyncHandler); }
        public void SetResultHandlerSyncReadBufferAny(TagsResult handler) => Handler("SyncReadBufferAny", handler);
        public void SetResultHandlerSyncReadBufferSpecific(TagsResult handler) => Handler("SyncReadBufferSpecific", handler);
        public void SetResultHandlerASyncReadBufferAny(StartStop handler, TagsComingGoing aSyncHandler) { Handler("ASyncReadBufferAny", handler); Handler("ASyncReadBufferAny.ASync", aSyncHandler); }
        public void SetResultHandlerHSMEncrypt(Action<CRRU4, tResultFlag, byte[]> handler) => Handler("HSMEncrypt", handler);
        public void SetResultHandlerHSMDecrypt(Action<CRRU4, tResultFlag, byte[]> handler) => Handler("HSMDecrypt", handler);
        public void SetResultHandlerHSMGetRandomData(Action<CRRU4, tResultFlag, byte[]> handler) => Handler("HSMGetRandomData", handler);
        public void SetResultHandlerHSMGetChallenge(Action<CRRU4, tResultFlag, byte[]> handler) => Handler("HSMGetChallenge", handler);
        public void SetResultHandlerHSMAuthenticate(Result handler) => Handler("HSMAuthenticate", handler);
        public void SetResultHandlerHSMSetPublicCertificate(Result handler) => Handler("HSMSetPublicCertificate", handler);
        public void SetResultHandlerHSMSetWrappingKey(Result handler) => Handler("HSMSetWrappingKey", handler);
        public void SetResultHandlerHSMSetAESKey(Result handler) => Handler("HSMSetAESKey", handler);
    }
}
