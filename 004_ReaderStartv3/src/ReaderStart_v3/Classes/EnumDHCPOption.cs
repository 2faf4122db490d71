namespace ReaderStartV3.Classes
{
    /// <summary>
    /// DHCP option codes (RFC 2132, RFC 4702)
    /// </summary>
    public enum EnumDHCPOption : byte
    {
        SubnetMask = 1,
        Hostname = 12,
        LeaseTime = 51,
        MessageType = 53,
        ServerIdentifier = 54,
        ClientFQDN = 81,
        EndOption = 255
    }
}
