using System;
using System.Threading;
using System.Threading.Tasks;

using RRU4DotNet;
using static RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler;

namespace ReaderFunctionsClass
{
    public static partial class ReaderFunctions
    {
        public static async Task<AppResultClass> RRU4ConfiguratorTask(EnumRRU4Configurator command, byte[] data = null, int dataLength = -1, int timeout = -1)
        {
            AppResultClass result = new AppResultClass();

            if (timeout == -1)
                timeout = _timeout;

            if (await _rru4ConfiguratorSemaphoreSlim.WaitAsync(timeout))
            {
                try
                {
                    SemaphoreSlim semaphoreSlim = new SemaphoreSlim(0);

                    byte[] rru4ConfiguratorData = new byte[] { (byte)(ushort)command, (byte)((ushort)command >> 8) };

                    if (data != null && dataLength == -1)
                        dataLength = data.Length;

                    if (data != null && dataLength > 0 && dataLength <= data.Length)
                    {
                        Array.Resize(ref rru4ConfiguratorData, rru4ConfiguratorData.Length + dataLength);
                        Array.Copy(data, 0, rru4ConfiguratorData, 2, dataLength);
                    }

                    RRU4ConfiguratorDelegate(command) = (reader, resultFlag, resultData) =>
                    {
                        result.ResultFlag = resultFlag;
                        result.ResultData = CopyArray(resultData);
                        semaphoreSlim.Release();
                    };

                    result.ReaderErrorCode = await Task.Run(() =>
                    {
                        return _reader.KBRPTInterProcComm((ushort)EnumIPCClients.RRU4Configurator, rru4ConfiguratorData);
                    });

                    if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                    {
                        if (!await semaphoreSlim.WaitAsync(timeout))
                            result.Timeout = true;
                    }

                    RRU4ConfiguratorDelegate(command) = null;

                    semaphoreSlim.Dispose();
                }
                finally
                {
                    _rru4ConfiguratorSemaphoreSlim.Release();
                }
            }
            else
                result.Timeout = true;

            return result;
        }

        private static AppDelegate _rru4ConfiguratorOther;

