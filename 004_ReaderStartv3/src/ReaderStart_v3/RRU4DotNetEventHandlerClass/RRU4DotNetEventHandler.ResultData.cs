/*
 * Declares one shared data slot for each reader command and one AppDelegate slot for each remote
 * operation, all as public static fields of an internal static class. Nothing here assigns a
 * field, so each one starts at its type's default and keeps whatever value was last written to it.
 * Because the fields are static, there is a single copy of each, shared by all code that can reach
 * the internal class. Command slots are named "Data" plus their type name without the leading
 * "Struct", so the type name is enough to find its slot.
 */
namespace RRU4DotNetEventHandlerClass
{
    internal static partial class RRU4DotNetEventHandler
    {
        // ASync Commands

        public static StructASyncBlockEraseAnyASync DataASyncBlockEraseAnyASync;

        /// <summary>
        /// ASync-section types often come in pairs whose names differ only in the final ASync or
        /// Sync, as with BlockEraseAny, KillAny, LockAny and ReadDataAny. Each member of a pair has
        /// its own field, so writing one never changes the other.
        /// </summary>
        public static StructASyncBlockEraseAnySync DataASyncBlockEraseAnySync;

        /// <summary>
        /// GetEPCsSync has only a Sync form in this section, with no ASync partner declared beside
        /// it.
        /// </summary>
        public static StructASyncGetEPCsSync DataASyncGetEPCsSync;

        /// <summary>
        /// GetTagRate carries neither an ASync nor a Sync ending, so it stands alone rather than in
        /// a pair.
        /// </summary>
        public static StructASyncGetTagRate DataASyncGetTagRate;

        public static StructASyncKillAnyASync DataASyncKillAnyASync;

        public static StructASyncKillAnySync DataASyncKillAnySync;

        public static StructASyncLockAnyASync DataASyncLockAnyASync;

        public static StructASyncLockAnySync DataASyncLockAnySync;

        public static StructASyncReadDataAnyASync DataASyncReadDataAnyASync;

        public static StructASyncReadDataAnySync DataASyncReadDataAnySync;

        /// <summary>
        /// The UntilEndOfBank, MultiRead and ReadAndAuthenticate slots have only Sync forms here,
        /// unlike the paired erase, kill, lock and read slots above them.
        /// </summary>
        public static StructASyncReadDataUntilEndOfBankAnySync DataASyncReadDataUntilEndOfBankAnySync;

        public static StructASyncMultiReadDataAnySync DataASyncMultiReadDataAnySync;

        public static StructASyncReadAndAuthenticateAnySync DataASyncReadAndAuthenticateAnySync;

        /// <summary>
        /// StopCommand has no Any, Sync or ASync part in its name and sits among the paired slots
        /// without a partner.
        /// </summary>
        public static StructASyncStopCommand DataASyncStopCommand;

        public static StructASyncWriteDataAnySync DataASyncWriteDataAnySync;

        public static StructASyncWriteMaskedDataAnySync DataASyncWriteMaskedDataAnySync;


        // Commands

        public static StructCarrierOnOff DataCarrierOnOff;

        /// <summary>
        /// Past the "Commands" heading, most slots follow a Get or Set naming scheme. The field
        /// name always repeats its type name after "Data", so renaming a type without renaming its
        /// field breaks the only link a reader can search on.
        /// </summary>
        public static StructEN302208TestmodulationOnOff DataEN302208TestmodulationOnOff;

        public static StructReaderCustomCommand DataReaderCustomCommand;

        public static StructFirmwareUpdateFlash DataFirmwareUpdateFlash;

        public static StructFirmwareUpdatePrepare DataFirmwareUpdatePrepare;

        public static StructFirmwareUpdateTransmitData DataFirmwareUpdateTransmitData;

        public static StructGetActiveParameterSet DataGetActiveParameterSet;

