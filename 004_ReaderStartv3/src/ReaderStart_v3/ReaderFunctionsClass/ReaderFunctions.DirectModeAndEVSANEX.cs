/*
 * Wraps reader commands (EVSANEX port, direct-mode inventory, tag opening, configuration password,
 * GPIO action list, LED, and synchronous permalock and read-protect operations) as awaitable calls
 * that return a ResultClass. Each method follows one sequence. It takes the command's own lock
 * within _timeout and resets the command's event. It then runs the blocking _reader call on the
 * thread pool and, only if the reader answers NOERROR, waits for the event and copies the matching
 * shared Data field into ResultData. The events and Data fields are shared static state that is
 * not assigned in these methods, so the per-command lock keeps two concurrent calls of one command
 * from resetting or reading each other's reply. Timeout is set when the lock cannot be taken or
 * the event does not arrive in time; a reader error leaves Timeout false and ResultData unassigned
 * here.
 */
using System;
using System.Threading;
    using System.Threading.Tasks;








using static RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler;

namespace ReaderFunctionsClass
{
    public static partial class ReaderFunctions
    {
        /// <summary>
        /// Sends the port initialisation for the given port and returns the reply held in
        /// DataEVSANEXInitializePort. The lock wait and the event wait each get a full _timeout, so
        /// one call can last about twice _timeout plus the duration of the reader call.
        /// </summary>
        internal static async Task<ResultClass<StructEVSANEXInitializePort>> EVSANEXInitializePortTask(byte port)
        {
            var result = new ResultClass<StructEVSANEXInitializePort>();
            // The lock is taken before the event is reset, so a second caller of this command
            // cannot clear the event while the first is still waiting on it. Failing to get the
            // lock skips the command entirely and only sets Timeout.
            if (await _evsanexInitializePortLock.WaitAsync(_timeout))
            {
                // Resetting before the command is sent keeps the wait below from being satisfied
                // by a signal left over from an earlier call. The try block ensures that an
                // exception from the reader call still releases the lock on its way to the caller.
                try { Reset(EventEVSANEXInitializePort);
                // Task.Run moves the blocking reader call off the caller's thread. Its return code
                // only says whether the command was accepted, since the reply data is read later,
                // after the event.
                result.ReaderErrorCode = await Task.Run(() => _reader.EVSANEXInitializePort(port));
                // On any other code the event is not awaited, so a rejected command returns at
                // once with ReaderErrorCode set and no ResultData.
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // The shared field is read only after the event is signalled and while the
                    // lock is still held, so no other call of this command can reset or reissue it
                    // in between.
                    if (await EventEVSANEXInitializePort.WaitAsync(_timeout))
                        result.ResultData = DataEVSANEXInitializePort;
                    else
                        result.Timeout = true;
                }
                } finally { _evsanexInitializePortLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// Same sequence as EVSANEXInitializePortTask for the port query, with the reply taken from
        /// DataEVSANEXGetPortInfo.
        /// </summary>
        internal static async Task<ResultClass<StructEVSANEXGetPortInfo>> EVSANEXGetPortInfoTask(byte port)
        {
            var result = new ResultClass<StructEVSANEXGetPortInfo>();
            if (await _evsanexGetPortInfoLock.WaitAsync(_timeout))
            {
                try { Reset(EventEVSANEXGetPortInfo);
                result.ReaderErrorCode = await Task.Run(() => _reader.EVSANEXGetPortInfo(port));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventEVSANEXGetPortInfo.WaitAsync(_timeout))
                        result.ResultData = DataEVSANEXGetPortInfo;
                    else
                        result.Timeout = true;
                }
                } finally { _evsanexGetPortInfoLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// Forwards port, led and time unchanged to the reader. No range check happens here, so bad
        /// values surface only as a non-NOERROR ReaderErrorCode.
        /// </summary>
        internal static async Task<ResultClass<StructEVSANEXSetLED>> EVSANEXSetLEDTask(byte port, byte led, ushort time)
        {
            var result = new ResultClass<StructEVSANEXSetLED>();
            if (await _evsanexSetLEDLock.WaitAsync(_timeout))
            {
                try { Reset(EventEVSANEXSetLED);
                result.ReaderErrorCode = await Task.Run(() => _reader.EVSANEXSetLED(port, led, time));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventEVSANEXSetLED.WaitAsync(_timeout))
                        result.ResultData = DataEVSANEXSetLED;
                    else
                        result.Timeout = true;
                }
                } finally { _evsanexSetLEDLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// Takes no arguments but still holds its own lock, because the reply travels through the
        /// shared EventEVSANEXGetSwVersion and DataEVSANEXGetSwVersion pair.
        /// </summary>
        internal static async Task<ResultClass<StructEVSANEXGetSwVersion>> EVSANEXGetSwVersionTask()
        {
            var result = new ResultClass<StructEVSANEXGetSwVersion>();
            if (await _evsanexGetSwVersionLock.WaitAsync(_timeout))
            {
                try { Reset(EventEVSANEXGetSwVersion);
                result.ReaderErrorCode = await Task.Run(() => _reader.EVSANEXGetSwVersion());
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventEVSANEXGetSwVersion.WaitAsync(_timeout))
                        result.ResultData = DataEVSANEXGetSwVersion;
                    else
                        result.Timeout = true;
                }
                } finally { _evsanexGetSwVersionLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// Completes when EventStartInventory is signalled, returning DataStartInventory. The lock
        /// stops a second StartInventoryTask from resetting that event mid-wait.
        /// </summary>
        internal static async Task<ResultClass<StructStartInventory>> StartInventoryTask()
        {
            var result = new ResultClass<StructStartInventory>();
            if (await _startInventoryLock.WaitAsync(_timeout))
            {
                try { Reset(EventStartInventory);
                result.ReaderErrorCode = await Task.Run(() => _reader.StartInventory());
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventStartInventory.WaitAsync(_timeout))
                        result.ResultData = DataStartInventory;
                    else
                        result.Timeout = true;
                }
                } finally { _startInventoryLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// The tag object is captured by the lambda and handed as is to the reader on the
        /// thread-pool thread.
        /// </summary>
        internal static async Task<ResultClass<StructOpenSpecificTag>> OpenSpecificTagTask(RRU4DotNet.CEPC tag)
        {
            var result = new ResultClass<StructOpenSpecificTag>();
            if (await _openSpecificTagLock.WaitAsync(_timeout))
            {
                try { Reset(EventOpenSpecificTag);
                result.ReaderErrorCode = await Task.Run(() => _reader.OpenSpecificTag(tag));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventOpenSpecificTag.WaitAsync(_timeout))
                        result.ResultData = DataOpenSpecificTag;
                    else
                        result.Timeout = true;
                }
                } finally { _openSpecificTagLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// The flag byte is passed through without checks; the reply comes from
        /// DataOpenNoninventoriedTag.
        /// </summary>
        internal static async Task<ResultClass<StructOpenNoninventoriedTag>> OpenNoninventoriedTagTask(byte flag)
        {
            var result = new ResultClass<StructOpenNoninventoriedTag>();
            if (await _openNoninventoriedTagLock.WaitAsync(_timeout))
            {
                try { Reset(EventOpenNoninventoriedTag);
                result.ReaderErrorCode = await Task.Run(() => _reader.OpenNoninventoriedTag(flag));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventOpenNoninventoriedTag.WaitAsync(_timeout))
                        result.ResultData = DataOpenNoninventoriedTag;
                    else
                        result.Timeout = true;
                }
                } finally { _openNoninventoriedTagLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// The only method here whose waits grow with an argument. Both the lock wait and the event
        /// wait use timeToRead + _timeout. With timeToRead 2000 and _timeout 1000, each wait allows
        /// 3000 in _timeout's units, so a worst-case call can take about 6000.
        /// </summary>
        internal static async Task<ResultClass<StructDirectBulkGetEPCs>> DirectBulkGetEPCsTask(ushort timeToRead)
        {
            var result = new ResultClass<StructDirectBulkGetEPCs>();
            // A caller queued behind a running bulk read gets the longer allowance too, so it is
            // not reported as Timeout merely because the earlier read used its full timeToRead.
            if (await _directBulkGetEPCsLock.WaitAsync(timeToRead + _timeout))
            {
                try { Reset(EventDirectBulkGetEPCs);
                result.ReaderErrorCode = await Task.Run(() => _reader.DirectBulkGetEPCs(timeToRead));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // Uses the same stretched limit as the lock wait, so a reply arriving close to
                    // timeToRead after the command is still accepted.
                    if (await EventDirectBulkGetEPCs.WaitAsync(timeToRead + _timeout))
                        result.ResultData = DataDirectBulkGetEPCs;
                    else
                        result.Timeout = true;
                }
                } finally { _directBulkGetEPCsLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// The current and new password strings go to the reader unchanged; this method does not
        /// check them for null or length.
        /// </summary>
        internal static async Task<ResultClass<StructSetConfigPassword>> SetConfigPasswordTask(string password,
            string newPassword)
        {
            var result = new ResultClass<StructSetConfigPassword>();
            if (await _setConfigPasswordLock.WaitAsync(_timeout))
            {
                try { Reset(EventSetConfigPassword);
                result.ReaderErrorCode = await Task.Run(() => _reader.SetConfigPassword(password, newPassword));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventSetConfigPassword.WaitAsync(_timeout))
                        result.ResultData = DataSetConfigPassword;
                    else
                        result.Timeout = true;
                }
                } finally { _setConfigPasswordLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// Same sequence for entering the configuration password, with the reply taken from
        /// DataEnterConfigPassword.
        /// </summary>
        internal static async Task<ResultClass<StructEnterConfigPassword>> EnterConfigPasswordTask(string password)
        {
            var result = new ResultClass<StructEnterConfigPassword>();
            if (await _enterConfigPasswordLock.WaitAsync(_timeout))
            {
                try { Reset(EventEnterConfigPassword);
                result.ReaderErrorCode = await Task.Run(() => _reader.EnterConfigPassword(password));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventEnterConfigPassword.WaitAsync(_timeout))
                        result.ResultData = DataEnterConfigPassword;
                    else
                        result.Timeout = true;
                }
                } finally { _enterConfigPasswordLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// Unlike the other methods, the result is built from the shared data with its Actions
        /// array replaced before it is returned.
        /// </summary>
        internal static async Task<ResultClass<StructGPIOGetActionlist>> GPIOGetActionlistTask(byte actionlist)
        {
            var result = new ResultClass<StructGPIOGetActionlist>();
            if (await _gpioGetActionlistLock.WaitAsync(_timeout))
            {
                try { Reset(EventGPIOGetActionlist);
                result.ReaderErrorCode = await Task.Run(() => _reader.GPIOGetActionlist(actionlist));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventGPIOGetActionlist.WaitAsync(_timeout))
                    {
                        // Actions is set to what CopyArray returns for the shared array, instead
                        // of being handed over as read. The returned result therefore does not
                        // keep the array reference stored in DataGPIOGetActionlist.
                        var gpioGetActions = DataGPIOGetActionlist; gpioGetActions.Actions = CopyArray(DataGPIOGetActionlist.Actions);
                        result.ResultData = gpioGetActions;
                    }
                    else
                        result.Timeout = true;
                }
                } finally { _gpioGetActionlistLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// actions is captured by reference and given to the reader without copying or validation,
        /// so changes the caller makes before the thread-pool call runs would reach the reader.
        /// </summary>
        internal static async Task<ResultClass<StructGPIOSetActionlist>> GPIOSetActionlistTask(byte actionlist, byte[][] actions)
        {
            var result = new ResultClass<StructGPIOSetActionlist>();
            if (await _gpioSetActionlistLock.WaitAsync(_timeout))
            {
                try { Reset(EventGPIOSetActionlist);
                result.ReaderErrorCode = await Task.Run(() => _reader.GPIOSetActionlist(actionlist, actions));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventGPIOSetActionlist.WaitAsync(_timeout))
                        result.ResultData = DataGPIOSetActionlist;
                    else
                        result.Timeout = true;
                }
                } finally { _gpioSetActionlistLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// Uses its own lock, event and Data field rather than those of EVSANEXSetLEDTask, so waits
        /// here are not tied to that method's reply.
        /// </summary>
        internal static async Task<ResultClass<StructSetLED>> SetLEDTask(byte ledNumber, ushort duration)
        {
            var result = new ResultClass<StructSetLED>();
            if (await _setLEDLock.WaitAsync(_timeout))
            {
                try { Reset(EventSetLED);
                result.ReaderErrorCode = await Task.Run(() => _reader.SetLED(ledNumber, duration));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventSetLED.WaitAsync(_timeout))
                        result.ResultData = DataSetLED;
                    else
                        result.Timeout = true;
                }
                } finally { _setLEDLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// Passes password, readLock, memory bank, block pointer and mask straight to the reader.
        /// mask is captured by reference, like actions in GPIOSetActionlistTask.
        /// </summary>
        internal static async Task<ResultClass<StructSyncBlockPermalockAny>> SyncBlockPermalockAnyTask(uint password,
            byte readLock, RRU4DotNet.tTagMemoryBank memoryBank, uint blockPointer, ushort[] mask)
        {
            var result = new ResultClass<StructSyncBlockPermalockAny>();
            if (await _syncBlockPermalockAnyLock.WaitAsync(_timeout))
            {
                try { Reset(EventSyncBlockPermalockAny);
                result.ReaderErrorCode = await Task.Run(() => _reader.SyncBlockPermalockAny(password, readLock, memoryBank, blockPointer, mask));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventSyncBlockPermalockAny.WaitAsync(_timeout))
                        result.ResultData = DataSyncBlockPermalockAny;
                    else
                        result.Timeout = true;
                }
                } finally { _syncBlockPermalockAnyLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// Same as SyncBlockPermalockAnyTask with the target EPC added as the first reader
        /// argument, under a separately named lock and event.
        /// </summary>
        internal static async Task<ResultClass<StructSyncBlockPermalockSpecific>> SyncBlockPermalockSpecificTask(
            RRU4DotNet.CEPC epc, uint password, byte readLock, RRU4DotNet.tTagMemoryBank memoryBank, uint blockPointer,
            ushort[] mask)
        {
            var result = new ResultClass<StructSyncBlockPermalockSpecific>();
            if (await _syncBlockPermalockSpecificLock.WaitAsync(_timeout))
            {
                try { Reset(EventSyncBlockPermalockSpecific);
                result.ReaderErrorCode = await Task.Run(() => _reader.SyncBlockPermalockSpecific(epc, password, readLock, memoryBank, blockPointer, mask));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventSyncBlockPermalockSpecific.WaitAsync(_timeout))
                        result.ResultData = DataSyncBlockPermalockSpecific;
                    else
                        result.Timeout = true;
                }
                } finally { _syncBlockPermalockSpecificLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// Waits for the reply to the password-only read-protect reset; the uint password is passed
        /// through unchanged.
        /// </summary>
        internal static async Task<ResultClass<StructSyncNXPG2XResetReadProtectAny>> SyncNXPG2XResetReadProtectAnyTask(
            uint password)
        {
            var result = new ResultClass<StructSyncNXPG2XResetReadProtectAny>();
            if (await _syncNXPG2XResetReadProtectAnyLock.WaitAsync(_timeout))
            {
                try { Reset(EventSyncNXPG2XResetReadProtectAny);
                result.ReaderErrorCode = await Task.Run(() => _reader.SyncNXPG2XResetReadProtectAny(password));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventSyncNXPG2XResetReadProtectAny.WaitAsync(_timeout))
                        result.ResultData = DataSyncNXPG2XResetReadProtectAny;
                    else
                        result.Timeout = true;
                }
                } finally { _syncNXPG2XResetReadProtectAnyLock.Release(); }
            }
            else
                result.Timeout = true;
            return result;
        }

        /// <summary>
        /// EPC-targeted variant of SyncNXPG2XResetReadProtectAnyTask, with its own lock name, event
        /// and Data field.
        /// </summary>
        internal static async Task<ResultClass<StructSyncNXPG2XResetReadProtectSpecific>> SyncNXPG2XResetReadProtectSpecificTask(RRU4DotNet.CEPC epc, uint password)
        {
            var result = new ResultClass<StructSyncNXPG2XResetReadProtectSpecific>();
            if (await _syncNXPG2XResetReadProtectSpecificLock.WaitAsync(_timeout))
            {
                try { Reset(EventSyncNXPG2XResetReadProtectSpecific);
                result.ReaderErrorCode = await Task.Run(() => _reader.SyncNXPG2XResetReadProtectSpecific(epc, password));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    if (await EventSyncNXPG2XResetReadProtectSpecific.WaitAsync(_timeout))
                        result.ResultData = DataSyncNXPG2XResetReadProtectSpecific;
                    else
                        result.Timeout = true;
                }
                } finally { _syncNXPG2XResetReadProtectSpecificLock.Release(); }
            }
            else
                result.Timeout = true;
            // When the lock wait timed out, ResultData and ReaderErrorCode keep whatever a new
            // ResultClass holds, so callers need to check Timeout before relying on either.
            return result;
        }
    }
}
