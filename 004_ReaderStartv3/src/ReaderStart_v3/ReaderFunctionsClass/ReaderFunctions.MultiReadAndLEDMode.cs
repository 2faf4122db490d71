/*
 * Wraps each reader call in this section in the same awaitable pattern: take that operation's own
 * lock, clear its completion event, run the call on a pool thread, and, if the reader accepts it,
 * wait for the event and copy the matching Data value into a ResultClass. The lock is held until
 * the event wait ends, so two callers of the same operation cannot clear or consume each other's
 * answer. Different operations each have their own lock and event, so they may overlap. Time
 * limits come from _timeout, and a missed lock or a missed answer sets Timeout instead of
 * throwing.
 */
using System;
using System.Threading;
using RRU4DotNet;
using static RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace ReaderFunctionsClass
{
    public static partial class ReaderFunctions
    {
        #region Task Functions
        /// <summary>
        /// Serialises TxGen2CommandRead calls and returns their answer. The lock wait and the event
        /// wait may each take up to _timeout, so a caller can wait about twice _timeout, plus the
        /// reader call itself, before getting Timeout back.
        /// </summary>
        internal static async Task<ResultClass<StructTxGen2CommandRead>> TxGen2CommandReadTask(ushort handle, tTagMemoryBank tagMemoryBank, uint pointer, byte wordCount)
        {
            var result = new ResultClass<StructTxGen2CommandRead>();
            // A false result here means another call of this same operation still held the lock
            // when _timeout ran out, and the reader is not called at all.
            if (await _txGen2CommandReadLock.WaitAsync(_timeout))
            {
                // Clearing the event before the call keeps a signal left over from an earlier,
                // timed-out call from being taken as this call's answer. Clearing it after the
                // call could wipe out a fast reply.
                try { Reset(EventTxGen2CommandRead);

                // Task.Run moves the blocking reader call off the caller's thread. An exception
                // from it passes out through the finally, which still releases the lock so later
                // calls are not locked out.
                result.ReaderErrorCode = await Task.Run(() => _reader.TxGen2CommandRead(handle, tagMemoryBank, pointer, wordCount));

                // Any other error code leaves ResultData unset and Timeout false, so callers must
                // check ReaderErrorCode before reading ResultData.
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // Only a signalled event makes the Data value this call's answer. If the wait
                    // times out, a reply may still arrive later, and the Reset at the next call of
                    // this operation clears its signal.
                    if (await EventTxGen2CommandRead.WaitAsync(_timeout))
                        result.ResultData = DataTxGen2CommandRead;
                    else
                        result.Timeout = true;
                }

                } finally { _txGen2CommandReadLock.Release(); }
            }
            else
            {
                // The lock-timeout path never enters the try, so it does not release a lock it
                // never took.
                result.Timeout = true;
            }

            // Three outcomes reach here: ResultData filled, Timeout set, or an error code other
            // than NOERROR with neither set.
            return result;
        }

        /// <summary>
        /// Same steps for SyncReadDataUntilEndOfBankAny. Its lock and event are separate from the
        /// others, so it can run while, for example, a TxGen2CommandRead call is still waiting.
        /// </summary>
        internal static async Task<ResultClass<StructSyncReadDataUntilEndOfBankAny>> SyncReadDataUntilEndOfBankAnyTask(uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount)
        {
            var result = new ResultClass<StructSyncReadDataUntilEndOfBankAny>();
            if (await _syncReadDataUntilEndOfBankAnyLock.WaitAsync(_timeout))
            {
                try { Reset(EventSyncReadDataUntilEndOfBankAny);

                result.ReaderErrorCode = await Task.Run(() => _reader.SyncReadDataUntilEndOfBankAny(password, memoryBank, pointer, wordCount));

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // The shared Data value is read right after the event fires, while the lock
                    // still keeps a second call of this operation from starting and resetting the
                    // event.
                    if (await EventSyncReadDataUntilEndOfBankAny.WaitAsync(_timeout))
                        result.ResultData = DataSyncReadDataUntilEndOfBankAny;
                    else
                        result.Timeout = true;
                }

                } finally { _syncReadDataUntilEndOfBankAnyLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Passes the multiReadDataCall array to the reader as given. It is not checked or copied
        /// here, so an empty or null array reaches the reader unchanged.
        /// </summary>
        internal static async Task<ResultClass<StructSyncMultiReadDataAny>> SyncMultiReadDataAnyTask(uint password, tMultiReadDataCall[] multiReadDataCall)
        {
            var result = new ResultClass<StructSyncMultiReadDataAny>();
            if (await _syncMultiReadDataAnyLock.WaitAsync(_timeout))
            {
                try { Reset(EventSyncMultiReadDataAny);

                result.ReaderErrorCode = await Task.Run(() => _reader.SyncMultiReadDataAny(password, multiReadDataCall));

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await EventSyncMultiReadDataAny.WaitAsync(_timeout))
                        result.ResultData = DataSyncMultiReadDataAny;
                    else
                        result.Timeout = true;
                }

                } finally { _syncMultiReadDataAnyLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Forwards messageLength and message as separate arguments. Nothing here compares
        /// messageLength with message.Length, so the reader receives both exactly as passed.
        /// </summary>
        internal static async Task<ResultClass<StructSyncReadAndAuthenticateAny>> SyncReadAndAuthenticateAnyTask(
            uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount, byte csi, ushort messageLength, byte[] message)
        {
            var result = new ResultClass<StructSyncReadAndAuthenticateAny>();
            if (await _syncReadAndAuthenticateAnyLock.WaitAsync(_timeout))
            {
                try { Reset(EventSyncReadAndAuthenticateAny);

                result.ReaderErrorCode = await Task.Run(() => _reader.SyncReadAndAuthenticateAny(password, memoryBank, pointer, wordCount,
                    csi, messageLength, message));

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await EventSyncReadAndAuthenticateAny.WaitAsync(_timeout))
                        result.ResultData = DataSyncReadAndAuthenticateAny;
                    else
                        result.Timeout = true;
                }

                } finally { _syncReadAndAuthenticateAnyLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Takes no arguments. The LED mode comes back only through the event's Data value, so on a
        /// timeout ResultData stays unset even though ReaderErrorCode is NOERROR.
        /// </summary>
        internal static async Task<ResultClass<StructGetLEDMode>> GetLEDModeTask()
        {
            var result = new ResultClass<StructGetLEDMode>();
            if (await _getLEDModeLock.WaitAsync(_timeout))
            {
                try { Reset(EventGetLEDMode);

                result.ReaderErrorCode = await Task.Run(() => _reader.GetLEDMode());

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await EventGetLEDMode.WaitAsync(_timeout))
                        result.ResultData = DataGetLEDMode;
                    else
                        result.Timeout = true;
                }

                } finally { _getLEDModeLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Even this setter waits for its event, so the task completes only after EventSetLEDMode
        /// is signalled or _timeout passes, and ResultData then holds DataSetLEDMode.
        /// </summary>
        internal static async Task<ResultClass<StructSetLEDMode>> SetLEDModeTask(tLEDMode ledMode)
        {
            var result = new ResultClass<StructSetLEDMode>();
            if (await _setLEDModeLock.WaitAsync(_timeout))
            {
                try { Reset(EventSetLEDMode);

                result.ReaderErrorCode = await Task.Run(() => _reader.SetLEDMode(ledMode));

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await EventSetLEDMode.WaitAsync(_timeout))
                        result.ResultData = DataSetLEDMode;
                    else
                        result.Timeout = true;
                }

                } finally { _setLEDModeLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// The ASync variants follow the same steps, including the event wait, so the returned task
        /// still completes only once the answer event fires or _timeout passes.
        /// </summary>
        internal static async Task<ResultClass<StructASyncReadDataUntilEndOfBankAnySync>> ASyncReadDataUntilEndOfBankAnyTask(uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount)
        {
            var result = new ResultClass<StructASyncReadDataUntilEndOfBankAnySync>();
            if (await _aSyncReadDataUntilEndOfBankAnySyncLock.WaitAsync(_timeout))
            {
                try { Reset(EventASyncReadDataUntilEndOfBankAnySync);

                result.ReaderErrorCode = await Task.Run(() => _reader.ASyncReadDataUntilEndOfBankAny(password, memoryBank, pointer, wordCount));

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await EventASyncReadDataUntilEndOfBankAnySync.WaitAsync(_timeout))
                        result.ResultData = DataASyncReadDataUntilEndOfBankAnySync;
                    else
                        result.Timeout = true;
                }

                } finally { _aSyncReadDataUntilEndOfBankAnySyncLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Like SyncMultiReadDataAnyTask but guarded by its own lock and event, so a sync and an
        /// async multi-read can be in flight at the same time.
        /// </summary>
        internal static async Task<ResultClass<StructASyncMultiReadDataAnySync>> ASyncMultiReadDataAnyTask(uint password, tMultiReadDataCall[] multiReadDataCall)
        {
            var result = new ResultClass<StructASyncMultiReadDataAnySync>();
            if (await _aSyncMultiReadDataAnySyncLock.WaitAsync(_timeout))
            {
                try { Reset(EventASyncMultiReadDataAnySync);

                result.ReaderErrorCode = await Task.Run(() => _reader.ASyncMultiReadDataAny(password, multiReadDataCall));

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await EventASyncMultiReadDataAnySync.WaitAsync(_timeout))
                        result.ResultData = DataASyncMultiReadDataAnySync;
                    else
                        result.Timeout = true;
                }

                } finally { _aSyncMultiReadDataAnySyncLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Takes the same arguments as SyncReadAndAuthenticateAnyTask and passes them straight
        /// through. It uses a different lock, event and result type, so the two calls never block
        /// each other.
        /// </summary>
        internal static async Task<ResultClass<StructASyncReadAndAuthenticateAnySync>> ASyncReadAndAuthenticateAnyTask(
            uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount, byte csi, ushort messageLength, byte[] message)
        {
            var result = new ResultClass<StructASyncReadAndAuthenticateAnySync>();
            if (await _aSyncReadAndAuthenticateAnySyncLock.WaitAsync(_timeout))
            {
                try { Reset(EventASyncReadAndAuthenticateAnySync);

                result.ReaderErrorCode = await Task.Run(() => _reader.ASyncReadAndAuthenticateAny(password, memoryBank, pointer, wordCount,
                    csi, messageLength, message));

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await EventASyncReadAndAuthenticateAnySync.WaitAsync(_timeout))
                        result.ResultData = DataASyncReadAndAuthenticateAnySync;
                    else
                        result.Timeout = true;
                }

                } finally { _aSyncReadAndAuthenticateAnySyncLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        #endregion
    }
}