        /// <summary>
        /// GetAntennaList is declared here, but its nearest Set slot further down is SetAntenna,
        /// not SetAntennaList. Get and Set slots therefore cannot be matched simply by swapping the
        /// verb.
        /// </summary>
        public static StructGetAntennaList DataGetAntennaList;

        public static StructGetAntennaMode DataGetAntennaMode;

        public static StructGetASyncObservedListParameters DataGetASyncObservedListParameters;

        public static StructGetCableLossAndAntennaGain DataGetCableLossAndAntennaGain;

        public static StructGetCarrierFollowUpTime DataGetCarrierFollowUpTime;

        public static StructGetCommunicationStandard DataGetCommunicationStandard;

        public static StructGetDefaultParameterSet DataGetDefaultParameterSet;

        public static StructGetErrorStatus DataGetErrorStatus;

        /// <summary>
        /// ClearErrorStatus sits among the Get slots next to GetErrorStatus. No field has an
        /// initializer, so declaration order has no effect at run time and only groups related
        /// slots for readers.
        /// </summary>
        public static StructClearErrorStatus DataClearErrorStatus;

        public static StructGetETSILBTReferenceNoiseValue DataGetETSILBTReferenceNoiseValue;

        public static StructGetETSIPortChannelList DataGetETSIPortChannelList;

        public static StructGetETSIPortChannelSwitchingMode DataGetETSIPortChannelSwitchingMode;

        public static StructGetExtendedResultFlag DataGetExtendedResultFlag;

        public static StructGetHwVersion DataGetHwVersion;

        public static StructGetInitialQ DataGetInitialQ;

        public static StructGetIOCardHwConfig DataGetIOCardHwConfig;

        public static StructGetIOCardProtocolConfig DataGetIOCardProtocolConfig;

        public static StructGetLicenseKey DataGetLicenseKey;

        public static StructGetMaxAirCommErrorCount DataGetMaxAirCommErrorCount;

        public static StructGetMode DataGetMode;

        public static StructGetModulationType DataGetModulationType;

        public static StructGetNoiseValue DataGetNoiseValue;

        public static StructGetParameterByConfigID DataGetParameterByConfigID;

        public static StructGetPortMultiplexSequenceAndExposureTime DataGetPortMultiplexSequenceAndExposureTime;

        public static StructGetPortPower DataGetPortPower;

        public static StructGetProfile DataGetProfile;

        public static StructGetProfileList DataGetProfileList;

        public static StructGetSelectFilterData DataGetSelectFilterData;

        public static StructGetSelectFilterOnOff DataGetSelectFilterOnOff;

        public static StructGetSelSessionAndTarget DataGetSelSessionAndTarget;

        public static StructGetSwVersion DataGetSwVersion;

        public static StructGetTemperature DataGetTemperature;

        /// <summary>
        /// GetTime pairs by name with the SetTime slot declared further down. The two are separate
        /// fields, so a value stored in one is not seen through the other.
        /// </summary>
        public static StructGetTime DataGetTime;

        /// <summary>
        /// Uptime in milliseconds and uptime in seconds are kept in two distinct slots. Writing one
        /// leaves the other at its previous or default value.
        /// </summary>
        public static StructGetUptimeInMilliseconds DataGetUptimeInMilliseconds;

        public static StructGetUptimeInSeconds DataGetUptimeInSeconds;

        public static StructLoadFactoryDefaults DataLoadFactoryDefaults;

        public static StructMeasureRxPower DataMeasureRxPower;

        public static StructMeasureTxPower DataMeasureTxPower;

        public static StructMeasureVSWR DataMeasureVSWR;

        public static StructOpenNoninventoriedTag DataOpenNoninventoriedTag;

        public static StructOpenSpecificTag DataOpenSpecificTag;

        public static StructRandomModulationOnOff DataRandomModulationOnOff;

        public static StructRebootSystem DataRebootSystem;

        public static StructSaveActiveParameterSet DataSaveActiveParameterSet;

