/*
 * Sends commands to four inter-process clients of the reader (TagBlower, ProfinetIO, SJ5511 and
 * MoBiLEAxess) and waits for each reply. Every method takes its client's gate semaphore and builds
 * a request: a two-byte little-endian command code, then an optional payload. It installs a
 * one-shot callback in the static handler field that matches the command, sends the request
 * through _reader.KBRPTInterProcComm on a worker thread, and waits on a local semaphore that the
 * callback releases. Afterwards it clears the handler field, disposes the local semaphore and
 * releases the gate in a finally block. The send error code, the reply flag and data, and any
 * timeout are all returned in a new AppResultClass.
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
        /// Runs one TagBlower command and returns its outcome. A dataLength of -1 means the whole
        /// data array, and a timeout of -1 means the shared _timeout. The same timeout is used
        /// twice, once for the gate and once for the reply. With a timeout of 1000 the call can
        /// therefore take about 2000 ms plus the time the send itself blocks.
        /// </summary>
        public static async Task<AppResultClass> TagBlowerTask(EnumTagBlower command, byte[] data = null, int dataLength = -1, int timeout = -1)
        {
            // This object is captured by the callbacks below, so the reply fills it in directly.
            // Any field that no path sets keeps its default value.
            AppResultClass result = new AppResultClass();

            // Only the -1 sentinel is replaced. Other values go to WaitAsync unchanged, and 0
            // makes each wait a single attempt that returns at once.
            if (timeout == -1)
                timeout = _timeout;

            // This is the TagBlower gate, shared by every caller of this method. If it cannot be
            // taken within the timeout, nothing is sent, Timeout is set and ReaderErrorCode keeps
            // its default.
            if (await _tagBlowerSemaphoreSlim.WaitAsync(timeout))
            {
                try
                {
                    // The initial count of 0 makes the later WaitAsync block until the callback
                    // calls Release. Each call creates its own semaphore, so signals from
                    // different calls never share one.
                    SemaphoreSlim semaphoreSlim = new SemaphoreSlim(0);

                    // The command value is split into two bytes, low byte first. For example, a
                    // value of 0x0102 gives the bytes 0x02 then 0x01.
                    byte[] tagBlowerData = new byte[] { (byte)(ushort)command, (byte)((ushort)command >> 8) };

                    // The -1 sentinel expands to the full array length. An explicit length is
                    // kept, even if it is larger than the array.
                    if (data != null && dataLength == -1)
                        dataLength = data.Length;

                    // A payload is appended only when the length lies between 1 and data.Length.
                    // For example, data of 5 bytes with dataLength 3 gives a 5-byte request: two
                    // command bytes, then data[0..2]. With dataLength 8 or 0, the payload is
                    // dropped silently and only the 2 command bytes are sent.
                    if (data != null && dataLength > 0 && dataLength <= data.Length)
                    {
                        Array.Resize(ref tagBlowerData, tagBlowerData.Length + dataLength);
                        // The payload is copied at offset 2, directly after the command bytes, and
                        // always starts from data[0].
                        Array.Copy(data, 0, tagBlowerData, 2, dataLength);
                    };

                    // The handler is installed before the send, so a reply that arrives as soon as
                    // KBRPTInterProcComm returns already finds it. A command with no case here
                    // installs nothing, so a successful send for it ends with Timeout set.
                    switch (command)
                    {
                        case EnumTagBlower.GetVersion:
                            // The callback ignores the reader argument. It writes the flag and the
                            // CopyArray result of the reply data into the shared result, then
                            // releases the local semaphore to wake the waiting method.
                            TagBlowerGetVersion = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumTagBlower.GetPort:
                            TagBlowerGetPort = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumTagBlower.SetPort:
                            TagBlowerSetPort = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumTagBlower.GetMagicWords:
                            TagBlowerGetMagicWords = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumTagBlower.GetDatagrams:
                            TagBlowerGetDatagrams = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumTagBlower.SetDatagrams:
                            TagBlowerSetDatagrams = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumTagBlower.GetStatus:
                            TagBlowerGetStatus = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumTagBlower.GetHardwareKey:
                            TagBlowerGetHardwareKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumTagBlower.GetLicenseKey:
                            TagBlowerGetLicenseKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumTagBlower.SetLicenseKey:
                            TagBlowerSetLicenseKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumTagBlower.ReleaseLicenseKey:
                            TagBlowerReleaseLicenseKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                    }

                    // Task.Run moves the synchronous IPC call onto a thread-pool thread, so the
                    // awaiting caller is not blocked while it runs. Its return code is stored
                    // whether or not it succeeds.
                    result.ReaderErrorCode = await Task.Run(() =>
                    {
                        return _reader.KBRPTInterProcComm((ushort)EnumIPCClients.TagBlower, tagBlowerData);
                    });

                    // The method waits for a reply only after a successful send. On any other code
                    // it returns at once with that code, Timeout false and the reply fields left
                    // at their defaults.
                    if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        // If no reply arrives in time, ResultFlag and ResultData stay at their
                        // defaults and only Timeout marks the failure.
                        if (!await semaphoreSlim.WaitAsync(timeout))
                            result.Timeout = true;
                    }

                    // Clearing the field unhooks this call's closure. That closure holds the
                    // result being returned and a semaphore that is about to be disposed. The
                    // switch mirrors the installing switch, so exactly the field set earlier is
                    // cleared.
                    switch (command)
                    {
                        case EnumTagBlower.GetVersion:
                            TagBlowerGetVersion = null;

                            break;
                        case EnumTagBlower.GetPort:
                            TagBlowerGetPort = null;

                            break;
                        case EnumTagBlower.SetPort:
                            TagBlowerSetPort = null;

                            break;
                        case EnumTagBlower.GetMagicWords:
                            TagBlowerGetMagicWords = null;

                            break;
                        case EnumTagBlower.GetDatagrams:
                            TagBlowerGetDatagrams = null;

                            break;
                        case EnumTagBlower.SetDatagrams:
                            TagBlowerSetDatagrams = null;

                            break;
                        case EnumTagBlower.GetStatus:
                            TagBlowerGetStatus = null;

                            break;
                        case EnumTagBlower.GetHardwareKey:
                            TagBlowerGetHardwareKey = null;

                            break;
                        case EnumTagBlower.GetLicenseKey:
                            TagBlowerGetLicenseKey = null;

                            break;
                        case EnumTagBlower.SetLicenseKey:
                            TagBlowerSetLicenseKey = null;

                            break;
                        case EnumTagBlower.ReleaseLicenseKey:
                            TagBlowerReleaseLicenseKey = null;

                            break;
                    }

                    // Disposal comes after the handler is cleared, so the cleared field no longer
                    // refers to this semaphore.
                    semaphoreSlim.Dispose();
                }
                finally
                {
                    // The finally block returns the gate even if the send throws, so later calls
                    // are not shut out.
                    _tagBlowerSemaphoreSlim.Release();
                }
            }
            else
                result.Timeout = true;

            // The result combines whichever parts were reached: the gate timeout, the send error
            // code, the reply timeout, or the reply flag and data.
            return result;
        }

        /// <summary>
        /// Follows the same protocol as TagBlowerTask, but uses its own gate, sends to the
        /// ProfinetIO client ID and handles six commands. The timeout again covers the gate and the
        /// reply separately.
        /// </summary>
        public static async Task<AppResultClass> ProfinetIOTask(EnumProfinetIO command, byte[] data = null, int dataLength = -1, int timeout = -1)
        {
            AppResultClass result = new AppResultClass();

            if (timeout == -1)
                timeout = _timeout;

            // This gate is separate from the other three clients' gates, so a pending ProfinetIO
            // call never delays a call to another client.
            if (await _profinetIOSemaphoreSlim.WaitAsync(timeout))
            {
                try
                {
                    SemaphoreSlim semaphoreSlim = new SemaphoreSlim(0);

                    // The two command bytes go low byte first, the same layout the other clients
                    // use.
                    byte[] profinetIOData = new byte[] { (byte)(ushort)command, (byte)((ushort)command >> 8) };

                    if (data != null && dataLength == -1)
                        dataLength = data.Length;

                    // A length of zero, or one larger than the array, drops the payload without an
                    // error.
                    if (data != null && dataLength > 0 && dataLength <= data.Length)
                    {
                        Array.Resize(ref profinetIOData, profinetIOData.Length + dataLength);
                        Array.Copy(data, 0, profinetIOData, 2, dataLength);
                    };

                    // Only the six listed commands get a handler. Any other value is still sent,
                    // but after a successful send it can only end in Timeout.
                    switch (command)
                    {
                        case EnumProfinetIO.GetVersion:
                            ProfinetIOGetVersion = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumProfinetIO.GetStackStatus:
                            ProfinetIOGetStackStatus = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumProfinetIO.GetHardwareKey:
                            ProfinetIOGetHardwareKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumProfinetIO.GetLicenseKey:
                            ProfinetIOGetLicenseKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumProfinetIO.SetLicenseKey:
                            ProfinetIOSetLicenseKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumProfinetIO.ReleaseLicenseKey:
                            ProfinetIOReleaseLicenseKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                    }

                    // The request is addressed to the ProfinetIO client. The blocking call runs
                    // off the caller's thread.
                    result.ReaderErrorCode = await Task.Run(() =>
                    {
                        return _reader.KBRPTInterProcComm((ushort)EnumIPCClients.ProfinetIO, profinetIOData);
                    });

                    // A failed send skips the reply wait and returns its error code right away.
                    if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (!await semaphoreSlim.WaitAsync(timeout))
                            result.Timeout = true;
                    }

                    // Clears the same field that the matching case above installed, so no
                    // ProfinetIO handler stays attached to a finished call.
                    switch (command)
                    {
                        case EnumProfinetIO.GetVersion:
                            ProfinetIOGetVersion = null;
                            break;
                        case EnumProfinetIO.GetStackStatus:
                            ProfinetIOGetStackStatus = null;
                            break;
                        case EnumProfinetIO.GetHardwareKey:
                            ProfinetIOGetHardwareKey = null;
                            break;
                        case EnumProfinetIO.GetLicenseKey:
                            ProfinetIOGetLicenseKey = null;
                            break;
                        case EnumProfinetIO.SetLicenseKey:
                            ProfinetIOSetLicenseKey = null;
                            break;
                        case EnumProfinetIO.ReleaseLicenseKey:
                            ProfinetIOReleaseLicenseKey = null;
                            break;
                    }

                    semaphoreSlim.Dispose();
                }
                finally
                {
                    // Released in finally, so an exception during the send still frees the
                    // ProfinetIO gate.
                    _profinetIOSemaphoreSlim.Release();
                }
            }
            else
                result.Timeout = true;

            return result;
        }

        /// <summary>
        /// Follows the same protocol for the SJ5511 client, which handles five commands: version,
        /// hardware key, and getting, setting or releasing the license key. Payload and timeout
        /// rules are the same as in TagBlowerTask.
        /// </summary>
        public static async Task<AppResultClass> SJ5511Task(EnumSJ5511 command, byte[] data = null, int dataLength = -1, int timeout = -1)
        {
            AppResultClass result = new AppResultClass();

            if (timeout == -1)
                timeout = _timeout;

            // If the SJ5511 gate is not free within the timeout, the call returns with only
            // Timeout set and nothing is sent.
            if (await _sj5511SemaphoreSlim.WaitAsync(timeout))
            {
                try
                {
                    SemaphoreSlim semaphoreSlim = new SemaphoreSlim(0);

                    // The command is encoded low byte first. For example, 0x0003 becomes 0x03,
                    // 0x00.
                    byte[] sj5511Data = new byte[] { (byte)(ushort)command, (byte)((ushort)command >> 8) };

                    if (data != null && dataLength == -1)
                        dataLength = data.Length;

                    // For example, a 4-byte array with the default length sends 6 bytes: the
                    // command pair, then all 4 data bytes.
                    if (data != null && dataLength > 0 && dataLength <= data.Length)
                    {
                        Array.Resize(ref sj5511Data, sj5511Data.Length + dataLength);
                        Array.Copy(data, 0, sj5511Data, 2, dataLength);
                    };

                    // The callback must be in place before the send so that the reply has a
                    // target. Unlisted commands leave every SJ5511 handler null.
                    switch (command)
                    {
                        case EnumSJ5511.GetVersion:
                            SJ5511GetVersion = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumSJ5511.GetHardwareKey:
                            SJ5511GetHardwareKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumSJ5511.GetLicenseKey:
                            SJ5511GetLicenseKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumSJ5511.SetLicenseKey:
                            SJ5511SetLicenseKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumSJ5511.ReleaseLicenseKey:
                            SJ5511ReleaseLicenseKey = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                    }

                    // The request is addressed to the SJ5511 client ID. The returned error code
                    // decides whether the method waits for a reply.
                    result.ReaderErrorCode = await Task.Run(() =>
                    {
                        return _reader.KBRPTInterProcComm((ushort)EnumIPCClients.SJ5511, sj5511Data);
                    });

                    if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        // On timeout the handler is still cleared below, so a late reply does not
                        // reach this call's result through the field.
                        if (!await semaphoreSlim.WaitAsync(timeout))
                            result.Timeout = true;
                    }

                    // Detaches the handler installed for this command before its semaphore is
                    // disposed.
                    switch (command)
                    {
                        case EnumSJ5511.GetVersion:
                            SJ5511GetVersion = null;
                            break;
                        case EnumSJ5511.GetHardwareKey:
                            SJ5511GetHardwareKey = null;
                            break;
                        case EnumSJ5511.GetLicenseKey:
                            SJ5511GetLicenseKey = null;
                            break;
                        case EnumSJ5511.SetLicenseKey:
                            SJ5511SetLicenseKey = null;
                            break;
                        case EnumSJ5511.ReleaseLicenseKey:
                            SJ5511ReleaseLicenseKey = null;
                            break;
                    }

                    semaphoreSlim.Dispose();
                }
                finally
                {
                    // Runs on every path once the gate was taken, including exceptions from the
                    // send.
                    _sj5511SemaphoreSlim.Release();
                }
            }
            else
                result.Timeout = true;

            return result;
        }

        /// <summary>
        /// Follows the same protocol for the MoBiLEAxess client, which has the smallest command
        /// set: getting the version, getting the configuration and setting the configuration. The
        /// two waits again each use the full timeout.
        /// </summary>
        public static async Task<AppResultClass> MoBiLEAxessTask(EnumMoBiLEAxess command, byte[] data = null, int dataLength = -1, int timeout = -1)
        {
            AppResultClass result = new AppResultClass();

            if (timeout == -1)
                timeout = _timeout;

            // The MoBiLEAxess gate is independent of the other three.
            if (await _moBiLEAxessSemaphoreSlim.WaitAsync(timeout))
            {
                try
                {
                    SemaphoreSlim semaphoreSlim = new SemaphoreSlim(0);

                    // The command pair goes first, and any payload, such as configuration data for
                    // SetConfig, follows at offset 2.
                    byte[] moBiLEAxessData = new byte[] { (byte)(ushort)command, (byte)((ushort)command >> 8) };

                    if (data != null && dataLength == -1)
                        dataLength = data.Length;

                    // The payload is appended only when the requested length fits inside data, so
                    // an oversized length sends the bare command.
                    if (data != null && dataLength > 0 && dataLength <= data.Length)
                    {
                        Array.Resize(ref moBiLEAxessData, moBiLEAxessData.Length + dataLength);
                        Array.Copy(data, 0, moBiLEAxessData, 2, dataLength);
                    };

                    // Only GetVersion, GetConfig and SetConfig install a callback. Any other
                    // command gets no reply handling and times out after a successful send.
                    switch (command)
                    {
                        case EnumMoBiLEAxess.GetVersion:
                            MoBiLEAxessGetVersion = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumMoBiLEAxess.GetConfig:
                            MoBiLEAxessGetConfig = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumMoBiLEAxess.SetConfig:
                            MoBiLEAxessSetConfig = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                    }

                    // The request is addressed to the MoBiLEAxess client on a thread-pool thread.
                    result.ReaderErrorCode = await Task.Run(() =>
                    {
                        return _reader.KBRPTInterProcComm((ushort)EnumIPCClients.MoBiLEAxess, moBiLEAxessData);
                    });

                    // The reply wait happens only after NOERROR. Otherwise the returned error code
                    // is the whole result.
                    if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (!await semaphoreSlim.WaitAsync(timeout))
                            result.Timeout = true;
                    }

                    // Clears the matching handler field so this call's closure is released.
                    switch (command)
                    {
                        case EnumMoBiLEAxess.GetVersion:
                            MoBiLEAxessGetVersion = null;
                            break;
                        case EnumMoBiLEAxess.GetConfig:
                            MoBiLEAxessGetConfig = null;
                            break;
                        case EnumMoBiLEAxess.SetConfig:
                            MoBiLEAxessSetConfig = null;
                            break;
                    }

                    semaphoreSlim.Dispose();
                }
                finally
                {
                    // Frees the MoBiLEAxess gate for the next caller, whether the call completed,
                    // timed out or threw.
                    _moBiLEAxessSemaphoreSlim.Release();
                }
            }
            else
                result.Timeout = true;

            // Timeout is true if either the gate wait or the reply wait expired. The two cases
            // differ in ReaderErrorCode, which is set only when the send actually ran.
            return result;
        }
    }
}
