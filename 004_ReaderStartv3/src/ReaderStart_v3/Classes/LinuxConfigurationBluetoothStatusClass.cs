/*
 * Holds a Bluetooth status text and the remote devices as bindable properties that notify through
 * the Caliburn.Micro base.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    public class LinuxConfigurationBluetoothStatusClass : PropertyChangedBase
    {
        private string _status;
        public string Status
        {
            get => _status;
            set
            {
                if (_status != value)
                {
                    _status = value;
                    NotifyOfPropertyChange(nameof(Status));
                }
            }
        }

        private List<LinuxConfigurationBluetoothRemoteDeviceClass> _remoteDevices;
        public List<LinuxConfigurationBluetoothRemoteDeviceClass> RemoteDevices
        {
            get => _remoteDevices;
            set
            {
                // Notifies on every assignment, even of the same list, but adding or removing
                // items raises nothing, so a new list has to be assigned.
                _remoteDevices = value;
                NotifyOfPropertyChange(nameof(RemoteDevices));
            }
        }
    }
}
