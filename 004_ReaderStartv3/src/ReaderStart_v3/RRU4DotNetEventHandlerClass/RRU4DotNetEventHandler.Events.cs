/*
 * Declares the shared signalling state for the static partial RRU4DotNetEventHandler class: a long
 * run of SemaphoreSlim fields, each created with an initial count of zero, and a set of
 * BlockingCollection queues that carry result payloads. A semaphore holds only a count, so a Wait
 * on any of these fields returns only after a matching Release. Results that need data travel
 * separately, as entries of the two holder classes, through queues whose Take hands them out in
 * first-in, first-out order. Every field is static, so all parts of the partial class and every
 * thread in the process use the same objects.
 */
using RRU4DotNet;
using System.Collections.Concurrent;

namespace RRU4DotNetEventHandlerClass
{
	using System.Threading;
	static partial class RRU4DotNetEventHandler
	{
		/// <summary>
		/// An initial count of zero means a Wait on this field blocks until Release is called. Each
		/// Release admits one Wait, and Releases made while nobody waits are kept. For example, if
		/// three signals arrive before anyone waits, the next three Wait calls return at once.
		/// Because the field is static readonly, the reference cannot be replaced, but the count
		/// inside it is shared by every caller.
		/// </summary>
		public static readonly SemaphoreSlim EventASyncBlockEraseAnyASync = new SemaphoreSlim(0);
		/// <summary>
		/// The ASync fields in this block come in pairs whose names end in ASync and Sync. They are
		/// independent counters, so a Release on EventASyncBlockEraseAnyASync never wakes a thread
		/// waiting on EventASyncBlockEraseAnySync. A waiter must use the field that the signalling
		/// side actually releases.
		/// </summary>
		public static readonly SemaphoreSlim EventASyncBlockEraseAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncGetEPCsASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncGetEPCsSync = new SemaphoreSlim(0);
		/// <summary>
		/// EventASyncGetTagRate has no ASync/Sync twin, unlike its neighbours, so this operation
		/// has a single counter.
		/// </summary>
		public static readonly SemaphoreSlim EventASyncGetTagRate = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncKillAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncKillAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncLockAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncLockAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncReadDataAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncReadDataAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncReadDataUntilEndOfBankAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncReadDataUntilEndOfBankAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncMultiReadDataAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncMultiReadDataAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncReadAndAuthenticateAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncReadAndAuthenticateAnySync = new SemaphoreSlim(0);
		/// <summary>
		/// EventASyncStopCommand also stands alone among the ASync fields, with one counter and no
		/// paired variant.
		/// </summary>
		public static readonly SemaphoreSlim EventASyncStopCommand = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncWriteDataAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncWriteDataAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncWriteMaskedDataAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncWriteMaskedDataAnySync = new SemaphoreSlim(0);
		/// <summary>
		/// From here the names drop the ASync prefix and mostly map one semaphore to one get, set
		/// or action. Wait with a timeout returns false when the time runs out with the count still
		/// at zero, and it leaves the count unchanged. A Release that comes after such a timeout
		/// raises the count to one, so the next waiter on the same field returns immediately.
		/// </summary>
		public static readonly SemaphoreSlim EventCarrierOnOff = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventCustomCommand = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventFirmwareUpdateFlash = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventFirmwareUpdatePrepare = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventFirmwareUpdateTransmitData = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetActiveParameterSet = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetAntennaList = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetAntennaMode = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetASyncObservedListParameters = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetCableLossAndAntennaGain = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetCarrierFollowUpTime = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetCommunicationStandard = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetDefaultParameterSet = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetErrorStatus = new SemaphoreSlim(0);
		/// <summary>
		/// EventClearErrorStatus is declared beside EventGetErrorStatus but is a separate counter,
		/// so signalling one does not satisfy a wait on the other.
		/// </summary>
		public static readonly SemaphoreSlim EventClearErrorStatus = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetETSILBTReferenceNoiseValue = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventEN302208TestmodulationOnOff = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetETSIPortChannelList = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetETSIPortChannelSwitchingMode = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetExtendedResultFlag = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetHwVersion = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetInitialQ = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetIOCardHwConfig = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetIOCardProtocolConfig = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetLicenseKey = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetMaxAirCommErrorCount = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetMode = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetModulationType = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetNoiseValue = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetParameterByConfigID = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetPortMultiplexSequenceAndExposureTime = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetPortPower = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetProfile = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetProfileList = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetSelectFilterData = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetSelectFilterOnOff = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetSelSessionAndTarget = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetSwVersion = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetTemperature = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetTime = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetUptimeInMilliseconds = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetUptimeInSeconds = new SemaphoreSlim(0);
		/// <summary>
		/// A SemaphoreSlim carries no payload: it tells a waiter that something happened, not what.
		/// Any details that belong with a signal like this one must be passed through another
		/// shared object, such as one of the queues at the end of the class.
		/// </summary>
		public static readonly SemaphoreSlim EventInternalError = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventLoadFactoryDefaults = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventMeasureRxPower = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventMeasureTxPower = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventMeasureVSWR = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventMessage = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventOpenNoninventoriedTag = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventOpenSpecificTag = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventRandomModulationOnOff = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventRebootSystem = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSaveActiveParameterSet = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetActiveParameterSet = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetAntenna = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetAntennaMode = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetASyncObservedListParameters = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetCableLossAndAntennaGain = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetCarrierFollowUpTime = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetCommunicationStandard = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetDefaultParameterSet = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetETSIPortChannelList = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetETSIPortChannelSwitchingMode = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetExtendedResultFlag = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetFrequency = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetInitialQ = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetIOCardHwConfig = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetIOCardProtocolConfig = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetLicenseKey = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetMaxAirCommErrorCount = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetMode = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetModulationType = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetParameterByConfigID = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetPortMultiplexSequenceAndExposureTime = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetPortPower = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetProfile = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetSelectFilterData = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetSelectFilterOnOff = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetSelSessionAndTarget = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetTime = new SemaphoreSlim(0);
		/// <summary>
		/// This field is a single counter. If two threads wait on it at the same time, one Release
		/// frees only one of them, and SemaphoreSlim does not specify which.
		/// </summary>
		public static readonly SemaphoreSlim EventStartInventory = new SemaphoreSlim(0);
		/// <summary>
		/// The Sync block pairs most operations as Any and Specific variants, each with its own
		/// counter. A wait on the Any field is never satisfied by a Release of the Specific field,
		/// and the reverse also holds.
		/// </summary>
		public static readonly SemaphoreSlim EventSyncBlockEraseAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncBlockEraseSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncGetEPCs = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncRSSILEDBarSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncKillAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncKillSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncLockAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncLockSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncReadDataAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncReadAfterWriteAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncReadDataUntilEndOfBankAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncMultiReadDataAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncReadAndAuthenticateAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncReadDataSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncReadAfterWriteSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncReadDataUntilEndOfBankSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncMultiReadDataSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncReadAndAuthenticateSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncWriteDataAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncWriteDataSpecific = new SemaphoreSlim(0);
		/// <summary>
		/// This field has no Any/Specific partner. It is also unrelated to
		/// EventSyncWriteEPCSpecific further down, which is a separate counter.
		/// </summary>
		public static readonly SemaphoreSlim EventSyncWriteEPCToSingleTag = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncWriteMaskedDataAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncWriteMaskedDataSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncAuthenticateAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncAuthenticateSpecific = new SemaphoreSlim(0);
		/// <summary>
		/// These ASync pairs list Sync before ASync, the reverse of the block at the top. The order
		/// has no effect, because no field initializer here depends on another.
		/// </summary>
		public static readonly SemaphoreSlim EventASyncAuthenticateAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncAuthenticateAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncUntraceableAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncUntraceableSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncUntraceableAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncUntraceableAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncReadBufferAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncReadBufferSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncReadBufferAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncReadBufferAnyASync = new SemaphoreSlim(0);
		/// <summary>
		/// There is one zero-count semaphore for each Gen2 command name from Access to Write,
		/// fifteen in all, and they do not share state with the higher-level Sync and ASync fields
		/// above.
		/// </summary>
		public static readonly SemaphoreSlim EventTxGen2CommandAccess = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandACK = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandBlockErase = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandBlockWrite = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandCustomCommand = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandKill = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandLock = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandNAK = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandQuery = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandQueryAdjust = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandQueryRep = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandRead = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandReqRN = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandSelect = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventTxGen2CommandWrite = new SemaphoreSlim(0);
		
