/*
 * Wraps reader requests for measurements, clock, uptime, license key, I/O card data, firmware
 * update and synchronous EPC reads as awaitable tasks that each return a ResultClass. Every method
 * follows one sequence: take the operation's own lock within a timeout, reset that operation's
 * event, run the reader call on the thread pool, and, if the reader answers NOERROR, wait for the
 * event and copy the matching shared Data field into the result. The locks, events, Data fields,
 * _reader and the timeouts are static state shared across the partial class. A lock is released in
 * a finally block on every path where it was acquired, and a timed-out wait sets Timeout instead
 * of throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RRU4DotNet;
using static RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler;

namespace ReaderFunctionsClass
{
    public static partial class ReaderFunctions
    {
        /// <summary>
        /// Pattern repeated by every method below, with four outcomes. If the lock is not acquired,
        /// Timeout is true and ReaderErrorCode is never assigned. If the reader returns an error,
        /// that code is returned with no ResultData. If the event is not signaled in time, the
        /// result holds NOERROR together with Timeout true. Otherwise it holds NOERROR with
        /// ResultData set. Callers therefore have to check Timeout as well as the error code.
        /// </summary>
        internal static async Task<ResultClass<StructMeasureTxPower>> MeasureTxPowerTask()
        {
            var result = new ResultClass<StructMeasureTxPower>();

            // The per-operation lock lets only one MeasureTxPower request run at a time. This
            // keeps EventMeasureTxPower and DataMeasureTxPower from being used by two callers at
            // once. The wait is bounded by _timeout rather than open-ended.
            var success = await _measureTxPowerLock.WaitAsync(_timeout);
            if (success)
            {
                // Reset has to come before the reader call. A signal left from an earlier reply
                // would otherwise satisfy the wait below at once, and resetting after the call
                // could clear a reply that arrived quickly. The try begins here so that an
                // exception from Reset or the reader still reaches the Release in finally.
                try { Reset(EventMeasureTxPower);
                // The reader call yields only an error code; the measured data arrives later
                // through the event. Task.Run keeps the synchronous reader call off the awaiting
                // caller's thread.
                result.ReaderErrorCode = await Task.Run(() => _reader.MeasureTxPower());
                // Any code other than NOERROR skips the event wait, leaving ResultData unset and
                // Timeout false.
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // success is reused for the event wait, which has the same _timeout bound as
                    // the lock wait. A call can therefore take about twice _timeout plus the
                    // reader call's own time.
                    success = await EventMeasureTxPower.WaitAsync(_timeout);
                    if (success)
                    {
                        // The shared field is read only after the event has signaled and while
                        // this method still holds the lock.
                        result.ResultData = DataMeasureTxPower;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _measureTxPowerLock.Release(); }
            }
            else
            {
                // On this path nothing is sent to the reader and no Release happens, because the
                // lock was never held.
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Same sequence as MeasureTxPowerTask, but with a separate lock, event and Data field.
        /// This code does not stop an Rx request from overlapping a Tx request.
        /// </summary>
        internal static async Task<ResultClass<StructMeasureRxPower>> MeasureRxPowerTask()
        {
            var result = new ResultClass<StructMeasureRxPower>();

            var success = await _measureRxPowerLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventMeasureRxPower);
                result.ReaderErrorCode = await Task.Run(() => _reader.MeasureRxPower());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventMeasureRxPower.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataMeasureRxPower;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _measureRxPowerLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        /// <summary>
        /// Same sequence for VSWR, with its own lock, EventMeasureVSWR and DataMeasureVSWR.
        /// </summary>
        internal static async Task<ResultClass<StructMeasureVSWR>> MeasureVSWRTask()
        {
            var result = new ResultClass<StructMeasureVSWR>();

            var success = await _measureVSWRLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventMeasureVSWR);
                result.ReaderErrorCode = await Task.Run(() => _reader.MeasureVSWR());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventMeasureVSWR.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataMeasureVSWR;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _measureVSWRLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Same sequence for the temperature reading, guarded by _getTemperatureLock.
        /// </summary>
        internal static async Task<ResultClass<StructGetTemperature>> GetTemperatureTask()
        {
            var result = new ResultClass<StructGetTemperature>();

            var success = await _getTemperatureLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventGetTemperature);
                result.ReaderErrorCode = await Task.Run(() => _reader.GetTemperature());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventGetTemperature.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataGetTemperature;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _getTemperatureLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Reads the reader's clock through EventGetTime and DataGetTime. SetTimeTask uses a
        /// different lock, so a get and a set can be in flight together.
        /// </summary>
        internal static async Task<ResultClass<StructGetTime>> GetTimeTask()
        {
            var result = new ResultClass<StructGetTime>();

            var success = await _getTimeLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventGetTime);
                result.ReaderErrorCode = await Task.Run(() => _reader.GetTime());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventGetTime.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataGetTime;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _getTimeLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// The millisecond and second uptime requests each have their own lock, event and Data
        /// field, so neither blocks the other.
        /// </summary>
        internal static async Task<ResultClass<StructGetUptimeInMilliseconds>> GetUptimeInMillisecondsTask()
        {
            var result = new ResultClass<StructGetUptimeInMilliseconds>();

            var success = await _getUptimeInMillisecondsLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventGetUptimeInMilliseconds);
                result.ReaderErrorCode = await Task.Run(() => _reader.GetUptimeInMilliseconds());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventGetUptimeInMilliseconds.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataGetUptimeInMilliseconds;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _getUptimeInMillisecondsLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Same sequence as the millisecond variant, filled from DataGetUptimeInSeconds.
        /// </summary>
        internal static async Task<ResultClass<StructGetUptimeInSeconds>> GetUptimeInSecondsTask()
        {
            var result = new ResultClass<StructGetUptimeInSeconds>();

            var success = await _getUptimeInSecondsLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventGetUptimeInSeconds);
                result.ReaderErrorCode = await Task.Run(() => _reader.GetUptimeInSeconds());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventGetUptimeInSeconds.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataGetUptimeInSeconds;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _getUptimeInSecondsLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// time is passed to the reader unchanged, with no range check here. Even this set
        /// operation waits for EventSetTime before it counts as done, and it returns DataSetTime as
        /// ResultData.
        /// </summary>
        internal static async Task<ResultClass<StructSetTime>> SetTimeTask(int time)
        {
            var result = new ResultClass<StructSetTime>();

            var success = await _setTimeLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventSetTime);
                result.ReaderErrorCode = await Task.Run(() => _reader.SetTime(time));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventSetTime.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataSetTime;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _setTimeLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Reads the license key through EventGetLicenseKey. Its lock is separate from
        /// _setLicenseKeyLock.
        /// </summary>
        internal static async Task<ResultClass<StructGetLicenseKey>> GetLicenseKeyTask()
        {
            var result = new ResultClass<StructGetLicenseKey>();

            var success = await _getLicenseKeyLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventGetLicenseKey);
                result.ReaderErrorCode = await Task.Run(() => _reader.GetLicenseKey());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventGetLicenseKey.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataGetLicenseKey;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _getLicenseKeyLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// licenseKey is captured by the lambda and passed on unchanged. A null or empty key is not
        /// checked here.
        /// </summary>
        internal static async Task<ResultClass<StructSetLicenseKey>> SetLicenseKeyTask(string licenseKey)
        {
            var result = new ResultClass<StructSetLicenseKey>();

            var success = await _setLicenseKeyLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventSetLicenseKey);
                result.ReaderErrorCode = await Task.Run(() => _reader.SetLicenseKey(licenseKey));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventSetLicenseKey.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataSetLicenseKey;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _setLicenseKeyLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        /// <summary>
        /// cardNumber is passed to the reader unchanged. The returned data is built from the shared
        /// field, but it gets its own Data array (see below).
        /// </summary>
        internal static async Task<ResultClass<StructGetIOCardExtendedInfo>> GetIOCardExtendedInfoTask(byte cardNumber)
        {
            var result = new ResultClass<StructGetIOCardExtendedInfo>();
            // The lock wait happens before the blank line, but the flow is the same as in the
            // other methods.
            var success = await _getIOCardExtendedInfoLock.WaitAsync(_timeout);

            if (success)
            {
                try { Reset(EventGetIOCardExtendedInfo);

                result.ReaderErrorCode = await Task.Run(() => _reader.GetIOCardExtendedInfo(cardNumber));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventGetIOCardExtendedInfo.WaitAsync(_timeout);
                    if (success)
                    {
                        // Data is reassigned from CopyArray of the shared field's array instead of
                        // keeping the shared field's array. This is the only method here that
                        // treats part of its result this way.
                        var cardInfo = DataGetIOCardExtendedInfo;
                        cardInfo.Data = CopyArray(DataGetIOCardExtendedInfo.Data);
                        result.ResultData = cardInfo;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _getIOCardExtendedInfoLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// cardNumber is passed unchanged. Unlike the extended-info method, DataGetIOCardHwConfig
        /// is returned as read, with no copying.
        /// </summary>
        internal static async Task<ResultClass<StructGetIOCardHwConfig>> GetIOCardHwConfigTask(byte cardNumber)
        {
            var result = new ResultClass<StructGetIOCardHwConfig>();

            var success = await _getIOCardHwConfigLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventGetIOCardHwConfig);
                result.ReaderErrorCode = await Task.Run(() => _reader.GetIOCardHwConfig(cardNumber));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventGetIOCardHwConfig.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataGetIOCardHwConfig;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _getIOCardHwConfigLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        /// <summary>
        /// length and crc are forwarded as given; nothing here derives them from the image data.
        /// Prepare, transmit and flash each take their own lock, so this code does not enforce any
        /// order among them.
        /// </summary>
        internal static async Task<ResultClass<StructFirmwareUpdatePrepare>> FirmwareUpdatePrepareTask(UInt32 length, UInt16 crc)
        {
            var result = new ResultClass<StructFirmwareUpdatePrepare>();

            var success = await _firmwareUpdatePrepareLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventFirmwareUpdatePrepare);
                result.ReaderErrorCode = await Task.Run(() => _reader.FirmwareUpdatePrepare(length, crc));

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventFirmwareUpdatePrepare.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataFirmwareUpdatePrepare;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _firmwareUpdatePrepareLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// The lambda captures the data array reference, not its contents. A caller that changes
        /// the array before the task completes may change what the reader sends.
        /// </summary>
        internal static async Task<ResultClass<StructFirmwareUpdateTransmitData>> FirmwareUpdateTransmitDataTask(Byte[] data)
        {
            var result = new ResultClass<StructFirmwareUpdateTransmitData>();
            var success = await _firmwareUpdateTransmitDataLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventFirmwareUpdateTransmitData);
                result.ReaderErrorCode = await Task.Run(() => _reader.FirmwareUpdateTransmitData(data));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventFirmwareUpdateTransmitData.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataFirmwareUpdateTransmitData;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _firmwareUpdateTransmitDataLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }
        /// <summary>
        /// flashTimeout replaces _timeout for both waits in this method. Its default of -1 is a
        /// marker rather than a wait value, so a caller cannot request an unbounded wait by passing
        /// -1.
        /// </summary>
        internal static async Task<ResultClass<StructFirmwareUpdateFlash>> FirmwareUpdateFlashTask(int flashTimeout = -1)
        {
            var result = new ResultClass<StructFirmwareUpdateFlash>();

            if (flashTimeout == -1)//By default the flash timeout is used instead of the regular timeout
            {
                flashTimeout = _flashTimeout;
            }
            // The flash timeout also bounds the lock wait. A second flash call queued behind a
            // running one can wait as long as the flash itself may take. For example, with
            // flashTimeout left at -1 and _flashTimeout at 60000, the lock wait and the event wait
            // each allow up to 60000.
            var success = await _firmwareUpdateFlashLock.WaitAsync(flashTimeout);
            if (success)
            {
                try { Reset(EventFirmwareUpdateFlash);
                result.ReaderErrorCode = await Task.Run(() => _reader.FirmwareUpdateFlash());

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventFirmwareUpdateFlash.WaitAsync(flashTimeout);
                    if (success)
                    {
                        result.ResultData = DataFirmwareUpdateFlash;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _firmwareUpdateFlashLock.Release(); }
            }
            else { result.Timeout = true; }
            return result;
        }

        /// <summary>
        /// Shares _syncGetEPCsLock, EventSyncGetEPCs and DataSyncGetEPCs with SyncGetEPCsTask. A
        /// bulk read and a plain read therefore exclude each other and fill the same Data field.
        /// </summary>
        internal static async Task<ResultClass<StructSyncGetEPCs>> SyncBulkGetEPCsTask(UInt16 time)
        {
            var result = new ResultClass<StructSyncGetEPCs>();

            // Both waits add the requested read time to _timeout. With time 500 and _timeout 1000,
            // the method allows up to 1500 for the lock and another 1500 for the event.
            var success = await _syncGetEPCsLock.WaitAsync(time + _timeout);
            if (success)
            {
                try { Reset(EventSyncGetEPCs);
                result.ReaderErrorCode = await Task.Run(() => _reader.SyncBulkGetEPCs(time));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // Uses the same extended bound as the lock wait, because the reply is expected
                    // only after the read time has run.
                    success = await EventSyncGetEPCs.WaitAsync(time + _timeout);
                    if (success)
                    {
                        result.ResultData = DataSyncGetEPCs;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _syncGetEPCsLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Plain read using only _timeout for both waits. It can be held up by a running bulk read
        /// for as long as that read keeps the shared lock.
        /// </summary>
        internal static async Task<ResultClass<StructSyncGetEPCs>> SyncGetEPCsTask()
        {
            var result = new ResultClass<StructSyncGetEPCs>();

            var success = await _syncGetEPCsLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventSyncGetEPCs);
                result.ReaderErrorCode = await Task.Run(() => _reader.SyncGetEPCs());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventSyncGetEPCs.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataSyncGetEPCs;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _syncGetEPCsLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// epc, the LED bar control flag and port are forwarded unchanged to the reader. The reply
        /// is taken from DataSyncRSSILEDBarSpecific after EventSyncRSSILEDBarSpecific signals.
        /// </summary>
        internal static async Task<ResultClass<StructSyncRSSILEDBarSpecific>> SyncRSSILedBarSpecificTask(CEPC epc, tRSSILedBarControlFlag rssiLEDBarControlFlag, byte port)
        {
            var result = new ResultClass<StructSyncRSSILEDBarSpecific>();

            var success = await _syncRSSILEDBarSpecificLock.WaitAsync(_timeout);
            if (success)
            {
                try { Reset(EventSyncRSSILEDBarSpecific);
                result.ReaderErrorCode = await Task.Run(() => _reader.SyncRSSILedBarSpecific(epc, rssiLEDBarControlFlag, port));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    success = await EventSyncRSSILEDBarSpecific.WaitAsync(_timeout);
                    if (success)
                    {
                        result.ResultData = DataSyncRSSILEDBarSpecific;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _syncRSSILEDBarSpecificLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }
    }
}
