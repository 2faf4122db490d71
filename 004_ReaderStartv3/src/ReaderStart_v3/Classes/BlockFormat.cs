namespace ReaderStartV3.Classes
{
    /// <summary>How a block of tag data is shown as text.</summary>
    public enum BlockFormat
    {
        HEX,
        ASCII,
        DEC,
        BIN,
        OCT
    }
}
