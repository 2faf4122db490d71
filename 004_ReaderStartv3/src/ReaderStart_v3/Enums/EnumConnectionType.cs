/*
 * Ways the reader can be connected, with None for no connection.
 */
namespace ReaderStartV3.Enums
{
    public enum EnumConnectionType
    {
        None,
        COM,
        USB,
        ETH
    }
}
