/*
 * Holds one uid and IP address pair as settable strings without change notification.
 */
namespace ReaderStartV3.Classes
{
    public class AccessManagerImportIpAddressClass
    {
        public string Uid { get; set; }
        public string IpAddress { get; set; }
    }
}
