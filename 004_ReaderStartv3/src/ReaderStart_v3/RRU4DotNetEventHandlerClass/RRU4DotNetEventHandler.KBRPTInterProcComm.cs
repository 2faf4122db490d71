/*
 * Routes each inter-process result from the reader either to a subscribed handler for that one
 * command or into a queue when nobody takes it. ResultHandlerKBRPTInterProcComm first picks a
 * client by clientId. It then reads a 16-bit command code from the first two data bytes, low byte
 * first, with bit 15 cleared, and calls that command's handler with the remaining bytes. When the
 * data is shorter than two bytes, the code matches no case for that client, or the handler has no
 * subscriber, the whole result is wrapped, added to the RRU4Configurator list and its event is
 * released. Results from clients outside the listed ones skip parsing and go to the default list
 * and event instead.
 */
using System.Collections.Concurrent;
using System.Linq;




using ReaderFunctionsClass;
using RRU4DotNet;

namespace RRU4DotNetEventHandlerClass
{
    static partial class RRU4DotNetEventHandler
    {
        #region Handler KBRPTInterProcComm

        /// <summary>
        /// Produces no return value; its whole effect is one of two things: a handler invocation,
        /// or one item added to a list plus one release of the paired event. rru4 and resultFlag
        /// are passed to the chosen handler unchanged. For every listed client, data must not be
        /// null, because its Length is read before anything else. The default branch never reads
        /// data, so a null there is simply wrapped and queued.
        /// </summary>
        private static void ResultHandlerKBRPTInterProcComm(CRRU4 rru4, tResultFlag resultFlag, ushort clientId, byte[] data)
        {
            // The wrapper is built before dispatch, even though it is used only when no handler
            // consumes the result. It gets the complete data including the two header bytes, so
            // queued consumers can still see the command code that direct handlers never receive.
            ClassKBRPTInterProcComm kbrptInterProcComm = new ClassKBRPTInterProcComm(rru4, resultFlag, clientId, data);
            // Each client branch sets this to false before its inner switch and to true only after
            // a handler has actually been invoked. It therefore records whether the result was
            // consumed. C# definite assignment requires every branch that reads it to assign it
            // first.
            bool dataRead;

            // The ushort is cast straight to the enum without a range check. Any value that
            // matches none of the cases below falls through to default, including a number the
            // enum does not name.
            switch ((ReaderFunctions.EnumIPCClients)clientId)
            {
                // RRU4Configurator has the largest command set here. Its branch shows the pattern
                // that every other listed client repeats with its own enum and handlers.
                case ReaderFunctions.EnumIPCClients.RRU4Configurator:
                    dataRead = false;
                    // Two bytes is the minimum for a command header. With zero or one byte the
                    // inner switch is skipped, dataRead stays false and the result is queued. With
                    // exactly two bytes a handler can still run, and it receives an empty array.
                    if (data.Length > 1)
                    {
                        // The command code is little-endian: data[0] is the low byte, data[1] is
                        // shifted into the high byte, and the mask clears bit 15. Example: data =
                        // {0x05, 0x80, ...} gives 0x05 + 0x8000 = 0x8005, and 0x8005 & ~0x8000 =
                        // 0x0005. A header with bit 15 set therefore selects the same case as one
                        // without it. The number is cast to this client's own command enum, so the
                        // same code is looked up against a different list for each client.
                        switch ((ReaderFunctions.EnumRRU4Configurator)((data[0] + (data[1] << 8)) & ~0x8000))
                        {
                            case ReaderFunctions.EnumRRU4Configurator.GetLinuxVersion:
                                // The null check skips an event that has no subscribers. In that
                                // case dataRead stays false and the result is queued instead of
                                // being lost. Skip(2).ToArray() gives the handler a new array
                                // holding only the bytes after the header. For example, {lo, hi,
                                // 0x01, 0x02} becomes {0x01, 0x02}. Only one case runs per result,
                                // so at most one handler is called.
                                if (RRU4ConfiguratorGetLinuxVersion != null) { RRU4ConfiguratorGetLinuxVersion(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetKernelVersion:
                                if (RRU4ConfiguratorGetKernelVersion != null) { RRU4ConfiguratorGetKernelVersion(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetConfig:
                                // GetConfig and SetConfig each have their own subscriber. A
                                // handler attached to one never receives results coded as the
                                // other, and an unsubscribed one ends up in the fallback queue.
                                if (RRU4ConfiguratorGetConfig != null) { RRU4ConfiguratorGetConfig(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.SetConfig:
                                if (RRU4ConfiguratorSetConfig != null) { RRU4ConfiguratorSetConfig(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetPassword:
                                if (RRU4ConfiguratorGetPassword != null) { RRU4ConfiguratorGetPassword(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.SetPassword:
                                if (RRU4ConfiguratorSetPassword != null) { RRU4ConfiguratorSetPassword(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // Starting and stopping the FTP server are separate commands with
                            // separate handlers. Subscribing to one does not cover the other.
                            case ReaderFunctions.EnumRRU4Configurator.StartFTPServer:
                                if (RRU4ConfiguratorStartFTPServer != null) { RRU4ConfiguratorStartFTPServer(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.StopFTPServer:
                                if (RRU4ConfiguratorStopFTPServer != null) { RRU4ConfiguratorStopFTPServer(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetVersion:
                                if (RRU4ConfiguratorGetVersion != null) { RRU4ConfiguratorGetVersion(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetAllApps:
                                if (RRU4ConfiguratorGetAllApps != null) { RRU4ConfiguratorGetAllApps(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // InstallApp is routed independently of the InstallAppPrepare,
                            // InstallAppTransmitData and InstallAppFlash cases further down. This
                            // handler sees only results whose code maps to InstallApp.
                            case ReaderFunctions.EnumRRU4Configurator.InstallApp:
                                if (RRU4ConfiguratorInstallApp != null) { RRU4ConfiguratorInstallApp(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.UninstallApp:
                                if (RRU4ConfiguratorUninstallApp != null) { RRU4ConfiguratorUninstallApp(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.StartApp:
                                if (RRU4ConfiguratorStartApp != null) { RRU4ConfiguratorStartApp(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.StopApp:
                                if (RRU4ConfiguratorStopApp != null) { RRU4ConfiguratorStopApp(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetAutoStartApp:
                                if (RRU4ConfiguratorGetAutoStartApp != null) { RRU4ConfiguratorGetAutoStartApp(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.SetAutoStartApp:
                                if (RRU4ConfiguratorSetAutoStartApp != null) { RRU4ConfiguratorSetAutoStartApp(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.IsAppAlive:
                                if (RRU4ConfiguratorIsAppAlive != null) { RRU4ConfiguratorIsAppAlive(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // The three FirmwareUpdate cases are dispatched one result at a time.
                            // Nothing in this method tracks which of them came earlier, so any
                            // ordering between their results is up to the subscribers.
                            case ReaderFunctions.EnumRRU4Configurator.FirmwareUpdatePrepare:
                                if (RRU4ConfiguratorFirmwareUpdatePrepare != null) { RRU4ConfiguratorFirmwareUpdatePrepare(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.FirmwareUpdateTransmitData:
                                if (RRU4ConfiguratorFirmwareUpdateTransmitData != null) { RRU4ConfiguratorFirmwareUpdateTransmitData(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.FirmwareUpdateFlash:
                                if (RRU4ConfiguratorFirmwareUpdateFlash != null) { RRU4ConfiguratorFirmwareUpdateFlash(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.Reboot:
                                if (RRU4ConfiguratorReboot != null) { RRU4ConfiguratorReboot(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetSecureConnectionStatus:
                                if (RRU4ConfiguratorGetSecureConnectionStatus != null) { RRU4ConfiguratorGetSecureConnectionStatus(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.SetSecureConnectionStatus:
                                if (RRU4ConfiguratorSetSecureConnectionStatus != null) { RRU4ConfiguratorSetSecureConnectionStatus(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // Time-related results arrive here as raw bytes after the header.
                            // Parsing the payload is left entirely to the subscriber, because this
                            // method never inspects anything past data[1].
                            case ReaderFunctions.EnumRRU4Configurator.GetTime:
                                if (RRU4ConfiguratorGetTime != null) { RRU4ConfiguratorGetTime(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.SetTime:
                                if (RRU4ConfiguratorSetTime != null) { RRU4ConfiguratorSetTime(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.SetTimeViaNTP:
                                if (RRU4ConfiguratorSetTimeViaNTP != null) { RRU4ConfiguratorSetTimeViaNTP(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetNTPServer:
                                if (RRU4ConfiguratorGetNTPServer != null) { RRU4ConfiguratorGetNTPServer(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.SetNTPServer:
                                if (RRU4ConfiguratorSetNTPServer != null) { RRU4ConfiguratorSetNTPServer(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetNTPInterval:
                                if (RRU4ConfiguratorGetNTPInterval != null) { RRU4ConfiguratorGetNTPInterval(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.SetNTPInterval:
                                if (RRU4ConfiguratorSetNTPInterval != null) { RRU4ConfiguratorSetNTPInterval(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetUptime:
                                if (RRU4ConfiguratorGetUptime != null) { RRU4ConfiguratorGetUptime(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetTemperature:
                                if (RRU4ConfiguratorGetTemperature != null) { RRU4ConfiguratorGetTemperature(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetDNSServer:
                                if (RRU4ConfiguratorGetDNSServer != null) { RRU4ConfiguratorGetDNSServer(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.SetDNSServer:
                                if (RRU4ConfiguratorSetDNSServer != null) { RRU4ConfiguratorSetDNSServer(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetLinuxStatus:
                                if (RRU4ConfiguratorGetLinuxStatus != null) { RRU4ConfiguratorGetLinuxStatus(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // These InstallApp steps have separate handlers from the plain
                            // InstallApp case above. A subscriber for that case will not see
                            // results coded as these steps.
                            case ReaderFunctions.EnumRRU4Configurator.InstallAppPrepare:
                                if (RRU4ConfiguratorInstallAppPrepare != null) { RRU4ConfiguratorInstallAppPrepare(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.InstallAppTransmitData:
                                if (RRU4ConfiguratorInstallAppTransmitData != null) { RRU4ConfiguratorInstallAppTransmitData(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.InstallAppFlash:
                                if (RRU4ConfiguratorInstallAppFlash != null) { RRU4ConfiguratorInstallAppFlash(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetInterfaceStatus:
                                if (RRU4ConfiguratorGetInterfaceStatus != null) { RRU4ConfiguratorGetInterfaceStatus(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.SetInterfaceStatus:
                                if (RRU4ConfiguratorSetInterfaceStatus != null) { RRU4ConfiguratorSetInterfaceStatus(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // The GSM firmware steps use members distinct from the FirmwareUpdate
                            // ones above, so each set needs its own subscribers.
                            case ReaderFunctions.EnumRRU4Configurator.GSMFirmwareUpdatePrepare:
                                if (RRU4ConfiguratorGSMFirmwareUpdatePrepare != null) { RRU4ConfiguratorGSMFirmwareUpdatePrepare(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GSMFirmwareUpdateTransmitData:
                                if (RRU4ConfiguratorGSMFirmwareUpdateTransmitData != null) { RRU4ConfiguratorGSMFirmwareUpdateTransmitData(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GSMFirmwareUpdateFlash:
                                if (RRU4ConfiguratorGSMFirmwareUpdateFlash != null) { RRU4ConfiguratorGSMFirmwareUpdateFlash(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GSMGetRadioBands:
                                if (RRU4ConfiguratorGSMGetRadioBands != null) { RRU4ConfiguratorGSMGetRadioBands(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GSMSetRadioBands:
                                if (RRU4ConfiguratorGSMSetRadioBands != null) { RRU4ConfiguratorGSMSetRadioBands(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumRRU4Configurator.GetDisabledUARTPort:
                                if (RRU4ConfiguratorGetDisabledUARTPort != null) { RRU4ConfiguratorGetDisabledUARTPort(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // This is the last listed command for this client. The switch has no
                            // default, so any other code leaves dataRead false and is queued
                            // below.
                            case ReaderFunctions.EnumRRU4Configurator.SetDisabledUARTPort:
                                if (RRU4ConfiguratorSetDisabledUARTPort != null) { RRU4ConfiguratorSetDisabledUARTPort(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                        }
                    }

                    // This block is reached for three reasons: data shorter than two bytes, a code
                    // with no case, or a matching case whose event has no subscriber.
                    if (!dataRead)
                    {
                        // The item is added before the event is released, so any thread woken by
                        // the release already finds the item in the list.
                        ListKBRPTInterProcCommRRU4Configurator.Add(kbrptInterProcComm);
                        // There is one release per item this method adds, so the number of signals
                        // it raises matches the number of items it queues.
                        EventKBRPTInterProcCommRRU4Configurator.Release();
                    }

                    break;
                // TorvozoEthernet uses the same header layout and the same two-byte minimum as the
                // branch above. Only its command enum and its handlers differ.
                case ReaderFunctions.EnumIPCClients.TorvozoEthernet:
                    dataRead = false;
                    if (data.Length > 1)
                    {
                        // The same masked little-endian code is used here, but it is cast to
                        // EnumTorvozoEthernet. A code that selects one command for
                        // RRU4Configurator can select a different one, or none, here.
                        switch ((ReaderFunctions.EnumTorvozoEthernet)((data[0] + (data[1] << 8)) & ~0x8000))
                        {
                            case ReaderFunctions.EnumTorvozoEthernet.GetVersion:
                                if (TorvozoEthernetGetVersion != null) { TorvozoEthernetGetVersion(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTorvozoEthernet.GetConfig:
                                if (TorvozoEthernetGetConfig != null) { TorvozoEthernetGetConfig(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTorvozoEthernet.SetConfig:
                                if (TorvozoEthernetSetConfig != null) { TorvozoEthernetSetConfig(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // The hardware and license key commands recur for several clients,
                            // each with its own event. A subscriber here receives only
                            // TorvozoEthernet results, not the matching commands of other clients.
                            case ReaderFunctions.EnumTorvozoEthernet.GetHardwareKey:
                                if (TorvozoEthernetGetHardwareKey != null) { TorvozoEthernetGetHardwareKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTorvozoEthernet.GetLicenseKey:
                                if (TorvozoEthernetGetLicenseKey != null) { TorvozoEthernetGetLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTorvozoEthernet.SetLicenseKey:
                                if (TorvozoEthernetSetLicenseKey != null) { TorvozoEthernetSetLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTorvozoEthernet.ReleaseLicenseKey:
                                if (TorvozoEthernetReleaseLicenseKey != null) { TorvozoEthernetReleaseLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                        }
                    }

                    // Unhandled TorvozoEthernet results take the same fallback path as every
                    // listed client.
                    if (!dataRead)
                    {
                        // This is the RRU4Configurator list and event, the same ones the first
                        // branch uses. The list itself does not separate clients; the wrapper
                        // holds the clientId and the full data it was built with.
                        ListKBRPTInterProcCommRRU4Configurator.Add(kbrptInterProcComm);
                        EventKBRPTInterProcCommRRU4Configurator.Release();
                    }

                    break;
                // AccessManager follows the same pattern, with its own command enum.
                case ReaderFunctions.EnumIPCClients.AccessManager:
                    dataRead = false;
                    if (data.Length > 1)
                    {
                        // The code is decoded exactly as above, so bit 15 again has no effect on
                        // which case is chosen.
                        switch ((ReaderFunctions.EnumAccessManager)((data[0] + (data[1] << 8)) & ~0x8000))
                        {
                            case ReaderFunctions.EnumAccessManager.SQLVersion:
                                if (AccessManagerSQLVersion != null) { AccessManagerSQLVersion(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // The SQL table command payload is forwarded as raw bytes after the
                            // header. This method does not look inside it.
                            case ReaderFunctions.EnumAccessManager.SQLTableCommand:
                                if (AccessManagerSQLTableCommand != null) { AccessManagerSQLTableCommand(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.BackupDB:
                                if (AccessManagerBackupDB != null) { AccessManagerBackupDB(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.RestoreDB:
                                if (AccessManagerRestoreDB != null) { AccessManagerRestoreDB(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // GetLicenseKeyOld and SetLicenseKeyOld are separate enum members from
                            // GetLicenseKey and SetLicenseKey below, each with its own handler.
                            // Which incoming number reaches which handler is fixed by the enum.
                            case ReaderFunctions.EnumAccessManager.GetLicenseKeyOld:
                                if (AccessManagerGetLicenseKeyOld != null) { AccessManagerGetLicenseKeyOld(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.SetLicenseKeyOld:
                                if (AccessManagerSetLicenseKeyOld != null) { AccessManagerSetLicenseKeyOld(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.GetVersion:
                                if (AccessManagerGetVersion != null) { AccessManagerGetVersion(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // The log commands pass their payload through untouched. Any date and
                            // time values in it are decoded only by the subscriber.
                            case ReaderFunctions.EnumAccessManager.GetLogByDateTime:
                                if (AccessManagerGetLogByDateTime != null) { AccessManagerGetLogByDateTime(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.DeleteLogByDateTime:
                                if (AccessManagerDeleteLogByDateTime != null) { AccessManagerDeleteLogByDateTime(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.GetLogEnabled:
                                if (AccessManagerGetLogEnabled != null) { AccessManagerGetLogEnabled(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.SetLogEnabled:
                                if (AccessManagerSetLogEnabled != null) { AccessManagerSetLogEnabled(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.GetLogDelay:
                                if (AccessManagerGetLogDelay != null) { AccessManagerGetLogDelay(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.SetLogDelay:
                                if (AccessManagerSetLogDelay != null) { AccessManagerSetLogDelay(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.GetLogDelayMode:
                                if (AccessManagerGetLogDelayMode != null) { AccessManagerGetLogDelayMode(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.SetLogDelayMode:
                                if (AccessManagerSetLogDelayMode != null) { AccessManagerSetLogDelayMode(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // Get and set heartbeat are separate commands, and an unsubscribed one
                            // is queued like any other unhandled result.
                            case ReaderFunctions.EnumAccessManager.GetHeartbeat:
                                if (AccessManagerGetHeartbeat != null) { AccessManagerGetHeartbeat(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.SetHeartbeat:
                                if (AccessManagerSetHeartbeat != null) { AccessManagerSetHeartbeat(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.GetHardwareKey:
                                if (AccessManagerGetHardwareKey != null) { AccessManagerGetHardwareKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.GetLicenseKey:
                                if (AccessManagerGetLicenseKey != null) { AccessManagerGetLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.SetLicenseKey:
                                if (AccessManagerSetLicenseKey != null) { AccessManagerSetLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumAccessManager.ReleaseLicenseKey:
                                if (AccessManagerReleaseLicenseKey != null) { AccessManagerReleaseLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                        }
                    }

                    // AccessManager results not taken by a handler also go into the shared
                    // RRU4Configurator queue.
                    if (!dataRead)
                    {
                        ListKBRPTInterProcCommRRU4Configurator.Add(kbrptInterProcComm);
                        EventKBRPTInterProcCommRRU4Configurator.Release();
                    }

                    break;
                // TagBlower has its own command enum and handlers, but otherwise follows the same
                // steps.
                case ReaderFunctions.EnumIPCClients.TagBlower:
                    dataRead = false;
                    if (data.Length > 1)
                    {
                        // A TagBlower result shorter than two bytes never gets here. It goes
                        // straight to the fallback below.
                        switch ((ReaderFunctions.EnumTagBlower)((data[0] + (data[1] << 8)) & ~0x8000))
                        {
                            case ReaderFunctions.EnumTagBlower.GetVersion:
                                if (TagBlowerGetVersion != null) { TagBlowerGetVersion(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTagBlower.GetPort:
                                if (TagBlowerGetPort != null) { TagBlowerGetPort(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTagBlower.SetPort:
                                if (TagBlowerSetPort != null) { TagBlowerSetPort(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // This case forwards the payload with the header removed, like every
                            // other case. The handler never sees the two command bytes.
                            case ReaderFunctions.EnumTagBlower.GetMagicWords:
                                if (TagBlowerGetMagicWords != null) { TagBlowerGetMagicWords(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTagBlower.GetDatagrams:
                                if (TagBlowerGetDatagrams != null) { TagBlowerGetDatagrams(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTagBlower.SetDatagrams:
                                if (TagBlowerSetDatagrams != null) { TagBlowerSetDatagrams(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTagBlower.GetStatus:
                                if (TagBlowerGetStatus != null) { TagBlowerGetStatus(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTagBlower.GetHardwareKey:
                                if (TagBlowerGetHardwareKey != null) { TagBlowerGetHardwareKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTagBlower.GetLicenseKey:
                                if (TagBlowerGetLicenseKey != null) { TagBlowerGetLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTagBlower.SetLicenseKey:
                                if (TagBlowerSetLicenseKey != null) { TagBlowerSetLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumTagBlower.ReleaseLicenseKey:
                                if (TagBlowerReleaseLicenseKey != null) { TagBlowerReleaseLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                        }
                    }

                    // Unhandled TagBlower results join the same shared queue as those of the other
                    // listed clients.
                    if (!dataRead)
                    {
                        ListKBRPTInterProcCommRRU4Configurator.Add(kbrptInterProcComm);
                        EventKBRPTInterProcCommRRU4Configurator.Release();
                    }

                    break;
                // The ProfinetIO branch handles a version query, a stack status query and the
                // license-related commands.
                case ReaderFunctions.EnumIPCClients.ProfinetIO:
                    dataRead = false;
                    if (data.Length > 1)
                    {
                        // The same header decoding applies here, cast to EnumProfinetIO.
                        switch ((ReaderFunctions.EnumProfinetIO)((data[0] + (data[1] << 8)) & ~0x8000))
                        {
                            case ReaderFunctions.EnumProfinetIO.GetVersion:
                                if (ProfinetIOGetVersion != null) { ProfinetIOGetVersion(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // The stack status payload reaches its handler without the two header
                            // bytes.
                            case ReaderFunctions.EnumProfinetIO.GetStackStatus:
                                if (ProfinetIOGetStackStatus != null) { ProfinetIOGetStackStatus(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumProfinetIO.GetHardwareKey:
                                if (ProfinetIOGetHardwareKey != null) { ProfinetIOGetHardwareKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumProfinetIO.GetLicenseKey:
                                if (ProfinetIOGetLicenseKey != null) { ProfinetIOGetLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumProfinetIO.SetLicenseKey:
                                if (ProfinetIOSetLicenseKey != null) { ProfinetIOSetLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumProfinetIO.ReleaseLicenseKey:
                                if (ProfinetIOReleaseLicenseKey != null) { ProfinetIOReleaseLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                        }
                    }

                    // A ProfinetIO result that no handler takes is wrapped with its full data and
                    // queued in the shared list.
                    if (!dataRead)
                    {
                        ListKBRPTInterProcCommRRU4Configurator.Add(kbrptInterProcComm);
                        EventKBRPTInterProcCommRRU4Configurator.Release();
                    }

                    break;
                // SJ5511 supports only a version query and the key commands.
                case ReaderFunctions.EnumIPCClients.SJ5511:
                    dataRead = false;
                    if (data.Length > 1)
                    {
                        // Codes outside the five SJ5511 cases fall through the switch and leave
                        // dataRead false.
                        switch ((ReaderFunctions.EnumSJ5511)((data[0] + (data[1] << 8)) & ~0x8000))
                        {
                            case ReaderFunctions.EnumSJ5511.GetVersion:
                                if (SJ5511GetVersion != null) { SJ5511GetVersion(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumSJ5511.GetHardwareKey:
                                if (SJ5511GetHardwareKey != null) { SJ5511GetHardwareKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumSJ5511.GetLicenseKey:
                                if (SJ5511GetLicenseKey != null) { SJ5511GetLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumSJ5511.SetLicenseKey:
                                if (SJ5511SetLicenseKey != null) { SJ5511SetLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumSJ5511.ReleaseLicenseKey:
                                if (SJ5511ReleaseLicenseKey != null) { SJ5511ReleaseLicenseKey(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                        }
                    }

                    // Unhandled SJ5511 results also go into the shared RRU4Configurator list and
                    // raise its event.
                    if (!dataRead)
                    {
                        ListKBRPTInterProcCommRRU4Configurator.Add(kbrptInterProcComm);
                        EventKBRPTInterProcCommRRU4Configurator.Release();
                    }

                    break;
                // MoBiLEAxess has the smallest command set here, with three cases.
                case ReaderFunctions.EnumIPCClients.MoBiLEAxess:
                    dataRead = false;
                    if (data.Length > 1)
                    {
                        // The decoding is the same as above, so a code with bit 15 set selects the
                        // same case as one without.
                        switch ((ReaderFunctions.EnumMoBiLEAxess)((data[0] + (data[1] << 8)) & ~0x8000))
                        {
                            case ReaderFunctions.EnumMoBiLEAxess.GetVersion:
                                if (MoBiLEAxessGetVersion != null) { MoBiLEAxessGetVersion(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            case ReaderFunctions.EnumMoBiLEAxess.GetConfig:
                                if (MoBiLEAxessGetConfig != null) { MoBiLEAxessGetConfig(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                            // Even when the payload is empty, a SetConfig result with a subscriber
                            // counts as consumed and is not queued.
                            case ReaderFunctions.EnumMoBiLEAxess.SetConfig:
                                if (MoBiLEAxessSetConfig != null) { MoBiLEAxessSetConfig(rru4, resultFlag, data.Skip(2).ToArray()); dataRead = true; }
                                break;
                        }
                    }

                    // Short data, one of the other codes, or a missing subscriber lands here.
                    if (!dataRead)
                    {
                        ListKBRPTInterProcCommRRU4Configurator.Add(kbrptInterProcComm);
                        EventKBRPTInterProcCommRRU4Configurator.Release();
                    }

                    break;
                // This branch handles client ids that match none of the listed ones. There is no
                // length check and no header decoding, so even empty data is queued as is.
                default:
                    // Unknown clients get their own list and event, kept apart from the queue
                    // shared by the listed clients. The item is added before the release so a
                    // woken consumer finds it.
                    ListKBRPTInterProcCommDefault.Add(kbrptInterProcComm);
                    EventKBRPTInterProcCommDefault.Release();
                    break;
            }
        }

        #endregion Handler KBRPTInterProcComm
    }
}