        public static StructSetActiveParameterSet DataSetActiveParameterSet;

        public static StructSetAntenna DataSetAntenna;

        public static StructSetAntennaMode DataSetAntennaMode;

        public static StructSetASyncObservedListParameters DataSetASyncObservedListParameters;

        public static StructSetCableLossAndAntennaGain DataSetCableLossAndAntennaGain;

        public static StructSetCarrierFollowUpTime DataSetCarrierFollowUpTime;

        public static StructSetCommunicationStandard DataSetCommunicationStandard;

        public static StructSetDefaultParameterSet DataSetDefaultParameterSet;

        public static StructSetETSIPortChannelList DataSetETSIPortChannelList;

        public static StructSetETSIPortChannelSwitchingMode DataSetETSIPortChannelSwitchingMode;

        public static StructSetExtendedResultFlag DataSetExtendedResultFlag;

        public static StructSetFrequency DataSetFrequency;

        public static StructSetInitialQ DataSetInitialQ;

        public static StructSetIOCardHwConfig DataSetIOCardHwConfig;

        public static StructSetIOCardProtocolConfig DataSetIOCardProtocolConfig;

        public static StructSetLicenseKey DataSetLicenseKey;

        public static StructSetMaxAirCommErrorCount DataSetMaxAirCommErrorCount;

        public static StructSetMode DataSetMode;

        public static StructSetModulationType DataSetModulationType;

        public static StructSetParameterByConfigID DataSetParameterByConfigID;

        public static StructSetPortMultiplexSequenceAndExposureTime DataSetPortMultiplexSequenceAndExposureTime;

        public static StructSetPortPower DataSetPortPower;

        public static StructSetProfile DataSetProfile;

        public static StructSetSelectFilterData DataSetSelectFilterData;

        public static StructSetSelectFilterOnOff DataSetSelectFilterOnOff;

        public static StructSetSelSessionAndTarget DataSetSelSessionAndTarget;

        public static StructSetTime DataSetTime;

        /// <summary>
        /// StartInventory is the last slot before the Sync block and has no Any or Specific ending.
        /// </summary>
        public static StructStartInventory DataStartInventory;

        /// <summary>
        /// In the Sync block, slots mostly come as Any and Specific pairs with the same stem, for
        /// example BlockEraseAny and BlockEraseSpecific. Each form has its own field.
        /// </summary>
        public static StructSyncBlockEraseAny DataSyncBlockEraseAny;

        public static StructSyncBlockEraseSpecific DataSyncBlockEraseSpecific;

        public static StructSyncGetEPCs DataSyncGetEPCs;

        public static StructSyncRSSILEDBarSpecific DataSyncRSSILEDBarSpecific;

        public static StructSyncKillAny DataSyncKillAny;

        public static StructSyncKillSpecific DataSyncKillSpecific;

        public static StructSyncLockAny DataSyncLockAny;

        public static StructSyncLockSpecific DataSyncLockSpecific;

        public static StructSyncReadDataAny DataSyncReadDataAny;

        /// <summary>
        /// ReadAfterWrite has its Any slot here and its Specific slot a few lines down, separated
        /// by other read variants. Finding a partner therefore needs a search on the shared stem
        /// rather than a glance at the next line.
        /// </summary>
        public static StructSyncReadAfterWriteAny DataSyncReadAfterWriteAny;

        public static StructSyncReadDataUntilEndOfBankAny DataSyncReadDataUntilEndOfBankAny;

        public static StructSyncMultiReadDataAny DataSyncMultiReadDataAny;

        public static StructSyncReadAndAuthenticateAny DataSyncReadAndAuthenticateAny;

        public static StructSyncReadDataSpecific DataSyncReadDataSpecific;

        public static StructSyncReadAfterWriteSpecific DataSyncReadAfterWriteSpecific;

        public static StructSyncReadDataUntilEndOfBankSpecific DataSyncReadDataUntilEndOfBankSpecific;