		/// <summary>
		/// The buzzer, GPIO action-list and LED fields are ordinary zero-count semaphores. The Get
		/// and Set action-list fields are separate counters, so a Release for one leaves a waiter
		/// on the other blocked.
		/// </summary>
		public static readonly SemaphoreSlim EventActivateBuzzer = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGPIOGetIOData = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGPIOSetOutput = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGPIOAddActionToActionlist = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGPIOClearActionlist = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGPIOAssignInputToActionlist = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGPIOGetActionlist = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGPIOSetActionlist = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetLED = new SemaphoreSlim(0);
		
		//-----Non-EPCglobal Class 1 Gen 2 commands-----
		public static readonly SemaphoreSlim EventSyncBlockPermalockAny = new SemaphoreSlim(0);
		/// <summary>
		/// This block keeps the Any/Specific pairing of the Sync fields, then ends with single
		/// fields for the alarm and for the two raw EPC variants.
		/// </summary>
		public static readonly SemaphoreSlim EventSyncBlockPermalockSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncNXPG2XReadProtectAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncNXPG2XReadProtectSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncNXPG2XResetReadProtectAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncNXPG2XResetReadProtectSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncNXPG2XChangeEASAny = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncNXPG2XChangeEASSpecific = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSyncNXPG2XEASAlarm = new SemaphoreSlim(0);
		/// <summary>
		/// These two fields match ListASyncGetRawEPCs only by name. A semaphore count and a queue
		/// length are tracked separately, so waiting on a semaphore does not remove a queue entry,
		/// and taking an entry does not lower the count.
		/// </summary>
		public static readonly SemaphoreSlim EventASyncGetRawEPCsASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncGetRawEPCsSync = new SemaphoreSlim(0);
		
