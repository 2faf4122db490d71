namespace ReaderStartV3.Classes
{
    /// <summary>
    /// Type of a status message (StatusDataClass)
    /// </summary>
    public enum EnumMessageType
    {
        Info,
        Error,
        Warning,
        Going,
        Debug,
        DebugError
    }
}