        public static StructSyncMultiReadDataSpecific DataSyncMultiReadDataSpecific;

        public static StructSyncReadAndAuthenticateSpecific DataSyncReadAndAuthenticateSpecific;

        public static StructSyncWriteDataAny DataSyncWriteDataAny;

        public static StructSyncWriteDataSpecific DataSyncWriteDataSpecific;

        /// <summary>
        /// WriteEPCToSingleTag has no Any or Specific ending. The WriteEPCSpecific slot is a
        /// separate field declared much further down the file.
        /// </summary>
        public static StructSyncWriteEPCToSingleTag DataSyncWriteEPCToSingleTag;

        public static StructSyncWriteMaskedDataAny DataSyncWriteMaskedDataAny;

        public static StructSyncWriteMaskedDataSpecific DataSyncWriteMaskedDataSpecific;

        /// <summary>
        /// The TxGen2Command block holds fifteen slots, one per type name from Access through
        /// Write. None of them uses the Any or Specific split.
        /// </summary>
        public static StructTxGen2CommandAccess DataTxGen2CommandAccess;

        public static StructTxGen2CommandACK DataTxGen2CommandACK;

        public static StructTxGen2CommandBlockErase DataTxGen2CommandBlockErase;

        public static StructTxGen2CommandBlockWrite DataTxGen2CommandBlockWrite;

        public static StructTxGen2CommandCustomCommand DataTxGen2CommandCustomCommand;

        public static StructTxGen2CommandKill DataTxGen2CommandKill;

        public static StructTxGen2CommandLock DataTxGen2CommandLock;

        public static StructTxGen2CommandNAK DataTxGen2CommandNAK;

        public static StructTxGen2CommandQuery DataTxGen2CommandQuery;

        public static StructTxGen2CommandQueryAdjust DataTxGen2CommandQueryAdjust;

        public static StructTxGen2CommandQueryRep DataTxGen2CommandQueryRep;

        public static StructTxGen2CommandRead DataTxGen2CommandRead;

        public static StructTxGen2CommandReqRN DataTxGen2CommandReqRN;

        public static StructTxGen2CommandSelect DataTxGen2CommandSelect;

        public static StructTxGen2CommandWrite DataTxGen2CommandWrite;

        /// <summary>
        /// ActivateBuzzer stands alone between the TxGen2Command block and the GPIO block.
        /// </summary>
        public static StructActivateBuzzer DataActivateBuzzer;

        /// <summary>
        /// Seven GPIO slots follow, four of which act on an action list: add, clear, get and set.
        /// One more slot assigns an input to it, and each of these operations has its own field.
        /// </summary>
        public static StructGPIOGetIOData DataGPIOGetIOData;

        public static StructGPIOSetOutput DataGPIOSetOutput;

        public static StructGPIOAddActionToActionlist DataGPIOAddActionToActionlist;

        public static StructGPIOClearActionlist DataGPIOClearActionlist;

        public static StructGPIOAssignInputToActionlist DataGPIOAssignInputToActionlist;

        public static StructGPIOGetActionlist DataGPIOGetActionlist;

        public static StructGPIOSetActionlist DataGPIOSetActionlist;

        /// <summary>
        /// SetLED and the SetLEDMode slot further down are different fields with different types,
        /// so results for one never appear in the other.
        /// </summary>
        public static StructSetLED DataSetLED;

		/// <summary>
		/// Permalock comes as both an Any and a Specific Sync slot, which keeps the pairing used
		/// earlier in the Sync block.
		/// </summary>
		public static StructSyncBlockPermalockAny DataSyncBlockPermalockAny;

		public static StructSyncBlockPermalockSpecific DataSyncBlockPermalockSpecific;

		/// <summary>
		/// ReadProtect, ResetReadProtect and ChangeEAS each get an Any and a Specific slot, while
		/// the EASAlarm slot that closes this run has neither ending.
		/// </summary>
		public static StructSyncNXPG2XReadProtectAny DataSyncNXPG2XReadProtectAny;