		/// <summary>
		/// This second ASync block covers the same operations as the Sync block above, again in
		/// ASync/Sync pairs with independent counts.
		/// </summary>
		public static readonly SemaphoreSlim EventASyncBlockPermalockAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncBlockPermalockAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncNXPG2XReadProtectAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncNXPG2XReadProtectAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncNXPG2XResetReadProtectAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncNXPG2XResetReadProtectAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncNXPG2XChangeEASAnyASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncNXPG2XChangeEASAnySync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncNXPG2XEASAlarmASync = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventASyncNXPG2XEASAlarmSync = new SemaphoreSlim(0);
		/// <summary>
		/// EventSyncWriteEPCSpecific is separate from EventSyncWriteEPCToSingleTag even though both
		/// names refer to writing an EPC.
		/// </summary>
		public static readonly SemaphoreSlim EventSyncWriteEPCSpecific = new SemaphoreSlim(0);
		
		/// <summary>
		/// The device-information and LED mode fields are one semaphore per get or set, and each
		/// starts at zero like the rest.
		/// </summary>
		public static readonly SemaphoreSlim EventGetDeviceSerialNumber = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetDeviceTypeNumber = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetIOCardExtendedInfo = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventGetLEDMode = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventSetLEDMode = new SemaphoreSlim(0);
		/// <summary>
		/// The two KBRPTInterProcComm semaphores sit beside the two queues with matching names at
		/// the end of the class. A Release and an Add are separate steps, and nothing in this class
		/// ties one to the other.
		/// </summary>
		public static readonly SemaphoreSlim EventKBRPTInterProcCommDefault = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventKBRPTInterProcCommRRU4Configurator = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventEVSANEXInitializePort = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventEVSANEXGetPortInfo = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventEVSANEXSetLED = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventEVSANEXGetSwVersion = new SemaphoreSlim(0);

		/// <summary>
		/// EventDirectBulkGetEPCs is a single counter with no Sync or ASync variant.
		/// </summary>
		public static readonly SemaphoreSlim EventDirectBulkGetEPCs = new SemaphoreSlim(0);

		/// <summary>
		/// Setting and entering the configuration password have separate semaphores, so a signal
		/// for one never completes a wait for the other.
		/// </summary>
		public static readonly SemaphoreSlim EventSetConfigPassword = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventEnterConfigPassword = new SemaphoreSlim(0);

		/// <summary>
		/// These eight HSM fields follow the same zero-count rule. Each one is separate, so a wait
		/// on EventHSMDecrypt is not released by a signal meant for EventHSMEncrypt.
		/// </summary>
		public static readonly SemaphoreSlim EventHSMEncrypt = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventHSMDecrypt = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventHSMGetRandomData = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventHSMGetChallenge = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventHSMAuthenticate = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventHSMSetPublicCertificate = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventHSMSetWrappingKey = new SemaphoreSlim(0);
		public static readonly SemaphoreSlim EventHSMSetAESKey = new SemaphoreSlim(0);

