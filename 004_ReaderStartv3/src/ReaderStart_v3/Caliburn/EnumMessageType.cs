/*
 * Names the kinds of message that CaliburnMessageClass carries. The members have no explicit
 * values, so they are numbered from zero in order, and reordering them changes their numbers.
 */
namespace ReaderStartV3.Caliburn
{
    /// <summary>
    /// Messages published through the event aggregator
    /// </summary>
    public enum EnumMessageType
    {
        ReaderConnected,
        ReaderDisconnected,
        LicenseKeyChanged,
        LicenseKeyChangedInternal,
        LinuxModuleHasChanged,
        LoadFactoryDefaults,
        NoCommunicationStandard,
        UnlockPasswordEntered,
        DirectModePasswordEntered,
        UpdateWindowTitle
    }
}
