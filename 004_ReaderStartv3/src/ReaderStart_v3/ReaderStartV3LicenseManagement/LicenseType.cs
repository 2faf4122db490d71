namespace ReaderStartV3LicenseManagement
{
    /// <summary>
    /// Licence type byte an app reports with its licence key (display only; the app on the reader enforces its licence)
    /// </summary>
    public enum LicenseType : byte
    {
        Unknown = 0,
        NotValid = 1,
        NoLicense = 2,
        WirelessUnknown = 3,
        ReaderStart = 4,
        LTNone = 5
    }
}
