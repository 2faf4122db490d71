/*
 * Serialises calls to the RFID reader by giving each reader command its own single-entry
 * SemaphoreSlim, and defines the result containers and command-code enums those calls use. The two
 * async wrappers follow the same sequence. Each takes its command lock within _timeout, resets the
 * matching event in RRU4DotNetEventHandler, and runs the blocking _reader call on the thread pool.
 * If that call returns NOERROR, the wrapper waits again for the event and copies the handler's
 * shared static data field into a ResultClass. A wait that expires at either stage sets Timeout.
 * Each lock is released in a finally only after the shared data has been copied.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using RRU4DotNet;
using RRU4DotNetEventHandlerClass;

namespace ReaderFunctionsClass
{
    public static partial class ReaderFunctions
    {
        #region Fields

        /// <summary>
        /// Milliseconds used twice per wrapper call: once for acquiring the command lock and once
        /// for waiting on the completion event. A single call can therefore block for about 10 s
        /// plus the duration of the reader call itself.
        /// </summary>
        private static int _timeout = 5000;
        private static int _flashTimeout = 30000;

        /// <summary>
        /// Each lock starts with count 1 and has no maximum, so it acts as a mutex for one command
        /// only: different commands can run at the same time, but two callers of the same command
        /// cannot. Release must pair exactly with one successful WaitAsync, since an extra Release
        /// would raise the count to 2 and admit two callers at once.
        /// </summary>
        private static readonly SemaphoreSlim _getModeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setModeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getActiveParameterSetLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setActiveParameterSetLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _saveActiveParameterSetLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getDefaultParameterSetLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getAntennaListLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _rebootSystemLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getErrorStatusLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _clearErrorStatusLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getSwVersionLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getDeviceSerialNumberLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getDeviceTypeNumberLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getCommunicationStandardLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _readerCustomCommandLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _txGen2CommandCustomCommandLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getPortPowerLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setPortPowerLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setIOCardHwConfigLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getHwVersionLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getProfileListLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _loadFactoryDefaultsLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setProfileLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setParameterByConfigIDLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setDefaultParameterSetLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getExtendedResultFlagLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setExtendedResultFlagLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _aSyncGetEPCsSyncLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _aSyncGetRawEPCsSyncLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _aSyncGetTagRateLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _aSyncStopCommandLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getCableLossAndAntennaGainLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getPortMultiplexSequenceAndExposureTimeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getModulationTypeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getProfileLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getETSIPortChannelListLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getCarrierFollowUpTimeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getInitialQLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getSelSessionAndTargetLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setCableLossAndAntennaGainLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setPortMultiplexSequenceAndExposureTimeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setCommunicationStandardLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setETSIPortChannelListLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setCarrierFollowUpTimeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setInitialQLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setSelSessionAndTargetLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getParameterByConfigIDLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getSelectFilterDataLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setSelectFilterDataLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getSelectFilterOnOffLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setSelectFilterOnOffLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _gpioAddActionToActionlistLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _gpioClearActionlistLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _gpioAssignInputToActionlistLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _activateBuzzerLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _gpioSetOutputLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _gpioGetIODataLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getAntennaModeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setAntennaModeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _carrierOnOffLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setFrequencyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setAntennaLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _en302208TestmodulationOnOffLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _randomModulationOnOffLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getNoiseValueLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getETSILBTReferenceNoiseValueLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _measureTxPowerLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _measureRxPowerLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _measureVSWRLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getTemperatureLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getTimeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getUptimeInMillisecondsLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getUptimeInSecondsLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setTimeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getLicenseKeyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setLicenseKeyLock = new SemaphoreSlim(1);        
        private static readonly SemaphoreSlim _getIOCardExtendedInfoLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getIOCardHwConfigLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _firmwareUpdatePrepareLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _firmwareUpdateTransmitDataLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _firmwareUpdateFlashLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncGetEPCsLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncRSSILEDBarSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncAuthenticateSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncAuthenticateAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncUntraceableSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncReadDataAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncReadDataSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncReadDataUntilEndOfBankSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncMultiReadDataSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncReadAndAuthenticateSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncWriteDataSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncReadAfterWriteAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncReadAfterWriteSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncWriteEPCToSingleTagLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncWriteEPCSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _txGen2CommandBlockWriteLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _txGen2CommandWriteLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _txGen2CommandReqRNLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _txGen2CommandReadLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncReadDataUntilEndOfBankAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncMultiReadDataAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncReadAndAuthenticateAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _getLEDModeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setLEDModeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _aSyncReadDataUntilEndOfBankAnySyncLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _aSyncMultiReadDataAnySyncLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _aSyncReadAndAuthenticateAnySyncLock = new SemaphoreSlim(1);

        /// <summary>
        /// One semaphore per member of EnumIPCClients (seven of each), each created with the same
        /// initial count of 1 as the command locks above.
        /// </summary>
        private static readonly SemaphoreSlim _accessManagerSemaphoreSlim = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _torvozoEthernetSemaphoreSlim = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _tagBlowerSemaphoreSlim = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _profinetIOSemaphoreSlim = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _sj5511SemaphoreSlim = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _moBiLEAxessSemaphoreSlim = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _rru4ConfiguratorSemaphoreSlim = new SemaphoreSlim(1);

        private static readonly SemaphoreSlim _evsanexInitializePortLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _evsanexGetPortInfoLock = new SemaphoreSlim(1);

        private static readonly SemaphoreSlim _evsanexSetLEDLock = new SemaphoreSlim(1);

        private static readonly SemaphoreSlim _evsanexGetSwVersionLock = new SemaphoreSlim(1);

        private static readonly SemaphoreSlim _startInventoryLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _openSpecificTagLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _openNoninventoriedTagLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _directBulkGetEPCsLock = new SemaphoreSlim(1);

        private static readonly SemaphoreSlim _setConfigPasswordLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _enterConfigPasswordLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _gpioGetActionlistLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _gpioSetActionlistLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _setLEDLock = new SemaphoreSlim(1);


        private static readonly SemaphoreSlim _syncBlockPermalockAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncBlockPermalockSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncNXPG2XResetReadProtectAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncNXPG2XResetReadProtectSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncNXPG2XReadProtectAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncNXPG2XReadProtectSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncKillAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncKillSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncLockAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncLockSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncWriteMaskedDataAnyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncWriteMaskedDataSpecificLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _syncWriteDataAnyLock = new SemaphoreSlim(1);

        private static readonly SemaphoreSlim _hsmEncryptLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _hsmDecryptLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _hsmGetRandomDataLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _hsmGetChallengeLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _hsmAuthenticateLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _hsmSetPublicCertificateLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _hsmSetWrappingKeyLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim _hsmSetAESKeyLock = new SemaphoreSlim(1);

        private static readonly SemaphoreSlim _txGen2CommandSelectLock = new SemaphoreSlim(1);

        #endregion

        #region Methods

        #region AsyncMethods

        #region MiscMethods

        /// <summary>
        /// Sends an HSM AES-key command and returns the reader's error code, a timeout flag and the
        /// handler's reply data. ResultData is filled only when the command returns NOERROR and the
        /// completion event arrives within _timeout. Otherwise it stays at the default value of the
        /// struct.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructHSMSetAESKey>> HSMSetAESKeyTask(byte keyIndex, byte[] aesKey, byte[] iv, tHSMWrappingAlgorithm hsmWrappingAlgorithm)
        {
            var rc = new ResultClass<RRU4DotNetEventHandler.StructHSMSetAESKey>();
            // If the lock is not obtained within 5000 ms, the method skips the command entirely.
            // It returns Timeout true with ReaderErrorCode still at the constructor default
            // COMMUNICATIONERROR.
            var success = await _hsmSetAESKeyLock.WaitAsync(_timeout);
            if (success)
            {
                // The event is reset before the command is issued. Without this, a completion left
                // over from an earlier call could satisfy the wait below at once and return stale
                // DataHSMSetAESKey.
                try { RRU4DotNetEventHandler.EventHSMSetAESKey.Reset();
                // Task.Run moves the synchronous reader call onto the thread pool, so the awaiting
                // caller's thread is not blocked while the device responds.
                rc.ReaderErrorCode = await Task.Run((() =>
                {
                    var ec = _reader.HSMSetAESKey(keyIndex, aesKey, iv, hsmWrappingAlgorithm);

                    return ec;
                }));
                // An error code other than NOERROR means no reply event is expected. The method
                // returns that code with Timeout false and no data.
                if (rc.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // The same success variable is reused for this second, independent wait. Its
                    // result now reflects only the event, not the lock.
                    success = await RRU4DotNetEventHandler.EventHSMSetAESKey.WaitAsync(_timeout);
                    if (success)
                    {
                        // The shared static field is read while this command's lock is still held.
                        // Another HSMSetAESKeyTask call therefore cannot issue a command and
                        // overwrite the field before it is copied.
                        rc.ResultData = RRU4DotNetEventHandler.DataHSMSetAESKey;
                    }
                    else
                    {
                        // This case yields ReaderErrorCode NOERROR together with Timeout true. The
                        // command was accepted but no reply arrived, so callers must test Timeout
                        // as well as the error code.
                        rc.Timeout = true;
                    }
                }

                } finally { _hsmSetAESKeyLock.Release(); }
            }
            else
            {
                // Reached only when the lock wait failed, so the reader was never contacted.
                rc.Timeout = true;
            }
            return rc;
        }

        #endregion

        #region Regular_TX_GEN_2_Command_Methods

        /// <summary>
        /// Issues a Gen2 Select with the given target, action, memory bank, bit pointer and mask.
        /// It uses the same lock, reset, run, event-wait and copy sequence as HSMSetAESKeyTask,
        /// with its own lock, event and data field.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructTxGen2CommandSelect>> TxGen2CommandSelectTask(byte target, byte action, tTagMemoryBank tagMemoryBank, uint pointer, byte maskBitLength, byte[] mask)
        {
            var rc = new ResultClass<RRU4DotNetEventHandler.StructTxGen2CommandSelect>();
            var success = await _txGen2CommandSelectLock.WaitAsync(_timeout);
            if (success)
            {
                // The reset keeps an earlier Select completion from ending the wait below early.
                try { RRU4DotNetEventHandler.EventTxGen2CommandSelect.Reset();
                rc.ReaderErrorCode = await Task.Run((() =>
                {
                    var ec = _reader.TxGen2CommandSelect(target, action, tagMemoryBank, pointer, maskBitLength, mask);

                    return ec;
                }));
                if (rc.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // Reached only when the reader accepted the Select; the wait is limited to
                    // 5000 ms.
                    success = await RRU4DotNetEventHandler.EventTxGen2CommandSelect.WaitAsync(_timeout);
                    if (success)
                    {
                        // Copied before the finally releases the lock, for the same reason as in
                        // HSMSetAESKeyTask.
                        rc.ResultData = RRU4DotNetEventHandler.DataTxGen2CommandSelect;
                    }
                    else
                    {
                        rc.Timeout = true;
                    }
                }

                } finally { _txGen2CommandSelectLock.Release(); }
            }
            else
            {
                // The lock was not obtained in time, so ReaderErrorCode keeps its
                // COMMUNICATIONERROR default.
                rc.Timeout = true;
            }
            return rc;
        }

        #endregion

        #endregion

        #region HelperMethods

        /// <summary>
        /// Drains a semaphore to count 0 by taking one unit per loop pass, so the next WaitAsync
        /// blocks until a new Release arrives. For example, a count of 2 leads to two Wait calls
        /// and ends at 0. A count of 0 returns immediately without waiting. Wait cannot block here,
        /// because each call follows a check that the count is above 0.
        /// </summary>
        private static void Reset(this SemaphoreSlim semaphoreSlim)
        {
            while (semaphoreSlim.CurrentCount > 0)
            {
                semaphoreSlim.Wait();
            }
        }

        #endregion

        #endregion

        #region Enums

        /// <summary>
        /// Command codes for the AccessManager IPC client. Basic commands run contiguously from
        /// 0x0000 to 0x0010, and the HSM group starts at 0x2000.
        /// </summary>
        public enum EnumAccessManager : ushort
        {
            // Basic
            SQLVersion = 0x0000,
            SQLTableCommand = 0x0001,
            BackupDB = 0x0002,
            RestoreDB = 0x0003,
            GetLicenseKeyOld = 0x0004,
            SetLicenseKeyOld = 0x0005,
            GetVersion = 0x0006,
            GetLogByDateTime = 0x0007,
            DeleteLogByDateTime = 0x0008,
            GetLogEnabled = 0x0009,
            SetLogEnabled = 0x000A,
            GetLogDelay = 0x000B,
            SetLogDelay = 0x000C,
            GetLogDelayMode = 0x000D,
            SetLogDelayMode = 0x000E,
            GetHeartbeat = 0x000F,
            SetHeartbeat = 0x0010,

            // HSM
            GetHardwareKey = 0x2000,
            /// <summary>
            /// The same four HSM codes, 0x2000 to 0x2003, recur in EnumProfinetIO, EnumSJ5511,
            /// EnumTorvozoEthernet and EnumTagBlower. The numeric value alone therefore does not
            /// identify the client.
            /// </summary>
            GetLicenseKey = 0x2001,
            SetLicenseKey = 0x2002,
            ReleaseLicenseKey = 0x2003
        };

        /// <summary>
        /// Client identifiers. The values are not contiguous: 0x0004, 0x0007 and 0x0008 are unused,
        /// and SJ5511 sits apart at 0x0100. Code that maps these to arrays must not assume
        /// consecutive values.
        /// </summary>
        public enum EnumIPCClients : ushort
        {
            RRU4Configurator = 0x0001,
            AccessManager = 0x0002,
            TorvozoEthernet = 0x0003,
            TagBlower = 0x0005,
            ProfinetIO = 0x0006,
            MoBiLEAxess = 0x0009,
            SJ5511 = 0x0100
        }

        /// <summary>
        /// The only enum here with plain int values starting at 0 and no explicit underlying type.
        /// </summary>
        public enum EnumEVSANEXServiceCommands
        {
            PowerOff = 0,
            PowerOn = 1,
            GetPowerStateAndCurrent = 2,
            DiSEqCTxData = 3,
            DiSEqCRxData = 4,
            SetSubAntenna = 5,
            SetProperty = 6,
        }

        /// <summary>
        /// Unlike the other client enums, this one uses the default int underlying type, so its
        /// values are not ushort-sized codes.
        /// </summary>
        public enum EnumMoBiLEAxess
        {
            GetVersion = 0x00000000,
            GetConfig = 0x00000001,
            SetConfig = 0x00000002
        }

        public enum EnumProfinetIO : ushort
        {
            // Basic
            GetVersion = 0x0000,
            GetStackStatus = 0x0001,

            // HSM
            GetHardwareKey = 0x2000,
            GetLicenseKey = 0x2001,
            SetLicenseKey = 0x2002,
            ReleaseLicenseKey = 0x2003,
        };

        /// <summary>
        /// Codes for the RRU4Configurator client. The basic range has gaps at 0x0020–0x0022 and
        /// 0x0025–0x0026. GSM commands start at 0x0300 and the UART pair sits at 0x3f32–0x3f33.
        /// </summary>
        public enum EnumRRU4Configurator : ushort
        {
            //Basic
            GetLinuxVersion = 0x0000,
            GetKernelVersion = 0x0001,
            GetConfig = 0x0002,
            SetConfig = 0x0003,
            GetPassword = 0x0004,
            SetPassword = 0x0005,
            StartFTPServer = 0x0006,
            StopFTPServer = 0x0007,
            GetVersion = 0x0008,
            GetAllApps = 0x0009,
            InstallApp = 0x000A,
            UninstallApp = 0x000B,
            StartApp = 0x000C,
            StopApp = 0x000D,
            GetAutoStartApp = 0x000E,
            SetAutoStartApp = 0x000F,
            IsAppAlive = 0x0010,
            FirmwareUpdatePrepare = 0x0011,
            FirmwareUpdateTransmitData = 0x0012,
            FirmwareUpdateFlash = 0x0013,
            Reboot = 0x0014,
            GetSecureConnectionStatus = 0x0015,
            SetSecureConnectionStatus = 0x0016,
            GetTime = 0x0017,
            SetTime = 0x0018,
            SetTimeViaNTP = 0x0019,
            GetNTPServer = 0x001A,
            SetNTPServer = 0x001B,
            GetNTPInterval = 0x001C,
            SetNTPInterval = 0x001D,
            GetUptime = 0x001E,
            GetTemperature = 0x001F,
            GetDNSServer = 0x0023,
            SetDNSServer = 0x0024,
            /// <summary>
            /// The values 0x0027 to 0x002c follow the gap above and continue contiguously.
            /// </summary>
            GetLinuxStatus  = 0x0027,
            InstallAppPrepare  = 0x0028,
            InstallAppTransmitData = 0x0029,
            InstallAppFlash  = 0x002a,
            GetInterfaceStatus  = 0x002b,
            SetInterfaceStatus  = 0x002c,

            // GSM
            GSMFirmwareUpdatePrepare = 0x0300,
            GSMFirmwareUpdateTransmitData = 0x0301,
            GSMFirmwareUpdateFlash = 0x0302,
            GSMGetRadioBands = 0x0380,
            GSMSetRadioBands = 0x0381,
            
            // UART
            GetDisabledUARTPort = 0x3f32,
            SetDisabledUARTPort = 0x3f33,
        };

        /// <summary>
        /// This client defines only GetVersion in its basic range, plus the shared HSM block.
        /// </summary>
        public enum EnumSJ5511 : ushort
        {
            // Basic
            GetVersion = 0x0000,

            // HSM
            GetHardwareKey = 0x2000,
            GetLicenseKey = 0x2001,
            SetLicenseKey = 0x2002,
            ReleaseLicenseKey = 0x2003
        };

        /// <summary>
        /// GetConfig and SetConfig occupy 0x0001 and 0x0002 here, the same values as in
        /// EnumMoBiLEAxess, but with a ushort type.
        /// </summary>
        public enum EnumTorvozoEthernet : ushort
        {
            // Basic
            GetVersion = 0x0000,
            GetConfig = 0x0001,
            SetConfig = 0x0002,

            // HSM
            GetHardwareKey = 0x2000,
            GetLicenseKey = 0x2001,
            SetLicenseKey = 0x2002,
            ReleaseLicenseKey = 0x2003
        }

        /// <summary>
        /// Basic codes run contiguously from 0x0000 to 0x0006, followed directly by the shared HSM
        /// block at 0x2000.
        /// </summary>
        public enum EnumTagBlower : ushort
        {
            // Basic
            GetVersion = 0x0000,
            GetPort = 0x0001,
            SetPort = 0x0002,
            GetMagicWords = 0x0003,
            GetDatagrams = 0x0004,
            SetDatagrams = 0x0005,
            GetStatus = 0x0006,
            // HSM
            GetHardwareKey = 0x2000,
            GetLicenseKey = 0x2001,
            SetLicenseKey = 0x2002,
            ReleaseLicenseKey = 0x2003
        }
        #endregion

        #region Classes

        #region ResultClass
        /// <summary>
        /// Generic outcome of one reader command. Callers should check Timeout and ReaderErrorCode
        /// before trusting ResultData, which stays default(T) on any failure path.
        /// </summary>
        public class ResultClass<T>
        {
            public tReaderErrorCode ReaderErrorCode { get; set; }
            public bool Timeout { get; set; }
            public T ResultData { get; set; }
            
            public ResultClass()
            {
                // Starting from COMMUNICATIONERROR means any result that never received the
                // reader's return code reports failure rather than NOERROR, for example when the
                // lock wait expired.
                this.ReaderErrorCode = tReaderErrorCode.COMMUNICATIONERROR;
            }        
        }
        #endregion

        #region ApplicationResultClass

        /// <summary>
        /// Outcome holding a raw byte payload and a result flag. It uses the same
        /// COMMUNICATIONERROR default through a property initializer instead of a constructor.
        /// </summary>
        public class AppResultClass
        {
            public tReaderErrorCode ReaderErrorCode { get; set; } = tReaderErrorCode.COMMUNICATIONERROR;
            public bool Timeout { get; set; }
            public tResultFlag ResultFlag { get; set; }
            public byte[] ResultData { get; set; }
        };

        #endregion

        #endregion

    }
}