        /// <summary>
        /// The RRU4DotNetEventHandler delegate that receives the answer of a RRU4Configurator command
        /// </summary>
        private static ref AppDelegate RRU4ConfiguratorDelegate(EnumRRU4Configurator command)
        {
            switch (command)
            {
                case EnumRRU4Configurator.GetLinuxVersion: return ref RRU4ConfiguratorGetLinuxVersion;
                case EnumRRU4Configurator.GetKernelVersion: return ref RRU4ConfiguratorGetKernelVersion;
                case EnumRRU4Configurator.GetConfig: return ref RRU4ConfiguratorGetConfig;
                case EnumRRU4Configurator.SetConfig: return ref RRU4ConfiguratorSetConfig;
                case EnumRRU4Configurator.GetPassword: return ref RRU4ConfiguratorGetPassword;
                case EnumRRU4Configurator.SetPassword: return ref RRU4ConfiguratorSetPassword;
                case EnumRRU4Configurator.StartFTPServer: return ref RRU4ConfiguratorStartFTPServer;
                case EnumRRU4Configurator.StopFTPServer: return ref RRU4ConfiguratorStopFTPServer;
                case EnumRRU4Configurator.GetVersion: return ref RRU4ConfiguratorGetVersion;
                case EnumRRU4Configurator.GetAllApps: return ref RRU4ConfiguratorGetAllApps;
                case EnumRRU4Configurator.InstallApp: return ref RRU4ConfiguratorInstallApp;
                case EnumRRU4Configurator.UninstallApp: return ref RRU4ConfiguratorUninstallApp;
                case EnumRRU4Configurator.StartApp: return ref RRU4ConfiguratorStartApp;
                case EnumRRU4Configurator.StopApp: return ref RRU4ConfiguratorStopApp;
                case EnumRRU4Configurator.GetAutoStartApp: return ref RRU4ConfiguratorGetAutoStartApp;
                case EnumRRU4Configurator.SetAutoStartApp: return ref RRU4ConfiguratorSetAutoStartApp;
                case EnumRRU4Configurator.IsAppAlive: return ref RRU4ConfiguratorIsAppAlive;
                case EnumRRU4Configurator.FirmwareUpdatePrepare: return ref RRU4ConfiguratorFirmwareUpdatePrepare;
                case EnumRRU4Configurator.FirmwareUpdateTransmitData: return ref RRU4ConfiguratorFirmwareUpdateTransmitData;
                case EnumRRU4Configurator.FirmwareUpdateFlash: return ref RRU4ConfiguratorFirmwareUpdateFlash;
                case EnumRRU4Configurator.Reboot: return ref RRU4ConfiguratorReboot;
                case EnumRRU4Configurator.GetSecureConnectionStatus: return ref RRU4ConfiguratorGetSecureConnectionStatus;
                case EnumRRU4Configurator.SetSecureConnectionStatus: return ref RRU4ConfiguratorSetSecureConnectionStatus;
                case EnumRRU4Configurator.GetTime: return ref RRU4ConfiguratorGetTime;
                case EnumRRU4Configurator.SetTime: return ref RRU4ConfiguratorSetTime;
                case EnumRRU4Configurator.SetTimeViaNTP: return ref RRU4ConfiguratorSetTimeViaNTP;
                case EnumRRU4Configurator.GetNTPServer: return ref RRU4ConfiguratorGetNTPServer;
                case EnumRRU4Configurator.SetNTPServer: return ref RRU4ConfiguratorSetNTPServer;
                case EnumRRU4Configurator.GetNTPInterval: return ref RRU4ConfiguratorGetNTPInterval;
                case EnumRRU4Configurator.SetNTPInterval: return ref RRU4ConfiguratorSetNTPInterval;
                case EnumRRU4Configurator.GetUptime: return ref RRU4ConfiguratorGetUptime;
                case EnumRRU4Configurator.GetTemperature: return ref RRU4ConfiguratorGetTemperature;
                case EnumRRU4Configurator.GetDNSServer: return ref RRU4ConfiguratorGetDNSServer;
                case EnumRRU4Configurator.SetDNSServer: return ref RRU4ConfiguratorSetDNSServer;
                case EnumRRU4Configurator.GetLinuxStatus: return ref RRU4ConfiguratorGetLinuxStatus;
                case EnumRRU4Configurator.InstallAppPrepare: return ref RRU4ConfiguratorInstallAppPrepare;
                case EnumRRU4Configurator.InstallAppTransmitData: return ref RRU4ConfiguratorInstallAppTransmitData;
                case EnumRRU4Configurator.InstallAppFlash: return ref RRU4ConfiguratorInstallAppFlash;
                case EnumRRU4Configurator.GetInterfaceStatus: return ref RRU4ConfiguratorGetInterfaceStatus;
                case EnumRRU4Configurator.SetInterfaceStatus: return ref RRU4ConfiguratorSetInterfaceStatus;
                case EnumRRU4Configurator.GSMFirmwareUpdatePrepare: return ref RRU4ConfiguratorGSMFirmwareUpdatePrepare;
                case EnumRRU4Configurator.GSMFirmwareUpdateTransmitData: return ref RRU4ConfiguratorGSMFirmwareUpdateTransmitData;
                case EnumRRU4Configurator.GSMFirmwareUpdateFlash: return ref RRU4ConfiguratorGSMFirmwareUpdateFlash;
                case EnumRRU4Configurator.GSMGetRadioBands: return ref RRU4ConfiguratorGSMGetRadioBands;
                case EnumRRU4Configurator.GSMSetRadioBands: return ref RRU4ConfiguratorGSMSetRadioBands;
                case EnumRRU4Configurator.GetDisabledUARTPort: return ref RRU4ConfiguratorGetDisabledUARTPort;
                case EnumRRU4Configurator.SetDisabledUARTPort: return ref RRU4ConfiguratorSetDisabledUARTPort;
                default: return ref _rru4ConfiguratorOther;
            }
        }
    }
}
