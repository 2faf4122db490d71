namespace ReaderStartV3.Classes
{
    /// <summary>How the data text of a Gen2 test is turned into bytes.</summary>
    public enum EnumConversionType
    {
        HEX,
        ASCII
    }
}
