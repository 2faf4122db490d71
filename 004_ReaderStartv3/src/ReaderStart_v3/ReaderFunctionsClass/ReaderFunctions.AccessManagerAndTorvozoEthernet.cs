/*
 * Sends commands to two inter-process clients, the access manager and the Torvozo Ethernet client,
 * through the reader's KBRPTInterProcComm call, and turns each asynchronous reply event into an
 * awaitable AppResultClass. Both methods follow one pattern: take a per-client lock semaphore,
 * build a frame of a two-byte command code plus an optional payload, register a one-shot callback
 * on the matching static RRU4DotNetEventHandler delegate, send, wait on a private zero-count
 * semaphore until the callback releases it or the timeout passes, and then clear the delegate. The
 * callback writes into the same result object the method later returns. Because each delegate is a
 * static field chosen by command, the per-client lock keeps two calls of the same method from
 * overwriting each other's registered callback.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;

namespace ReaderFunctionsClass
{
    #region ReaderFunctions
    public static partial class ReaderFunctions
    {
        #region Public Methods

        #region KBRPT_AccessManager

        /// <summary>
        /// KBRPT_AccessManager
        /// </summary>
        public static async Task<AppResultClass> AccessManagerTask(EnumAccessManager command, byte[] data = null, int dataLength = -1, int timeout = -1)
        {
            // The result object is captured by every callback below, so the reply handler and this
            // method share it. It is returned whether the call succeeds, fails at the reader or
            // times out.
            AppResultClass result = new AppResultClass();

            // A timeout of -1 means "use the class default" here, not SemaphoreSlim's infinite
            // wait. The same value is used twice, once for the lock and once for the reply, so a
            // call can block for up to about twice the timeout plus the time of the send itself.
            if (timeout == -1)
                timeout = _timeout;

            // Serializes all access manager requests: only one caller at a time may register a
            // handler, send and wait. If the lock isn't free within the timeout, nothing is sent
            // and the else branch only marks the result as timed out.
            if (await _accessManagerSemaphoreSlim.WaitAsync(timeout))
            {
                try
                {
                    // Starts at zero so the WaitAsync after sending blocks until the reply
                    // callback calls Release. It is local to this call, so a reply can only
                    // release the waiter that registered it.
                    SemaphoreSlim semaphoreSlim = new SemaphoreSlim(0);
                    // The first two frame bytes hold the command code, low byte first. For
                    // example, a code of 0x0102 gives the bytes 0x02 then 0x01; any payload
                    // follows from offset 2.
                    byte[] accessManagerData = new byte[] { (byte)command, (byte)((ushort)command >> 8) };

                    // A dataLength of -1 means "send the whole array". For a 5-byte data array
                    // this sets dataLength to 5.
                    if (data != null && dataLength == -1)
                        dataLength = data.Length;

                    // A payload is appended only for a positive length that fits the array;
                    // otherwise the frame is sent as the bare two-byte command. With 5 bytes of
                    // data, a length of 3 gives a 5-byte frame, while a length of 0 or 10 gives a
                    // 2-byte frame without any error.
                    if ((data != null) && (dataLength > 0) && (dataLength <= data.Length))
                    {
                        // Grows the frame from 2 bytes to 2 plus dataLength, keeping the command
                        // bytes already at the front.
                        Array.Resize(ref accessManagerData, accessManagerData.Length + dataLength);
                        // Copies only the first dataLength bytes of data, placed right after the
                        // command code.
                        Array.Copy(data, 0, accessManagerData, 2, dataLength);
                    }

                    // Registers the reply handler before the command is sent, so an answer that
                    // arrives quickly still finds a handler to receive it. A command that has no
                    // case here gets no handler; if such a send reports NOERROR, nothing releases
                    // the local semaphore and the wait below runs to its full timeout.
                    switch (command)
                    {
                        case EnumAccessManager.SQLVersion:

                            // Each handler records the reply flag and the reply bytes, passed
                            // through CopyArray, into the shared result and then wakes the waiting
                            // method. The reader argument is ignored. The remaining cases differ
                            // only in which static delegate they assign.
                            RRU4DotNetEventHandler.AccessManagerSQLVersion = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.SQLTableCommand:

                            RRU4DotNetEventHandler.AccessManagerSQLTableCommand = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.BackupDB:

                            RRU4DotNetEventHandler.AccessManagerBackupDB = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.RestoreDB:

                            RRU4DotNetEventHandler.AccessManagerRestoreDB = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.GetLicenseKeyOld:

                            RRU4DotNetEventHandler.AccessManagerGetLicenseKeyOld = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.SetLicenseKeyOld:

                            RRU4DotNetEventHandler.AccessManagerSetLicenseKeyOld = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.GetVersion:

                            RRU4DotNetEventHandler.AccessManagerGetVersion = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.GetLogByDateTime:

                            RRU4DotNetEventHandler.AccessManagerGetLogByDateTime = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.DeleteLogByDateTime:

                            RRU4DotNetEventHandler.AccessManagerDeleteLogByDateTime = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.GetLogEnabled:

                            RRU4DotNetEventHandler.AccessManagerGetLogEnabled = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.SetLogEnabled:

                            RRU4DotNetEventHandler.AccessManagerSetLogEnabled = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.GetLogDelay:

                            RRU4DotNetEventHandler.AccessManagerGetLogDelay = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.SetLogDelay:

                            RRU4DotNetEventHandler.AccessManagerSetLogDelay = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.GetLogDelayMode:

                            RRU4DotNetEventHandler.AccessManagerGetLogDelayMode = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.SetLogDelayMode:

                            RRU4DotNetEventHandler.AccessManagerSetLogDelayMode = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.GetHeartbeat:

                            RRU4DotNetEventHandler.AccessManagerGetHeartbeat = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.SetHeartbeat:

                            RRU4DotNetEventHandler.AccessManagerSetHeartbeat = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.GetHardwareKey:

                            RRU4DotNetEventHandler.AccessManagerGetHardwareKey = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.GetLicenseKey:

                            RRU4DotNetEventHandler.AccessManagerGetLicenseKey = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.SetLicenseKey:

                            RRU4DotNetEventHandler.AccessManagerSetLicenseKey = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;

                        case EnumAccessManager.ReleaseLicenseKey:

                            RRU4DotNetEventHandler.AccessManagerReleaseLicenseKey = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                    }

                    // The reader call runs on a thread-pool thread so this async method doesn't
                    // block its caller while the send is in progress. The value it returns
                    // describes the send itself; the command's own outcome arrives later through
                    // the callback as ResultFlag and ResultData.
                    result.ReaderErrorCode = await Task.Run(() =>
                    {
                        // The client id picks the access manager as the receiver, and the frame
                        // built above carries the command and its payload.
                        return _reader.KBRPTInterProcComm((ushort)EnumIPCClients.AccessManager, accessManagerData);
                    });

                    // Only a successful send is waited on. If the reader reports an error, no
                    // reply is expected, the method moves straight to removing the handler, and
                    // Timeout is not set by this step.
                    if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        // Blocks until the registered callback releases the local semaphore. If
                        // that doesn't happen within the timeout, Timeout is set and ResultFlag
                        // and ResultData stay as they were when the result object was created.
                        if (!await semaphoreSlim.WaitAsync(timeout))
                            result.Timeout = true;
                    }

                    // Removes the handler registered above, on success, on reader error and on
                    // timeout alike, so a later reply for this command doesn't write into a result
                    // that has already been returned. This runs while the lock is still held, so
                    // the next caller can't register its own handler before this one is cleared.
                    switch (command)
                    {
                        case EnumAccessManager.SQLVersion:

                            RRU4DotNetEventHandler.AccessManagerSQLVersion = null;

                            break;

                        case EnumAccessManager.SQLTableCommand:

                            RRU4DotNetEventHandler.AccessManagerSQLTableCommand = null;

                            break;

                        case EnumAccessManager.BackupDB:

                            RRU4DotNetEventHandler.AccessManagerBackupDB = null;

                            break;

                        case EnumAccessManager.RestoreDB:

                            RRU4DotNetEventHandler.AccessManagerRestoreDB = null;

                            break;

                        case EnumAccessManager.GetLicenseKeyOld:

                            RRU4DotNetEventHandler.AccessManagerGetLicenseKeyOld = null;

                            break;

                        case EnumAccessManager.SetLicenseKeyOld:

                            RRU4DotNetEventHandler.AccessManagerSetLicenseKeyOld = null;

                            break;

                        case EnumAccessManager.GetVersion:

                            RRU4DotNetEventHandler.AccessManagerGetVersion = null;

                            break;

                        case EnumAccessManager.GetLogByDateTime:

                            RRU4DotNetEventHandler.AccessManagerGetLogByDateTime = null;

                            break;

                        case EnumAccessManager.DeleteLogByDateTime:

                            RRU4DotNetEventHandler.AccessManagerDeleteLogByDateTime = null;

                            break;

                        case EnumAccessManager.GetLogEnabled:

                            RRU4DotNetEventHandler.AccessManagerGetLogEnabled = null;

                            break;

                        case EnumAccessManager.SetLogEnabled:

                            RRU4DotNetEventHandler.AccessManagerSetLogEnabled = null;

                            break;

                        case EnumAccessManager.GetLogDelay:

                            RRU4DotNetEventHandler.AccessManagerGetLogDelay = null;

                            break;

                        case EnumAccessManager.SetLogDelay:

                            RRU4DotNetEventHandler.AccessManagerSetLogDelay = null;

                            break;

                        case EnumAccessManager.GetLogDelayMode:

                            RRU4DotNetEventHandler.AccessManagerGetLogDelayMode = null;

                            break;

                        case EnumAccessManager.SetLogDelayMode:

                            RRU4DotNetEventHandler.AccessManagerSetLogDelayMode = null;

                            break;

                        case EnumAccessManager.GetHeartbeat:

                            RRU4DotNetEventHandler.AccessManagerGetHeartbeat = null;

                            break;

                        case EnumAccessManager.SetHeartbeat:

                            RRU4DotNetEventHandler.AccessManagerSetHeartbeat = null;

                            break;

                        case EnumAccessManager.GetHardwareKey:

                            RRU4DotNetEventHandler.AccessManagerGetHardwareKey = null;

                            break;

                        case EnumAccessManager.GetLicenseKey:

                            RRU4DotNetEventHandler.AccessManagerGetLicenseKey = null;

                            break;

                        case EnumAccessManager.SetLicenseKey:

                            RRU4DotNetEventHandler.AccessManagerSetLicenseKey = null;

                            break;

                        case EnumAccessManager.ReleaseLicenseKey:

                            RRU4DotNetEventHandler.AccessManagerReleaseLicenseKey = null;

                            break;
                    }

                    // The private wait semaphore is used only by this call, so it is disposed once
                    // the handler that could release it has been removed.
                    semaphoreSlim.Dispose();
                }
                finally
                {
                    // In a finally so the per-client lock is given back even if the send or the
                    // wait throws. Without this, every later access manager call would time out at
                    // the lock.
                    _accessManagerSemaphoreSlim.Release();
                }
            }
            else
                result.Timeout = true;

            // Callers must check Timeout as well as ReaderErrorCode. Timeout is set both when the
            // lock wasn't acquired and when no reply came in time.
            return result;
        }

        #endregion

        #region KBRPT_TorvozoEthernet

        /// <summary>
        /// KBRPT_TorvozoEthernet
        /// </summary>
        public static async Task<AppResultClass> TorvozoEthernetTask(EnumTorvozoEthernet command, byte[] data = null, int dataLength = -1, int timeout = -1)
        {
            // Same flow as the access manager method, but with its own lock and its own set of
            // Torvozo Ethernet delegates. The callbacks fill this shared result.
            AppResultClass result = new AppResultClass();

            // A timeout of -1 selects the class default. The value then bounds the lock wait and
            // the reply wait separately.
            if (timeout == -1)
                timeout = _timeout;

            // Uses a lock separate from the access manager's, so a request to one client never
            // waits behind a request to the other. Two Torvozo Ethernet requests do run one after
            // the other.
            if (await _torvozoEthernetSemaphoreSlim.WaitAsync(timeout))

            {
                try
                {
                    // Zero initial count: the wait after sending blocks until the matching reply
                    // callback releases it once.
                    SemaphoreSlim semaphoreSlim = new SemaphoreSlim(0);
                    // Builds a two-byte command header, low byte first, so any payload starts at
                    // offset 2.
                    byte[] torvozoEthernetData = new byte[] { (byte)command, (byte)((ushort)command >> 8) };

                    // A length of -1 selects the whole data array as the payload.
                    if (data != null && dataLength == -1)
                        dataLength = data.Length;

                    // Lengths that are zero, negative or larger than the array skip the payload,
                    // leaving a bare 2-byte command frame. For example, 4 bytes of data with
                    // dataLength 2 gives a 4-byte frame.
                    if ((data != null) && (dataLength > 0) && (dataLength <= data.Length))
                    {
                        Array.Resize(ref torvozoEthernetData, torvozoEthernetData.Length + dataLength);
                        Array.Copy(data, 0, torvozoEthernetData, 2, dataLength);
                    }

                    // Registers the reply handler before sending so an immediate reply isn't
                    // missed. A command with no case here gets no handler, so a successful send is
                    // followed by a wait that runs to the full timeout.
                    switch (command)
                    {
                        case EnumTorvozoEthernet.GetVersion:

                            // The handler stores the reply flag and the reply bytes, passed
                            // through CopyArray, in the shared result and then releases the
                            // waiting method. The other cases assign the same body to their own
                            // delegate.
                            RRU4DotNetEventHandler.TorvozoEthernetGetVersion = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };
                            break;
                        case EnumTorvozoEthernet.GetConfig:

                            RRU4DotNetEventHandler.TorvozoEthernetGetConfig = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };
                            break;
                        case EnumTorvozoEthernet.SetConfig:

                            RRU4DotNetEventHandler.TorvozoEthernetSetConfig = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };
                            break;
                        case EnumTorvozoEthernet.GetHardwareKey:

                            RRU4DotNetEventHandler.TorvozoEthernetGetHardwareKey = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };
                            break;
                        case EnumTorvozoEthernet.GetLicenseKey:

                            RRU4DotNetEventHandler.TorvozoEthernetGetLicenseKey = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };
                            break;
                        case EnumTorvozoEthernet.SetLicenseKey:

                            RRU4DotNetEventHandler.TorvozoEthernetSetLicenseKey = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };
                            break;
                        case EnumTorvozoEthernet.ReleaseLicenseKey:

                            RRU4DotNetEventHandler.TorvozoEthernetReleaseLicenseKey = delegate (CRRU4 _, tResultFlag resultFlag, byte[] resultData)
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };
                            break;
                    }

                    // Runs the send off the caller's context. ReaderErrorCode reports whether the
                    // send succeeded, not the command's result, which comes back later through the
                    // callback.
                    result.ReaderErrorCode = await Task.Run(() =>
                    {
                        // The TorvozoEthernet client id routes the frame to that client instead of
                        // the access manager.
                        return _reader.KBRPTInterProcComm((ushort)EnumIPCClients.TorvozoEthernet, torvozoEthernetData);
                    });

                    // On a reader error no reply is expected, so the method skips the wait and
                    // goes straight to removing the handler.
                    if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        // A timeout leaves ResultFlag and ResultData unset by this call and marks
                        // the result as timed out.
                        if (!await semaphoreSlim.WaitAsync(timeout))
                            result.Timeout = true;
                    }

                    // Clears the delegate set earlier whatever the outcome, while the lock is
                    // still held, so a late reply doesn't reach this call's result and the next
                    // caller starts with no leftover handler.
                    switch (command)
                    {
                        case EnumTorvozoEthernet.GetVersion:

                            RRU4DotNetEventHandler.TorvozoEthernetGetVersion = null;
                            break;
                        case EnumTorvozoEthernet.GetConfig:

                            RRU4DotNetEventHandler.TorvozoEthernetGetConfig = null;
                            break;
                        case EnumTorvozoEthernet.SetConfig:

                            RRU4DotNetEventHandler.TorvozoEthernetSetConfig = null;
                            break;
                        case EnumTorvozoEthernet.GetHardwareKey:

                            RRU4DotNetEventHandler.TorvozoEthernetGetHardwareKey = null;
                            break;
                        case EnumTorvozoEthernet.GetLicenseKey:

                            RRU4DotNetEventHandler.TorvozoEthernetGetLicenseKey = null;
                            break;
                        case EnumTorvozoEthernet.SetLicenseKey:

                            RRU4DotNetEventHandler.TorvozoEthernetSetLicenseKey = null;
                            break;
                        case EnumTorvozoEthernet.ReleaseLicenseKey:

                            RRU4DotNetEventHandler.TorvozoEthernetReleaseLicenseKey = null;
                            break;
                    }

                    // The handler that could release this semaphore has been removed, so it is
                    // disposed here at the end of its single use.
                    semaphoreSlim.Dispose();
                }
                finally
                {
                    // Always returns the Torvozo Ethernet lock, even when an exception is thrown,
                    // so later callers aren't left waiting until they time out.
                    _torvozoEthernetSemaphoreSlim.Release();
                }
            }
            else
                result.Timeout = true;

            // Timeout is set here either because the lock wait failed or because no reply arrived
            // in time; ReaderErrorCode tells the two apart only when the send was attempted.
            return result;
        }

        #endregion
        #endregion
    }

    #endregion
}
