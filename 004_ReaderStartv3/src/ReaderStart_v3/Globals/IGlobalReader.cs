/*
 * Declares what the program reads about the connected reader through one contract. It covers the
 * library's CRRU4 handle, connection and secure-login state, version numbers, fitted hardware,
 * port and I/O counts, power limits and identity strings. It also declares three asynchronous
 * calls for the INI data and the extended result flag.
 */
using Caliburn.Micro;
using ReaderStartV3.Classes;
using RRU4DotNet;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ReaderStartV3.Globals
{
    /// <summary>
    /// The connected reader and what it reports about itself (implemented by GlobalReader)
    /// </summary>
    public interface IGlobalReader
    {
        CRRU4 Reader { get; }

        bool IsConnected { get; set; }
        bool IsSecureConnected { get; set; }
        string SecureConnectedUsername { get; set; }

        /// <summary>
        /// The four version properties are get-only here, unlike most members, so callers can read
        /// them through this interface but not set them.
        /// </summary>
        VersionClass FirmwareVersion { get; }
        VersionClass EVSANEXFirmwareVersion { get; }
        VersionClass LinuxModuleFirmwareVersion { get; }
        VersionClass LinuxKernelVersion { get; }

        bool HasLinuxModule { get; set; }
        bool HasEVSANEX { get; set; }
        bool HasHighEndLED { get; set; }
        bool HasBasicLED { get; set; }

        int NumberOfAntennaPorts { get; set; }
        int NumberOfGPIs { get; set; }
        int NumberOfGPOs { get; set; }
        List<GPIOInputClass> Inputs { get; set; }
        List<GPIOOutputClass> Outputs { get; set; }

        /// <summary>
        /// Nullable, unlike the three per-bandwidth maximum powers below, so an implementation can
        /// leave it without a value.
        /// </summary>
        int? PortPowerLimit { get; set; }
        int Tx40MaxPortPower { get; set; }
        int Tx80MaxPortPower { get; set; }
        int Tx160MaxPortPower { get; set; }
        bool SJCPresent { get; set; }

        string ReaderSerialNumber { get; set; }
        string ReaderTypeNumber { get; set; }
        string ReaderTypeNumberClean { get; set; }
        string ReaderTypeDescription { get; set; }

        BindableCollection<CommunicationStandardClass> CommunicationStandards { get; set; }
        BindableCollection<LinuxConfigurationClass> LinuxModuleConfigurations { get; set; }

        Task RefreshINIDataTask();
        /// <summary>
        /// Reports its outcome in the returned tuple instead of a plain value: ok, the flag mask
        /// read, and a message text.
        /// </summary>
        Task<(bool ok, tExtendedResultFlagMask extendedResultFlag, string message)> GetExtendedResultFlag();
        /// <summary>
        /// Answers with ok and a message only; the mask written is the one passed in.
        /// </summary>
        Task<(bool ok, string message)> SetExtendedResultFlag(tExtendedResultFlagMask extendedResultFlagMask);
    }
}