		public static StructSyncNXPG2XReadProtectSpecific DataSyncNXPG2XReadProtectSpecific;

		public static StructSyncNXPG2XResetReadProtectAny DataSyncNXPG2XResetReadProtectAny;

		public static StructSyncNXPG2XResetReadProtectSpecific DataSyncNXPG2XResetReadProtectSpecific;

		public static StructSyncNXPG2XChangeEASAny DataSyncNXPG2XChangeEASAny;

		public static StructSyncNXPG2XChangeEASSpecific DataSyncNXPG2XChangeEASSpecific;

		public static StructSyncNXPG2XEASAlarm DataSyncNXPG2XEASAlarm;

		/// <summary>
		/// ASync-style slots resume here after the Sync entries, so ASync slots are spread across
		/// two places in the file. A search must cover the whole class to find all of them.
		/// </summary>
		public static StructASyncGetRawEPCsSync DataASyncGetRawEPCsSync;

		public static StructASyncBlockPermalockAnyASync DataASyncBlockPermalockAnyASync;

		public static StructASyncBlockPermalockAnySync DataASyncBlockPermalockAnySync;

		public static StructASyncNXPG2XReadProtectAnyASync DataASyncNXPG2XReadProtectAnyASync;

		public static StructASyncNXPG2XReadProtectAnySync DataASyncNXPG2XReadProtectAnySync;

		public static StructASyncNXPG2XResetReadProtectAnyASync DataASyncNXPG2XResetReadProtectAnyASync;

		public static StructASyncNXPG2XResetReadProtectAnySync DataASyncNXPG2XResetReadProtectAnySync;

		public static StructASyncNXPG2XChangeEASAnyASync DataASyncNXPG2XChangeEASAnyASync;

		public static StructASyncNXPG2XChangeEASAnySync DataASyncNXPG2XChangeEASAnySync;

		/// <summary>
		/// EASAlarm has both an ASync and a Sync slot in this run, whereas its Sync-block
		/// counterpart above is a single unpaired field.
		/// </summary>
		public static StructASyncNXPG2XEASAlarmASync DataASyncNXPG2XEASAlarmASync;
		
		public static StructASyncNXPG2XEASAlarmSync DataASyncNXPG2XEASAlarmSync;

		public static StructSyncWriteEPCSpecific DataSyncWriteEPCSpecific;

		/// <summary>
		/// The device serial number and device type number are stored in two separate slots.
		/// </summary>
		public static StructGetDeviceSerialNumber DataGetDeviceSerialNumber;

		public static StructGetDeviceTypeNumber DataGetDeviceTypeNumber;

		public static StructGetIOCardExtendedInfo DataGetIOCardExtendedInfo;

		public static StructGetLEDMode DataGetLEDMode;

		public static StructSetLEDMode DataSetLEDMode;

		/// <summary>
		/// Four slots share the EVSANEX prefix: port initialisation, port info, LED and software
		/// version. Each has its own type.
		/// </summary>
		public static StructEVSANEXInitializePort DataEVSANEXInitializePort;

		public static StructEVSANEXGetPortInfo DataEVSANEXGetPortInfo;

		public static StructEVSANEXSetLED DataEVSANEXSetLED;

		public static StructEVSANEXGetSwVersion DataEVSANEXGetSwVersion;

		/// <summary>
		/// DirectBulkGetEPCs is kept apart from the GetEPCs slots in both the Sync and ASync
		/// sections, so it holds its own data.
		/// </summary>
		public static StructDirectBulkGetEPCs DataDirectBulkGetEPCs;

		/// <summary>
		/// SetConfigPassword and EnterConfigPassword use different verbs and different types, so
		/// they are two slots rather than a Get and Set pair.
		/// </summary>
		public static StructSetConfigPassword DataSetConfigPassword;

