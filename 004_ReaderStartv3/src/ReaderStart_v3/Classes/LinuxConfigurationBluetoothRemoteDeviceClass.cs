/*
 * Immutable pair of name and MAC strings, both set only by the constructor and stored without any
 * checks.
 */
namespace ReaderStartV3.Classes
{
    public class LinuxConfigurationBluetoothRemoteDeviceClass
    {
        public LinuxConfigurationBluetoothRemoteDeviceClass(string name, string mac)
        {
            Name = name;
            MAC = mac;
        }

        public string Name { get; }
        public string MAC { get; }
    }
}
