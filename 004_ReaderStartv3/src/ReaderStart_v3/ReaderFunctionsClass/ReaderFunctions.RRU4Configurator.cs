/*
 * Sends one command to the reader's on-board configurator over the library's inter-process channel
 * and waits for its reply, which arrives through a per-command static callback field of
 * RRU4DotNetEventHandler. A call first takes a slot on the shared _rru4ConfiguratorSemaphoreSlim,
 * installs the callback for its command, sends the command code and payload, then waits on a
 * private semaphore that the callback releases. Afterwards it clears the callback and frees the
 * slot. This method sets and clears the shared callback fields only while it holds the slot. The
 * returned AppResultClass carries the reader's error code, the reply's flag and data, and a
 * timeout flag.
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
        /// A dataLength of -1 means all of data, and a timeout of -1 means the class default
        /// _timeout. The same timeout bounds both the wait for the slot and the wait for the reply,
        /// so one call can last about twice the timeout plus the send itself.
        /// </summary>
        public static async Task<AppResultClass> RRU4ConfiguratorTask(EnumRRU4Configurator command, byte[] data = null, int dataLength = -1, int timeout = -1)
        {
            // Created before the slot wait so that a slot timeout still returns a result object.
            AppResultClass result = new AppResultClass();

            // Only -1 is replaced. A timeout of 0 makes both waits return at once unless already
            // signalled, and values below -1 make SemaphoreSlim.WaitAsync throw
            // ArgumentOutOfRangeException.
            if (timeout == -1)
                timeout = _timeout;

            // If no slot frees up within the timeout, nothing is sent, and the call returns with
            // only Timeout set by this method.
            if (await _rru4ConfiguratorSemaphoreSlim.WaitAsync(timeout))
            {
                // The try covers everything done after the slot is taken, so the finally can
                // always give the slot back.
                try
                {
                    // Starts at zero, so the reply wait blocks until a callback releases it. A
                    // reply that arrives while KBRPTInterProcComm is still running leaves the
                    // count at one, and the later WaitAsync then completes at once instead of
                    // missing it.
                    SemaphoreSlim semaphoreSlim = new SemaphoreSlim(0);

                    // The command code goes first as two bytes, low byte first: a code of 0x0102
                    // becomes 0x02, 0x01.
                    byte[] rru4ConfiguratorData = new byte[] { (byte)(ushort)command, (byte)((ushort)command >> 8) };

                    // With data given and no length, the whole array is sent.
                    if (data != null && dataLength == -1)
                        dataLength = data.Length;

                    // A payload is appended only for a length from 1 to data.Length. With null
                    // data, a zero or negative length, or a length longer than the array, the two
                    // command bytes are sent alone and no error is raised. Example: 5 bytes of
                    // data with dataLength 3 give a 5-byte message, the command's two bytes
                    // followed by data[0], data[1] and data[2].
                    if (data != null && dataLength > 0 && dataLength <= data.Length)
                    {
                        // Grows the message by the payload size, then copies the payload in behind
                        // the command bytes at offset 2.
                        Array.Resize(ref rru4ConfiguratorData, rru4ConfiguratorData.Length + dataLength);
                        Array.Copy(data, 0, rru4ConfiguratorData, 2, dataLength);
                    }

                    // Installs the reply callback for this command in the static field of the
                    // matching name, replacing any callback left there. Each callback writes the
                    // reply's flag and data into this call's result and only then releases the
                    // private semaphore, so the awaiting code finds both in place. A command value
                    // not listed here installs no callback, so nothing releases the wait and it
                    // ends by timeout.
                    switch (command)
                    {
                        case EnumRRU4Configurator.GetLinuxVersion:
                            // The lambda captures this call's result and semaphoreSlim, so the
                            // reply is written into the very object this call returns.
                            RRU4ConfiguratorGetLinuxVersion = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                // Released last, after both fields are written.
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetKernelVersion:
                            RRU4ConfiguratorGetKernelVersion = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetConfig:
                            RRU4ConfiguratorGetConfig = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.SetConfig:
                            RRU4ConfiguratorSetConfig = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetPassword:
                            RRU4ConfiguratorGetPassword = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.SetPassword:
                            RRU4ConfiguratorSetPassword = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.StartFTPServer:
                            RRU4ConfiguratorStartFTPServer = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.StopFTPServer:
                            RRU4ConfiguratorStopFTPServer = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetVersion:
                            RRU4ConfiguratorGetVersion = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetAllApps:
                            RRU4ConfiguratorGetAllApps = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.InstallApp:
                            RRU4ConfiguratorInstallApp = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.UninstallApp:
                            RRU4ConfiguratorUninstallApp = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.StartApp:
                            RRU4ConfiguratorStartApp = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.StopApp:
                            RRU4ConfiguratorStopApp = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetAutoStartApp:
                            RRU4ConfiguratorGetAutoStartApp = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.SetAutoStartApp:
                            RRU4ConfiguratorSetAutoStartApp = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.IsAppAlive:
                            RRU4ConfiguratorIsAppAlive = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.FirmwareUpdatePrepare:
                            RRU4ConfiguratorFirmwareUpdatePrepare = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.FirmwareUpdateTransmitData:
                            RRU4ConfiguratorFirmwareUpdateTransmitData = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.FirmwareUpdateFlash:
                            RRU4ConfiguratorFirmwareUpdateFlash = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.Reboot:
                            RRU4ConfiguratorReboot = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetSecureConnectionStatus:
                            RRU4ConfiguratorGetSecureConnectionStatus = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.SetSecureConnectionStatus:
                            RRU4ConfiguratorSetSecureConnectionStatus = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetTime:
                            RRU4ConfiguratorGetTime = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.SetTime:
                            RRU4ConfiguratorSetTime = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.SetTimeViaNTP:
                            RRU4ConfiguratorSetTimeViaNTP = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetNTPServer:
                            RRU4ConfiguratorGetNTPServer = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.SetNTPServer:
                            RRU4ConfiguratorSetNTPServer = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetNTPInterval:
                            RRU4ConfiguratorGetNTPInterval = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.SetNTPInterval:
                            RRU4ConfiguratorSetNTPInterval = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetUptime:
                            RRU4ConfiguratorGetUptime = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetTemperature:
                            RRU4ConfiguratorGetTemperature = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetDNSServer:
                            RRU4ConfiguratorGetDNSServer = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.SetDNSServer:
                            RRU4ConfiguratorSetDNSServer = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetLinuxStatus:
                            RRU4ConfiguratorGetLinuxStatus = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.InstallAppPrepare:
                            RRU4ConfiguratorInstallAppPrepare = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.InstallAppTransmitData:
                            RRU4ConfiguratorInstallAppTransmitData = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.InstallAppFlash:
                            RRU4ConfiguratorInstallAppFlash = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetInterfaceStatus:
                            RRU4ConfiguratorGetInterfaceStatus = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.SetInterfaceStatus:
                            RRU4ConfiguratorSetInterfaceStatus = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GSMFirmwareUpdatePrepare:
                            RRU4ConfiguratorGSMFirmwareUpdatePrepare = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GSMFirmwareUpdateTransmitData:
                            RRU4ConfiguratorGSMFirmwareUpdateTransmitData = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GSMFirmwareUpdateFlash:
                            RRU4ConfiguratorGSMFirmwareUpdateFlash = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GSMGetRadioBands:
                            RRU4ConfiguratorGSMGetRadioBands = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GSMSetRadioBands:
                            RRU4ConfiguratorGSMSetRadioBands = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.GetDisabledUARTPort:
                            RRU4ConfiguratorGetDisabledUARTPort = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                        case EnumRRU4Configurator.SetDisabledUARTPort:
                            RRU4ConfiguratorSetDisabledUARTPort = (reader, resultFlag, resultData) =>
                            {
                                result.ResultFlag = resultFlag;
                                result.ResultData = CopyArray(resultData);
                                semaphoreSlim.Release();
                            };

                            break;
                    }

                    // The send runs on the thread pool so the blocking library call does not hold
                    // the caller's thread. It is addressed to the RRU4Configurator client. Its
                    // return code is the library's result for the send, while the configurator's
                    // own answer comes later through the callback.
                    result.ReaderErrorCode = await Task.Run(() =>
                    {
                        return _reader.KBRPTInterProcComm((ushort)EnumIPCClients.RRU4Configurator, rru4ConfiguratorData);
                    });

                    // The reply is awaited only when the send reported NOERROR. For any other code
                    // the method goes straight to cleanup, and Timeout is not set here.
                    if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        // Uses the same timeout as the slot wait. On timeout ResultFlag and
                        // ResultData are left as they were. A reply that still lands before its
                        // callback is cleared below can fill them even though Timeout is set.
                        if (!await semaphoreSlim.WaitAsync(timeout))
                            result.Timeout = true;
                    }

                    // Clears the callback installed above for the same command, so a late reply of
                    // this kind no longer writes into this finished result or releases its
                    // semaphore. This must come before the Dispose below, because a callback left
                    // in place would release a disposed semaphore.
                    switch (command)
                    {
                        case EnumRRU4Configurator.GetLinuxVersion:
                            RRU4ConfiguratorGetLinuxVersion = null;

                            break;
                        case EnumRRU4Configurator.GetKernelVersion:
                            RRU4ConfiguratorGetKernelVersion = null;

                            break;
                        case EnumRRU4Configurator.GetConfig:
                            RRU4ConfiguratorGetConfig = null;

                            break;
                        case EnumRRU4Configurator.SetConfig:
                            RRU4ConfiguratorSetConfig = null;

                            break;
                        case EnumRRU4Configurator.GetPassword:
                            RRU4ConfiguratorGetPassword = null;

                            break;
                        case EnumRRU4Configurator.SetPassword:
                            RRU4ConfiguratorSetPassword = null;

                            break;
                        case EnumRRU4Configurator.StartFTPServer:
                            RRU4ConfiguratorStartFTPServer = null;

                            break;
                        case EnumRRU4Configurator.StopFTPServer:
                            RRU4ConfiguratorStopFTPServer = null;

                            break;
                        case EnumRRU4Configurator.GetVersion:
                            RRU4ConfiguratorGetVersion = null;

                            break;
                        case EnumRRU4Configurator.GetAllApps:
                            RRU4ConfiguratorGetAllApps = null;

                            break;
                        case EnumRRU4Configurator.InstallApp:
                            RRU4ConfiguratorInstallApp = null;

                            break;
                        case EnumRRU4Configurator.UninstallApp:
                            RRU4ConfiguratorUninstallApp = null;

                            break;
                        case EnumRRU4Configurator.StartApp:
                            RRU4ConfiguratorStartApp = null;

                            break;
                        case EnumRRU4Configurator.StopApp:
                            RRU4ConfiguratorStopApp = null;

                            break;
                        case EnumRRU4Configurator.GetAutoStartApp:
                            RRU4ConfiguratorGetAutoStartApp = null;

                            break;
                        case EnumRRU4Configurator.SetAutoStartApp:
                            RRU4ConfiguratorSetAutoStartApp = null;

                            break;
                        case EnumRRU4Configurator.IsAppAlive:
                            RRU4ConfiguratorIsAppAlive = null;

                            break;
                        case EnumRRU4Configurator.FirmwareUpdatePrepare:
                            RRU4ConfiguratorFirmwareUpdatePrepare = null;

                            break;
                        case EnumRRU4Configurator.FirmwareUpdateTransmitData:
                            RRU4ConfiguratorFirmwareUpdateTransmitData = null;

                            break;
                        case EnumRRU4Configurator.FirmwareUpdateFlash:
                            RRU4ConfiguratorFirmwareUpdateFlash = null;

                            break;
                        case EnumRRU4Configurator.Reboot:
                            RRU4ConfiguratorReboot = null;

                            break;
                        case EnumRRU4Configurator.GetSecureConnectionStatus:
                            RRU4ConfiguratorGetSecureConnectionStatus = null;

                            break;
                        case EnumRRU4Configurator.SetSecureConnectionStatus:
                            RRU4ConfiguratorSetSecureConnectionStatus = null;

                            break;
                        case EnumRRU4Configurator.GetTime:
                            RRU4ConfiguratorGetTime = null;

                            break;
                        case EnumRRU4Configurator.SetTime:
                            RRU4ConfiguratorSetTime = null;

                            break;
                        case EnumRRU4Configurator.SetTimeViaNTP:
                            RRU4ConfiguratorSetTimeViaNTP = null;

                            break;
                        case EnumRRU4Configurator.GetNTPServer:
                            RRU4ConfiguratorGetNTPServer = null;

                            break;
                        case EnumRRU4Configurator.SetNTPServer:
                            RRU4ConfiguratorSetNTPServer = null;

                            break;
                        case EnumRRU4Configurator.GetNTPInterval:
                            RRU4ConfiguratorGetNTPInterval = null;

                            break;
                        case EnumRRU4Configurator.SetNTPInterval:
                            RRU4ConfiguratorSetNTPInterval = null;

                            break;
                        case EnumRRU4Configurator.GetUptime:
                            RRU4ConfiguratorGetUptime = null;

                            break;
                        case EnumRRU4Configurator.GetTemperature:
                            RRU4ConfiguratorGetTemperature = null;

                            break;
                        case EnumRRU4Configurator.GetDNSServer:
                            RRU4ConfiguratorGetDNSServer = null;

                            break;
                        case EnumRRU4Configurator.SetDNSServer:
                            RRU4ConfiguratorSetDNSServer = null;

                            break;
                        case EnumRRU4Configurator.GetLinuxStatus:
                            RRU4ConfiguratorGetLinuxStatus = null;

                            break;
                        case EnumRRU4Configurator.InstallAppPrepare:
                            RRU4ConfiguratorInstallAppPrepare = null;

                            break;
                        case EnumRRU4Configurator.InstallAppTransmitData:
                            RRU4ConfiguratorInstallAppTransmitData = null;

                            break;
                        case EnumRRU4Configurator.InstallAppFlash:
                            RRU4ConfiguratorInstallAppFlash = null;

                            break;
                        case EnumRRU4Configurator.GetInterfaceStatus:
                            RRU4ConfiguratorGetInterfaceStatus = null;

                            break;
                        case EnumRRU4Configurator.SetInterfaceStatus:
                            RRU4ConfiguratorSetInterfaceStatus = null;

                            break;
                        case EnumRRU4Configurator.GSMFirmwareUpdatePrepare:
                            RRU4ConfiguratorGSMFirmwareUpdatePrepare = null;

                            break;
                        case EnumRRU4Configurator.GSMFirmwareUpdateTransmitData:
                            RRU4ConfiguratorGSMFirmwareUpdateTransmitData = null;

                            break;
                        case EnumRRU4Configurator.GSMFirmwareUpdateFlash:
                            RRU4ConfiguratorGSMFirmwareUpdateFlash = null;

                            break;
                        case EnumRRU4Configurator.GSMGetRadioBands:
                            RRU4ConfiguratorGSMGetRadioBands = null;

                            break;
                        case EnumRRU4Configurator.GSMSetRadioBands:
                            RRU4ConfiguratorGSMSetRadioBands = null;

                            break;
                        case EnumRRU4Configurator.GetDisabledUARTPort:
                            RRU4ConfiguratorGetDisabledUARTPort = null;

                            break;
                        case EnumRRU4Configurator.SetDisabledUARTPort:
                            RRU4ConfiguratorSetDisabledUARTPort = null;

                            break;
                    }

                    // Reached only when nothing above throws. An exception from the send skips
                    // both the cleanup switch and this Dispose, and reaches the caller after the
                    // finally frees the slot.
                    semaphoreSlim.Dispose();
                }
                finally
                {
                    // Frees the shared slot on every path after it was taken, exceptions included,
                    // so later configurator calls are not blocked. When the slot wait itself timed
                    // out, the slot was never taken, so nothing is released.
                    _rru4ConfiguratorSemaphoreSlim.Release();
                }
            }
            else
                result.Timeout = true;

            // Timeout true means the slot wait or the reply wait ran out. A ReaderErrorCode other
            // than NOERROR means the send failed and no reply was awaited.
            return result;
        }
    }
}