		public static StructEnterConfigPassword DataEnterConfigPassword;

		/// <summary>
		/// Authenticate, Untraceable and ReadBuffer each place all four forms together: Sync Any,
		/// Sync Specific, ASync Sync and ASync ASync. This differs from the older commands, whose
		/// forms are split between sections.
		/// </summary>
		public static StructSyncAuthenticateAny DataSyncAuthenticateAny;

		public static StructSyncAuthenticateSpecific DataSyncAuthenticateSpecific;

		public static StructASyncAuthenticateAnySync DataASyncAuthenticateAnySync;

		public static StructASyncAuthenticateAnyASync DataASyncAuthenticateAnyASync;

		public static StructSyncUntraceableAny DataSyncUntraceableAny;

		public static StructSyncUntraceableSpecific DataSyncUntraceableSpecific;

		public static StructASyncUntraceableAnySync DataASyncUntraceableAnySync;

		public static StructASyncUntraceableAnyASync DataASyncUntraceableAnyASync;

		public static StructSyncReadBufferAny DataSyncReadBufferAny;

		public static StructSyncReadBufferSpecific DataSyncReadBufferSpecific;

		public static StructASyncReadBufferAnySync DataASyncReadBufferAnySync;

		public static StructASyncReadBufferAnyASync DataASyncReadBufferAnyASync;

		/// <summary>
		/// Eight HSM slots close the command section, each with its own type, covering encrypt,
		/// decrypt, random data, challenge, authenticate and three key or certificate setters.
		/// </summary>
		public static StructHSMEncrypt DataHSMEncrypt;

		public static StructHSMDecrypt DataHSMDecrypt;

		public static StructHSMGetRandomData DataHSMGetRandomData;

		public static StructHSMGetChallenge DataHSMGetChallenge;

		public static StructHSMAuthenticate DataHSMAuthenticate;

		public static StructHSMSetPublicCertificate DataHSMSetPublicCertificate;

		public static StructHSMSetWrappingKey DataHSMSetWrappingKey;

		public static StructHSMSetAESKey DataHSMSetAESKey;

		/////////////////////////
		// RemoteApi Callbacks //
		/////////////////////////

		public static AppDelegate RRU4ConfiguratorGetLinuxVersion;

		/// <summary>
		/// Every callback field below has the same type, AppDelegate, so the compiler cannot catch
		/// a handler stored in the wrong slot. The field name is the only thing that ties a slot to
		/// its operation, and a slot no one has assigned still holds AppDelegate's default value.
		/// </summary>
		public static AppDelegate RRU4ConfiguratorGetKernelVersion;

		public static AppDelegate RRU4ConfiguratorGetConfig;

		public static AppDelegate RRU4ConfiguratorSetConfig;

		public static AppDelegate RRU4ConfiguratorGetPassword;

		public static AppDelegate RRU4ConfiguratorSetPassword;

		public static AppDelegate RRU4ConfiguratorStartFTPServer;

		public static AppDelegate RRU4ConfiguratorStopFTPServer;

		/// <summary>
		/// Each name prefix among the callbacks includes a GetVersion slot, and this is the one for
		/// the RRU4Configurator group.
		/// </summary>
		public static AppDelegate RRU4ConfiguratorGetVersion;

		public static AppDelegate RRU4ConfiguratorGetAllApps;

		public static AppDelegate RRU4ConfiguratorInstallApp;

		public static AppDelegate RRU4ConfiguratorUninstallApp;

		public static AppDelegate RRU4ConfiguratorStartApp;

		public static AppDelegate RRU4ConfiguratorStopApp;

		public static AppDelegate RRU4ConfiguratorGetAutoStartApp;

		public static AppDelegate RRU4ConfiguratorSetAutoStartApp;

		public static AppDelegate RRU4ConfiguratorIsAppAlive;

