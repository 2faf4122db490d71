// Stands in for the reader device's Linux module (a program of the device, which cannot be had): its configurator,
// IPC client 1, answering from the module's own state, and the apps installed on it. Requests and answers are laid out as
// the program's RRU4Configurator calls send and read them: strings NUL-terminated, numbers little-endian, the
// configuration and the interface status as XML. A command the configurator does not know is answered NONSPECIFIC.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace RRU4DotNet
{
    public partial class SimulatedLinuxModule
    {
        private const tResultFlag OK = tResultFlag.NOERROR;

        /// <summary>The configurator's commands (the program's EnumRRU4Configurator).</summary>
        private enum Command : ushort
        {
            GetLinuxVersion = 0x0000, GetKernelVersion, GetConfig, SetConfig, GetPassword, SetPassword, StartFTPServer, StopFTPServer,
            GetAllApps = 0x0009, InstallApp, UninstallApp, StartApp, StopApp, GetAutoStartApp, SetAutoStartApp, IsAppAlive,
            FirmwareUpdatePrepare, FirmwareUpdateTransmitData, FirmwareUpdateFlash, Reboot,
            GetTime = 0x0017, SetTime, SetTimeViaNTP, GetUptime = 0x001E, GetDNSServer = 0x0023, SetDNSServer,
            GetLinuxStatus = 0x0027, InstallAppPrepare, InstallAppTransmitData, InstallAppFlash, GetInterfaceStatus, SetInterfaceStatus
        }

        /// <summary>The installed apps.</summary>
        public List<SimulatedApp> Apps { get; } = new List<SimulatedApp>();
        /// <summary>Whether the module's FTP server runs.</summary>
        public bool FtpServerRunning { get; set; }
        public string LinuxVersion { get; set; } = "3.0.5.0";
        public string KernelVersion { get; set; } = "4.14.98";
        /// <summary>The Linux users and their passwords as MD5 crypt ("$1$salt$hash").</summary>
        public Dictionary<string, string> Passwords { get; } = new Dictionary<string, string>();

        private int _timeOffset;
        private DateTime _startedAt = DateTime.UtcNow;
        private Upload _appUpload, _firmwareUpload;

        /// <summary>Answers a request to the configurator (its command word, then its data).</summary>
        public tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            data ??= Array.Empty<byte>();
            var args = Encoding.UTF8.GetString(data).Split('\0');
            (tResultFlag Flag, byte[] Data) result;
            try
            {
                result = (Command)command switch
                {
                    Command.GetLinuxVersion => Done(LinuxVersion),
                    Command.GetKernelVersion => Done(KernelVersion),
                    Command.GetConfig => Done(Select(Xml(data), Configuration)),
                    Command.SetConfig => SetConfig(Xml(data)),
                    Command.GetPassword => Passwords.TryGetValue(args[0], out var hash) ? Done(hash.Split('$')[2]) : (tResultFlag.NONSPECIFIC, null),
                    Command.SetPassword => SetPassword(args),
                    Command.StartFTPServer => Ftp(true),
                    Command.StopFTPServer => Ftp(false),
                    Command.GetAllApps => Done(string.Concat(Apps.Select(c => $"{c.Uuid}\0{c.Name}\0{c.Version}\0\0"))),
                    Command.InstallApp => Install(data),
                    Command.UninstallApp => ForApp(args[0], c => Apps.Remove(c)),
                    Command.StartApp => ForApp(args[0], c => c.IsRunning = true),
                    Command.StopApp => ForApp(args[0], c => c.IsRunning = false),
                    Command.GetAutoStartApp => WithApp(args[0], c => c.AutoStart),
                    Command.SetAutoStartApp => ForApp(args[0], c => c.AutoStart = args.Length > 1 && args[1].Length > 0),
                    Command.IsAppAlive => WithApp(args[0], c => c.IsRunning),
                    Command.InstallAppPrepare => Prepare(data, out _appUpload),
                    Command.InstallAppTransmitData => Transmit(_appUpload, data),
                    Command.InstallAppFlash => Flash(ref _appUpload, Install),
                    Command.FirmwareUpdatePrepare => Prepare(data, out _firmwareUpload),
                    Command.FirmwareUpdateTransmitData => Transmit(_firmwareUpload, data),
                    Command.FirmwareUpdateFlash => Flash(ref _firmwareUpload, image => Done()),
                    Command.Reboot => Reboot(),
                    Command.GetTime => Done(BitConverter.GetBytes(Now)),
                    Command.SetTime => SetTime(data),
                    Command.SetTimeViaNTP => SetTimeViaNTP(),
                    Command.GetUptime => Done(BitConverter.GetBytes((uint)(DateTime.UtcNow - _startedAt).TotalSeconds)),
                    Command.GetDNSServer => GetDNSServer(),
                    Command.SetDNSServer => SetDNSServer(args),
                    Command.GetLinuxStatus => GetLinuxStatus(),
                    Command.GetInterfaceStatus => GetInterfaceStatus(Xml(data)),
                    Command.SetInterfaceStatus => SetInterfaceStatus(Xml(data)),
                    _ => (tResultFlag.NONSPECIFIC, null)
                };
            }
            catch (XmlException exception)
            {
                result = (tResultFlag.NONSPECIFIC, Encoding.ASCII.GetBytes(exception.Message));
            }

            answer = result.Data ?? Array.Empty<byte>();
            return result.Flag;
        }

        #region Answers

        private static (tResultFlag, byte[]) Done(byte[] data = null) => (OK, data);
        private static (tResultFlag, byte[]) Done(string text) => (OK, Encoding.UTF8.GetBytes(text));
        private static (tResultFlag, byte[]) Done(bool value) => (OK, new[] { (byte)(value ? 1 : 0) });
        private static (tResultFlag, byte[]) Refused(tResultFlag flag, string reason) => (flag, Encoding.ASCII.GetBytes(reason));

        /// <summary>The module's clock: seconds since 1970.</summary>
        private int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + _timeOffset;

        private (tResultFlag, byte[]) Ftp(bool on)
        {
            FtpServerRunning = on;
            return Done();
        }

        private (tResultFlag, byte[]) SetTime(byte[] data)
        {
            if (data.Length < 4) return (tResultFlag.OUTOFRANGE, null);
            _timeOffset += BitConverter.ToInt32(data, 0) - Now;
            return Done();
        }

        /// <summary>The old password (as MD5 crypt with the salt GetPassword gave) must match before the new one is taken.</summary>
        private (tResultFlag, byte[]) SetPassword(string[] args)
        {
            if (args.Length < 3 || !Passwords.TryGetValue(args[0], out var hash) || args[2] != hash || !args[1].StartsWith("$1$"))
                return (tResultFlag.ACCESS_DENIED, null);
            Passwords[args[0]] = args[1];
            return Done();
        }

        /// <summary>A reboot stops the FTP server and starts exactly the apps that start automatically.</summary>
        private (tResultFlag, byte[]) Reboot()
        {
            FtpServerRunning = false;
            Apps.ForEach(c => c.IsRunning = c.AutoStart);
            _startedAt = DateTime.UtcNow;
            return Done();
        }

        #endregion

        #region Uploads: prepare (length and CRC-16), transmit, flash

        private sealed class Upload
        {
            public uint Length;
            public ushort Crc;
            public readonly List<byte> Data = new List<byte>();
        }

        private static (tResultFlag, byte[]) Prepare(byte[] data, out Upload upload)
        {
            upload = data.Length < 6 ? null : new Upload { Length = BitConverter.ToUInt32(data, 0), Crc = BitConverter.ToUInt16(data, 4) };
            return upload == null ? (tResultFlag.OUTOFRANGE, null) : Done();
        }

        private static (tResultFlag, byte[]) Transmit(Upload upload, byte[] data)
        {
            if (upload == null) return Refused(tResultFlag.NONSPECIFIC, "not prepared");
            if (upload.Data.Count + data.Length > upload.Length) return Refused(tResultFlag.OUTOFRANGE, "more data than announced");
            upload.Data.AddRange(data);
            return Done();
        }

        /// <summary>Takes the upload if its length and CRC are those announced; either way the upload is gone.</summary>
        private static (tResultFlag, byte[]) Flash(ref Upload upload, Func<byte[], (tResultFlag, byte[])> take)
        {
            var data = upload?.Data.ToArray();
            var ok = upload != null && data.Length == upload.Length && CRRU4.CRC16(data) == upload.Crc;
            upload = null;
            return ok ? take(data) : Refused(tResultFlag.FIRMWARE_REJECTED, "length or CRC wrong");
        }

        #endregion
    }
}
