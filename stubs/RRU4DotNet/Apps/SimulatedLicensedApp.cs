// Stands in for the licence part of the apps on the reader device (programs of the device, which cannot be had): the
// hardware key and licence commands of SJ5511, ProfinetIO, TorvozoEthernet and TagBlower, written from the program's
// app view models. The apps hold no licence and refuse every licence key, as a licence server would: nothing grants one.
using System;
using System.Linq;
using System.Text;

namespace RRU4DotNet
{
    public abstract class SimulatedLicensedApp : SimulatedApp
    {
        /// <summary>The licence commands the program sends these apps (the HSM part of each app's command enum).</summary>
        private enum LicenseCommand : ushort { GetHardwareKey = 0x2000, GetLicenseKey = 0x2001, SetLicenseKey = 0x2002, ReleaseLicenseKey = 0x2003 }

        /// <summary>The program's LicenseKeyType.None and LicenseType.NoLicense.</summary>
        private const byte LicenseKeyTypeNone = 1, LicenseTypeNoLicense = 2;

        protected SimulatedLicensedApp(string uuid, string name, string version, ushort clientId) : base(uuid, name, version, clientId) { }

        /// <summary>Answers a licence command: the hardware key; no licence (an empty key, key type None, no licence
        /// data and demo data, licence type NoLicense); every key refused; no licence to release.</summary>
        protected tResultFlag AnswerLicense(ushort command, out byte[] answer)
        {
            answer = Array.Empty<byte>();
            switch ((LicenseCommand)command)
            {
                case LicenseCommand.GetHardwareKey:
                    if (HardwareKey.Length > 0) answer = Encoding.ASCII.GetBytes(HardwareKey + "\0");
                    return tResultFlag.NOERROR;
                case LicenseCommand.GetLicenseKey:
                    answer = new byte[] { 0, LicenseKeyTypeNone }.Concat(new byte[8]).Append(LicenseTypeNoLicense).ToArray();
                    return tResultFlag.NOERROR;
                case LicenseCommand.SetLicenseKey:
                    return tResultFlag.WRONG_LICENSE_KEY;
                case LicenseCommand.ReleaseLicenseKey:
                    return tResultFlag.NOLICENSE;
                default:
                    return tResultFlag.NONSPECIFIC;
            }
        }
    }
}