		/// <summary>
		/// These three configurator firmware slots use the same Prepare, TransmitData and Flash
		/// names as the Struct command slots above. They are separate fields of a different type,
		/// so assigning one set leaves the other unchanged.
		/// </summary>
		public static AppDelegate RRU4ConfiguratorFirmwareUpdatePrepare;

		public static AppDelegate RRU4ConfiguratorFirmwareUpdateTransmitData;

		public static AppDelegate RRU4ConfiguratorFirmwareUpdateFlash;

		public static AppDelegate RRU4ConfiguratorReboot;

		public static AppDelegate RRU4ConfiguratorGetSecureConnectionStatus;

		public static AppDelegate RRU4ConfiguratorSetSecureConnectionStatus;

		public static AppDelegate RRU4ConfiguratorGetTime;

		public static AppDelegate RRU4ConfiguratorSetTime;

		public static AppDelegate RRU4ConfiguratorSetTimeViaNTP;

		public static AppDelegate RRU4ConfiguratorGetNTPServer;

		public static AppDelegate RRU4ConfiguratorSetNTPServer;

		public static AppDelegate RRU4ConfiguratorGetNTPInterval;

		public static AppDelegate RRU4ConfiguratorSetNTPInterval;

		public static AppDelegate RRU4ConfiguratorGetUptime;

		public static AppDelegate RRU4ConfiguratorGetTemperature;

		public static AppDelegate RRU4ConfiguratorGetDNSServer;

		public static AppDelegate RRU4ConfiguratorSetDNSServer;

		public static AppDelegate RRU4ConfiguratorGetLinuxStatus;

		/// <summary>
		/// InstallApp repeats the Prepare, TransmitData and Flash naming as three separate slots.
		/// </summary>
		public static AppDelegate RRU4ConfiguratorInstallAppPrepare;

		public static AppDelegate RRU4ConfiguratorInstallAppTransmitData;

		public static AppDelegate RRU4ConfiguratorInstallAppFlash;

		public static AppDelegate RRU4ConfiguratorGetInterfaceStatus;

		public static AppDelegate RRU4ConfiguratorSetInterfaceStatus;

		/// <summary>
		/// The GSM firmware trio uses the same Prepare, TransmitData and Flash naming, again as
		/// three independent fields.
		/// </summary>
		public static AppDelegate RRU4ConfiguratorGSMFirmwareUpdatePrepare;

		public static AppDelegate RRU4ConfiguratorGSMFirmwareUpdateTransmitData;

		public static AppDelegate RRU4ConfiguratorGSMFirmwareUpdateFlash;

		public static AppDelegate RRU4ConfiguratorGSMGetRadioBands;

		public static AppDelegate RRU4ConfiguratorGSMSetRadioBands;

		public static AppDelegate RRU4ConfiguratorGetDisabledUARTPort;

		public static AppDelegate RRU4ConfiguratorSetDisabledUARTPort;

		/// <summary>
		/// Callback slots from here on are grouped by a shared name prefix, one group after
		/// another.
		/// </summary>
		public static AppDelegate AccessManagerSQLVersion;

		public static AppDelegate AccessManagerSQLTableCommand;

		public static AppDelegate AccessManagerBackupDB;

		public static AppDelegate AccessManagerRestoreDB;

		/// <summary>
		/// The "Old" license key slots are distinct fields from the GetLicenseKey and SetLicenseKey
		/// slots later in this group. Assigning one pair does not fill the other.
		/// </summary>
		public static AppDelegate AccessManagerGetLicenseKeyOld;

		public static AppDelegate AccessManagerSetLicenseKeyOld;

		public static AppDelegate AccessManagerGetVersion;

		public static AppDelegate AccessManagerGetLogByDateTime;

		public static AppDelegate AccessManagerDeleteLogByDateTime;

		public static AppDelegate AccessManagerGetLogEnabled;

		public static AppDelegate AccessManagerSetLogEnabled;

		public static AppDelegate AccessManagerGetLogDelay;

