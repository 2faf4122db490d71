namespace ReaderStartV3LicenseManagement
{
    /// <summary>
    /// Licence key type byte an app reports with its licence key
    /// </summary>
    public enum LicenseKeyType : byte
    {
        Unknown = 0,
        None = 1,
        LicenseKey = 2,
        LicenseFile = 255
    }
}