		/// <summary>
		/// Holds one asynchronous EPC result: the CRRU4 object it belongs to, the coming/going
		/// flag, the extended result mask and the tag list. It is the element type of
		/// ListASyncGetEPCs and is reused by the write, masked-write, read-until-end-of-bank,
		/// multi-read and read-and-authenticate queues, so every one of those entries carries the
		/// same four fields.
		/// </summary>
		public class ASyncGetEPCsASyncClass
		{
			/// <summary>
			/// These fields are public and not readonly. Any code that holds an entry, before or
			/// after it is queued, can reassign them, and every other holder of that entry sees the
			/// change.
			/// </summary>
			public CRRU4 RRU4;
			public tComingGoingFlag ComingGoingFlag;
			public tExtendedResultFlagMask ExtendedResultFlag;
			public tEPCListEntry[] EPCList;
			public ASyncGetEPCsASyncClass(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
			{
				RRU4 = rru4;
				ComingGoingFlag = comingGoingFlag;
				ExtendedResultFlag = extendedResultFlag;
				// EPCList is set from the return value of Copy, the same helper the raw holder
				// uses, while the other three arguments are assigned directly. What happens with a
				// null epcList depends on Copy.
				EPCList = Copy(epcList);
			}
		}

		/// <summary>
		/// With no backing collection given, BlockingCollection uses a ConcurrentQueue and has no
		/// capacity bound. Add never blocks, and Take blocks until an entry arrives, so entries
		/// pile up in memory when nothing takes them. Producers and consumers on different threads
		/// can use the queue at the same time.
		/// </summary>
		public static BlockingCollection<ASyncGetEPCsASyncClass> ListASyncGetEPCs = new BlockingCollection<ASyncGetEPCsASyncClass>();
		/// <summary>
		/// This holder has the same shape as ASyncGetEPCsASyncClass without the coming/going flag.
		/// Among the queues here, only ListASyncGetRawEPCs uses it.
		/// </summary>
		public class ASyncGetRawEPCsASyncClass
		{
			public CRRU4 RRU4;
			public tExtendedResultFlagMask ExtendedResultFlag;
			public tEPCListEntry[] EPCList;
			public ASyncGetRawEPCsASyncClass(CRRU4 rru4, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
			{
				RRU4 = rru4;
				ExtendedResultFlag = extendedResultFlag;
				// The list is stored through Copy, just as in the other holder's constructor, so
				// both holder types treat their lists the same way.
				EPCList = Copy(epcList);
			}
		}

		/// <summary>
		/// This queue receives only raw entries, so a consumer of ListASyncGetEPCs never sees raw
		/// results. Each queue must be drained by its own consumer.
		/// </summary>
		public static BlockingCollection<ASyncGetRawEPCsASyncClass> ListASyncGetRawEPCs = new BlockingCollection<ASyncGetRawEPCsASyncClass>();
		/// <summary>
		/// The write and masked-write queues reuse ASyncGetEPCsASyncClass. Each entry still carries
		/// a ComingGoingFlag, because that constructor requires one.
		/// </summary>
		public static BlockingCollection<ASyncGetEPCsASyncClass> ListASyncWriteDataAny = new BlockingCollection<ASyncGetEPCsASyncClass>();
		public static BlockingCollection<ASyncGetEPCsASyncClass> ListASyncWriteMaskedDataAny = new BlockingCollection<ASyncGetEPCsASyncClass>();
		/// <summary>
		/// Internal errors and reader messages have their own element classes. Like the other
		/// queues, these are unbounded and first-in, first-out.
		/// </summary>
		public static BlockingCollection<InternalErrorClass> ListInternalError = new BlockingCollection<InternalErrorClass>();
		public static BlockingCollection<ReaderMessageClass> ListReaderMessage = new BlockingCollection<ReaderMessageClass>();
		
		/// <summary>
		/// The three read queues share the EPC holder type but are separate collections. An entry
		/// added to one can only be taken from that same queue.
		/// </summary>
		public static BlockingCollection<ASyncGetEPCsASyncClass> ListASyncReadDataUntilEndOfBankAny = new BlockingCollection<ASyncGetEPCsASyncClass>();
		public static BlockingCollection<ASyncGetEPCsASyncClass> ListASyncMultiReadDataAny = new BlockingCollection<ASyncGetEPCsASyncClass>();
		public static BlockingCollection<ASyncGetEPCsASyncClass> ListASyncReadAndAuthenticateAny = new BlockingCollection<ASyncGetEPCsASyncClass>();
		
		/// <summary>
		/// These queues hold ClassKBRPTInterProcComm entries. One is named Default and one is named
		/// RRU4Configurator, and each keeps its own order and length.
		/// </summary>
		public static BlockingCollection<ClassKBRPTInterProcComm> ListKBRPTInterProcCommDefault = new BlockingCollection<ClassKBRPTInterProcComm>();
		public static BlockingCollection<ClassKBRPTInterProcComm> ListKBRPTInterProcCommRRU4Configurator = new BlockingCollection<ClassKBRPTInterProcComm>();

	}
}