		public static AppDelegate AccessManagerSetLogDelay;

		public static AppDelegate AccessManagerGetLogDelayMode;

		public static AppDelegate AccessManagerSetLogDelayMode;

		public static AppDelegate AccessManagerGetHeartbeat;

		public static AppDelegate AccessManagerSetHeartbeat;

		/// <summary>
		/// Five prefix groups share a hardware-key and license-key quartet: GetHardwareKey,
		/// GetLicenseKey, SetLicenseKey and ReleaseLicenseKey. This is the AccessManager group's
		/// copy, and each copy is a separate field.
		/// </summary>
		public static AppDelegate AccessManagerGetHardwareKey;

		public static AppDelegate AccessManagerGetLicenseKey;

		public static AppDelegate AccessManagerSetLicenseKey;

		public static AppDelegate AccessManagerReleaseLicenseKey;

		public static AppDelegate TorvozoEthernetGetVersion;

		public static AppDelegate TorvozoEthernetGetConfig;

		public static AppDelegate TorvozoEthernetSetConfig;

		/// <summary>
		/// This prefix group's copy of the hardware-key and license-key quartet is independent of
		/// the AccessManager copy above.
		/// </summary>
		public static AppDelegate TorvozoEthernetGetHardwareKey;

		public static AppDelegate TorvozoEthernetGetLicenseKey;

		public static AppDelegate TorvozoEthernetSetLicenseKey;

		public static AppDelegate TorvozoEthernetReleaseLicenseKey;

		public static AppDelegate TagBlowerGetVersion;

		public static AppDelegate TagBlowerGetPort;

		public static AppDelegate TagBlowerSetPort;

		/// <summary>
		/// GetMagicWords has no matching Set slot, while datagrams have both a Get and a Set slot.
		/// </summary>
		public static AppDelegate TagBlowerGetMagicWords;

		public static AppDelegate TagBlowerGetDatagrams;

		public static AppDelegate TagBlowerSetDatagrams;

		public static AppDelegate TagBlowerGetStatus;

		/// <summary>
		/// This is the third copy of the hardware-key and license-key quartet, kept in its own four
		/// fields.
		/// </summary>
		public static AppDelegate TagBlowerGetHardwareKey;

		public static AppDelegate TagBlowerGetLicenseKey;

		public static AppDelegate TagBlowerSetLicenseKey;

		public static AppDelegate TagBlowerReleaseLicenseKey;

		public static AppDelegate ProfinetIOGetVersion;

		public static AppDelegate ProfinetIOGetStackStatus;

		/// <summary>
		/// This is the fourth copy of the quartet, following the version and stack-status slots of
		/// this prefix.
		/// </summary>
		public static AppDelegate ProfinetIOGetHardwareKey;

		public static AppDelegate ProfinetIOGetLicenseKey;

		public static AppDelegate ProfinetIOSetLicenseKey;

		public static AppDelegate ProfinetIOReleaseLicenseKey;

		public static AppDelegate SJ5511GetVersion;

		/// <summary>
		/// This is the fifth and last copy of the quartet, following this prefix's GetVersion slot.
		/// </summary>
		public static AppDelegate SJ5511GetHardwareKey;

		public static AppDelegate SJ5511GetLicenseKey;

		public static AppDelegate SJ5511SetLicenseKey;

		public static AppDelegate SJ5511ReleaseLicenseKey;

		/// <summary>
		/// The final prefix group has only a version slot and a config Get and Set pair, with no
		/// hardware-key or license-key slots.
		/// </summary>
		public static AppDelegate MoBiLEAxessGetVersion;

		public static AppDelegate MoBiLEAxessGetConfig;

		/// <summary>
		/// Last field in the class. It pairs by name with the GetConfig slot just above it, but the
		/// two are separate AppDelegate fields.
		/// </summary>
		public static AppDelegate MoBiLEAxessSetConfig;
	}
}
