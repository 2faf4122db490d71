/*
 * Keeps the GSM modem settings as bindable properties. Each setter stores the value as given,
 * without checks, and raises a change notification through the Caliburn.Micro base only when the
 * new value differs.
 */
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    public class LinuxConfigurationGSMClass : PropertyChangedBase
    {
        private bool _autoStart;
        public bool AutoStart
        {
            get => _autoStart;
            set
            {
                // The comparison keeps a repeated assignment of the same value from notifying
                // bindings again.
                if (_autoStart != value)
                {
                    _autoStart = value;
                    NotifyOfPropertyChange(nameof(AutoStart));
                }
            }
        }

        private string _pin;
        public string PIN
        {
            get => _pin;
            set
            {
                // Strings compare by ordinal value, so null and an empty string count as
                // different, and each switch between them notifies.
                if (_pin != value)
                {
                    _pin = value;
                    NotifyOfPropertyChange(nameof(PIN));
                }
            }
        }

        private string _apn;
        public string APN
        {
            get => _apn;
            set
            {
                if (_apn != value)
                {
                    _apn = value;
                    NotifyOfPropertyChange(nameof(APN));
                }
            }
        }

        private string _username;
        public string Username
        {
            get => _username;
            set
            {
                if (_username != value)
                {
                    _username = value;
                    NotifyOfPropertyChange(nameof(Username));
                }
            }
        }

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                if (_password != value)
                {
                    _password = value;
                    NotifyOfPropertyChange(nameof(Password));
                }
            }
        }
    }
}
