using System.Threading.Tasks;

namespace ReaderStartV3LicenseManagement
{
    /// <summary>
    /// An app whose licence is activated and released through the licence management dialogs
    /// </summary>
    public interface ILicenseManagement
    {
        string HardwareKey { get; set; }
        string LicenseKey { get; set; }
        string ReleaseKey { get; set; }

        Task GetHardwareKey();
        Task GetLicenseKey();
        Task SetLicenseKey();
        Task GetReleaseKey();
        Task ActivateLicense();
        Task ReleaseLicense();
    }
}
