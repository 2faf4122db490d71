/*
 * Turns each reader command into an awaitable call that returns a ResultClass holding the driver's
 * error code, a timeout flag and the reply data. SetReaderInstance and SetTimeout have to run
 * before any Task method. Each Task method takes its own lock, resets the matching event of
 * RRU4DotNetEventHandler, runs the blocking driver call on the thread pool, and, if the command
 * was accepted, waits for that event and reads the reply from the handler's static Data field. The
 * lock wait and the event wait can each last up to _timeout, so one call can wait about twice
 * that, plus the driver call itself. The CopyArray helpers give callers arrays that are separate
 * from the handler's fields.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
// ReSharper disable FieldCanBeMadeReadOnly.Local

namespace ReaderFunctionsClass
{
    public static partial class ReaderFunctions
    {
        /// <summary>
        /// This is the reader that every Task method sends its command to. It stays null until
        /// SetReaderInstance runs, so a Task method called earlier gets a NullReferenceException
        /// from inside Task.Run, and the finally block still releases that method's lock.
        /// </summary>
        private static CRRU4 _reader;

        /// <summary>
        /// Call this before any Task method. Each Task.Run lambda reads _reader only when it runs,
        /// so replacing the instance affects only commands that have not yet reached their driver
        /// call.
        /// </summary>
        public static void SetReaderInstance(CRRU4 reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// The value goes to both the lock WaitAsync and the event WaitAsync of every Task method
        /// here, except a ReaderCustomCommandTask call given its own timeout. A value of T
        /// therefore allows up to 2T of waiting per call.
        /// </summary>
        public static void SetTimeout(int timeout)
        {
            _timeout = timeout;
        }

        /// <summary>
        /// This stores the value in _flashTimeout, which is independent of the _timeout that
        /// SetTimeout sets.
        /// </summary>
        public static void SetFlashTimeout(int flashTimeout)
        {
            _flashTimeout = flashTimeout;
        }

        /// <summary>
        /// Asks the reader for its mode. Timeout is true when either the lock or the reply event
        /// was not obtained within _timeout. ResultData keeps its default unless the reply arrived.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetMode>> GetModeTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetMode>();
            // Each command has its own lock, so two GetModeTask calls run one after the other,
            // while calls for different commands can overlap. If the lock is not obtained in time,
            // the command is never sent.
            if (await _getModeLock.WaitAsync(_timeout))
            {
                // The event is reset before the command goes out. Resetting it after the call
                // could clear a reply signalled during the call, and the wait below would then
                // time out. The try starts only after the lock is held, so the finally releases
                // only a lock this call owns.
                try { RRU4DotNetEventHandler.EventGetMode.Reset();
                // The driver call blocks, so it runs on the thread pool. It returns only whether
                // the command was accepted; the reply data arrives later through the event
                // handler.
                result.ReaderErrorCode = await Task.Run(() => _reader.GetMode());
                // For any other error code no event is awaited. The result then carries that code,
                // with Timeout false and no data.
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // This is the second wait, again up to _timeout, for the handler to signal
                    // that the reply has been stored.
                    if (await RRU4DotNetEventHandler.EventGetMode.WaitAsync(_timeout))
                    {
                        // The reply is read while the lock is still held, so another GetModeTask
                        // cannot reset the event and send a new command in between.
                        result.ResultData = RRU4DotNetEventHandler.DataGetMode;
                    }
                    else
                    {
                        // Here ReaderErrorCode is NOERROR but Timeout is true. The command was
                        // accepted, yet no reply data came back in time.
                        result.Timeout = true;
                        Debug.WriteLine("EventGetMode timeout");
                    }
                }

                } finally { _getModeLock.Release(); }
            }
            else
            {
                // No command was sent, so ReaderErrorCode keeps its default value. Callers should
                // check Timeout before trusting the code.
                result.Timeout = true;
                Debug.WriteLine("GetModeLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Same sequence as GetModeTask, with the requested mode passed to the driver. The reply
        /// comes through EventSetMode and DataSetMode, guarded by _setModeLock.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetMode>> SetModeTask(tCommandFunctionMode commandFunctionMode)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructSetMode>();
            if (await _setModeLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventSetMode.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.SetMode(commandFunctionMode));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetMode.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataSetMode;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventSetMode timeout");
                    }
                }
                } finally { _setModeLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("SetModeLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Same lock, reset, call and wait sequence, used to read which parameter set is active.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetActiveParameterSet>> GetActiveParameterSetTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetActiveParameterSet>();
            if (await _getActiveParameterSetLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventGetActiveParameterSet.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.GetActiveParameterSet());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetActiveParameterSet.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataGetActiveParameterSet;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventGetActiveParameterSet timeout");
                    }
                }
                } finally { _getActiveParameterSetLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("GetActiveParameterSetLock timeout");
            }

            return result;
        }

        /// <summary>
        /// parameterSet is passed to the driver as it is, with no range check here, so any byte
        /// value 0 to 255 is sent.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetActiveParameterSet>> SetActiveParameterSetTask(byte parameterSet)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructSetActiveParameterSet>();
            if (await _setActiveParameterSetLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventSetActiveParameterSet.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.SetActiveParameterSet(parameterSet));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetActiveParameterSet.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataSetActiveParameterSet;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventSetActiveParameterSet timeout");
                    }
                }
                } finally { _setActiveParameterSetLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("SetActiveParameterSetLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Same sequence with no argument. It succeeds only once EventSaveActiveParameterSet is
        /// signalled within _timeout after the driver accepts the call.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSaveActiveParameterSet>> SaveActiveParameterSetTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructSaveActiveParameterSet>();
            if (await _saveActiveParameterSetLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventSaveActiveParameterSet.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.SaveActiveParameterSet());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSaveActiveParameterSet.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataSaveActiveParameterSet;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventSaveActiveParameterSet timeout");
                    }
                }
                } finally { _saveActiveParameterSetLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("SaveActiveParameterSetLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Same sequence, used to read the default parameter set through
        /// EventGetDefaultParameterSet and DataGetDefaultParameterSet.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetDefaultParameterSet>> GetDefaultParameterSetTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetDefaultParameterSet>();
            if (await _getDefaultParameterSetLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventGetDefaultParameterSet.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.GetDefaultParameterSet());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetDefaultParameterSet.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataGetDefaultParameterSet;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventGetDefaultParameterSet timeout");
                    }
                }
                } finally { _getDefaultParameterSetLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("GetDefaultParameterSetLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Same sequence, used to fetch the antenna list. The result holds DataGetAntennaList as
        /// the handler stored it.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetAntennaList>> GetAntennaListTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetAntennaList>();
            if (await _getAntennaListLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventGetAntennaList.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.GetAntennaList());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetAntennaList.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataGetAntennaList;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventGetAntennaList timeout");
                    }
                }
                } finally { _getAntennaListLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("GetAntennaListLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Sends the reboot as custom command 68 with the caller's bytes and waits on
        /// EventCustomCommand, but fills ResultData from DataRebootSystem. It takes the same
        /// _rebootSystemLock as the ushort overload.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructRebootSystem>> RebootSystemTask(byte[] data)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructRebootSystem>();
            if (await _rebootSystemLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventCustomCommand.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.ReaderCustomCommand(68, data));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventCustomCommand.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataRebootSystem;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventCustomCommand timeout");
                    }
                }
                } finally { _rebootSystemLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("RebootSystemLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Reboots through the driver's own RebootSystem call with a ushort argument and waits on
        /// EventRebootSystem. Both overloads take _rebootSystemLock, so two reboot requests through
        /// this class never run at once.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructRebootSystem>> RebootSystemTask(ushort data)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructRebootSystem>();
            if (await _rebootSystemLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventRebootSystem.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.RebootSystem(data));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventRebootSystem.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataRebootSystem;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventRebootSystem timeout");
                    }
                }
                } finally { _rebootSystemLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("RebootSystemLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Same sequence, used to read the reader's error status. _getErrorStatusLock is separate
        /// from _clearErrorStatusLock, so a read and a clear can overlap.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetErrorStatus>> GetErrorStatusTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetErrorStatus>();
            if (await _getErrorStatusLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventGetErrorStatus.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.GetErrorStatus());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetErrorStatus.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataGetErrorStatus;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventGetErrorStatus timeout");
                    }
                }
                } finally { _getErrorStatusLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("GetErrorStatusLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Same sequence for clearing the error status. Its reply is reported separately through
        /// EventClearErrorStatus and DataClearErrorStatus.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructClearErrorStatus>> ClearErrorStatusTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructClearErrorStatus>();
            if (await _clearErrorStatusLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventClearErrorStatus.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.ClearErrorStatus());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventClearErrorStatus.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataClearErrorStatus;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventClearErrorStatus timeout");
                    }
                }
                } finally { _clearErrorStatusLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("ClearErrorStatusLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Same sequence, used to read the software version through EventGetSwVersion.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetSwVersion>> GetSwVersionTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetSwVersion>();
            if (await _getSwVersionLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventGetSwVersion.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.GetSwVersion());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetSwVersion.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataGetSwVersion;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventGetSwVersion timeout");
                    }
                }
                } finally { _getSwVersionLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("GetSwVersionLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Same sequence, used to read the device serial number through EventGetDeviceSerialNumber.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetDeviceSerialNumber>> GetDeviceSerialNumberTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetDeviceSerialNumber>();
            if (await _getDeviceSerialNumberLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventGetDeviceSerialNumber.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.GetDeviceSerialNumber());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetDeviceSerialNumber.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataGetDeviceSerialNumber;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventGetDeviceSerialNumber timeout");
                    }
                }
                } finally { _getDeviceSerialNumberLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("GetDeviceSerialNumberLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Same sequence, used to read the device type number through EventGetDeviceTypeNumber.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetDeviceTypeNumber>> GetDeviceTypeNumberTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetDeviceTypeNumber>();
            if (await _getDeviceTypeNumberLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventGetDeviceTypeNumber.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.GetDeviceTypeNumber());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetDeviceTypeNumber.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataGetDeviceTypeNumber;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventGetDeviceTypeNumber timeout");
                    }
                }
                } finally { _getDeviceTypeNumberLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("GetDeviceTypeNumberLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Same sequence, used to read the communication standard through
        /// EventGetCommunicationStandard.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetCommunicationStandard>> GetCommunicationStandardTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetCommunicationStandard>();
            if (await _getCommunicationStandardLock.WaitAsync(_timeout))
            {
                try { RRU4DotNetEventHandler.EventGetCommunicationStandard.Reset();
                result.ReaderErrorCode = await Task.Run(() => _reader.GetCommunicationStandard());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetCommunicationStandard.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataGetCommunicationStandard;
                    }
                    else
                    {
                        result.Timeout = true;
                        Debug.WriteLine("EventGetCommunicationStandard timeout");
                    }
                }
                } finally { _getCommunicationStandardLock.Release(); }
            }
            else
            {
                result.Timeout = true;
                Debug.WriteLine("GetCommunicationStandardLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Sends the command with a null parameter array and the default timeout.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructReaderCustomCommand>> ReaderCustomCommandTask(ushort customCommand)
        {
            return await ReaderCustomCommandTask(customCommand, null);
        }

        /// <summary>
        /// Wraps the single byte in a one-element array; for example, parameter 5 becomes { 5 }.
        /// The default timeout is used.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructReaderCustomCommand>> ReaderCustomCommandTask(ushort customCommand, byte parameter)
        {
            return await ReaderCustomCommandTask(customCommand, new[] { parameter });
        }

        /// <summary>
        /// General custom-command path. Both one-argument overloads end up here, so all of them
        /// share _readerCustomCommandLock and EventCustomCommand.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructReaderCustomCommand>> ReaderCustomCommandTask(ushort customCommand, byte[] parameter, int timeout = -1)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructReaderCustomCommand>();
            // -1 marks a timeout that was not given and is replaced by _timeout, so -1 cannot be
            // used to ask for an unbounded wait. Any other value, such as 5000, limits both the
            // lock wait and the reply wait.
            if (timeout == -1)
            {
                timeout = _timeout;
            }
            if (await _readerCustomCommandLock.WaitAsync(timeout))
            {
                try { RRU4DotNetEventHandler.EventCustomCommand.Reset();
                // parameter can be null when this is reached through the one-argument overload,
                // and it is handed to the driver unchanged.
                result.ReaderErrorCode = await Task.Run(() => _reader.ReaderCustomCommand(customCommand, parameter));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventCustomCommand.WaitAsync(timeout))
                    {
                        // Data is replaced with a new array so the result does not hold the same
                        // array object as the handler's static field, which a later reply can
                        // replace or change.
                        var temp = RRU4DotNetEventHandler.DataReaderCustomCommand;
                        temp.Data = RRU4DotNetEventHandler.DataReaderCustomCommand.Data.CopyArray();
                        result.ResultData = temp;
                    }
                    else
                    {
                        // This timeout was measured with the timeout local to this call, not
                        // necessarily with _timeout.
                        result.Timeout = true;
                        Debug.WriteLine("EventCustomCommand timeout");
                    }
                }
                } finally { _readerCustomCommandLock.Release(); }
            }
            else
            {
                // No command was sent in this case, so ResultData and ReaderErrorCode stay at
                // their defaults.
                result.Timeout = true;
                Debug.WriteLine("ReaderCustomCommandLock timeout");
            }

            return result;
        }

        /// <summary>
        /// Returns a new array of the same length holding the same bytes. Null or empty input gives
        /// an empty array, never null, so callers can read Data.Length without a null check.
        /// </summary>
        private static byte[] CopyArray(this byte[] source)
        {
            var length = source?.Length ?? 0;
            var destination = new byte[length];
            if (source != null && length > 0)
            {
                System.Array.Copy(source, destination, length);
            }
            return destination;
        }

        /// <summary>
        /// Same copy for profile entries. Array.Copy copies each element as it is stored, so any
        /// objects the entries refer to are not duplicated. Null input gives an empty array.
        /// </summary>
        private static tProfileListEntry[] CopyArray(this tProfileListEntry[] source)
        {
            var length = source?.Length ?? 0;
            var destination = new tProfileListEntry[length];
            if (source != null && length > 0)
            {
                System.Array.Copy(source, destination, length);
            }
            return destination;
        }

        /// <summary>
        /// Copies a jagged array row by row so that no inner array is shared with the source. A
        /// null row becomes an empty array; for example, { null, {1,2} } gives { {}, {1,2} }.
        /// </summary>
        private static byte[][] CopyArray(this byte[][] source)
        {
            var length = source?.Length ?? 0;
            var destination = new byte[length][];
            if (source != null && length > 0)
            {
                for (var i = 0; i < source.Length; i++)
                {
                    // length is reused for each row and holds that row's length, or 0 for a null
                    // row.
                    length = source[i]?.Length ?? 0;
                    destination[i] = new byte[length];
                    if (source[i] != null && length > 0)
                    {
                        // destination[i].Length equals that row's length, so the whole row is
                        // copied.
                        System.Array.Copy(source[i], destination[i], destination[i].Length);
                    }
                }
            }
            return destination;
        }
    }
}
