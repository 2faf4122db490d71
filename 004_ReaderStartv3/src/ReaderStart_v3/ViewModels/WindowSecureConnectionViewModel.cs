/*
 * Collects credentials for a secure reader connection and closes with a (Username, Password) pair.
 * The second item is either the typed password or, in key file mode, the key file path. Choosing a
 * key file checks that the file exists. A confirmed key file is stored as the current one in
 * ApplicationSettings and moved to the front of the remembered list there. CanOK is recomputed
 * whenever the user name, the mode or the key file check changes.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using Caliburn.Micro;
using Microsoft.Win32;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Globals;

namespace ReaderStartV3.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowSecureConnectionViewModel : DialogViewModel<(string Username, string Password)>
    {
        /// <summary>
        /// Defaults are user root, password mode and an empty password; the key file counts as
        /// invalid until an existing one is set.
        /// </summary>
        private string _username = "root";
        private bool _passwordChecked = true;
        private bool _keyFileChecked;
        private string _password = string.Empty;
        private string _keyFile;
        private bool _keyFileHasError = true;

        [ImportingConstructor]
        public WindowSecureConnectionViewModel(ApplicationSettings applicationSettings)
        {
            ApplicationSettings = applicationSettings;
            // Goes through the setter so the stored path is checked with File.Exists; a null
            // stored path leaves the key file unset and invalid.
            KeyFile = ApplicationSettings.SecureConnectionKeyFile;
        }

        public void BrowseKeyFile()
        {
            // Starts in the current key file's folder. A blank path, or a folder that no longer
            // exists, falls back to the dialog's default.
            var initialDirectory = Path.GetDirectoryName(string.IsNullOrWhiteSpace(_keyFile) ? null : _keyFile) ?? string.Empty;
            if (!Directory.Exists(initialDirectory))
            {
                initialDirectory = string.Empty;
            }
            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = initialDirectory
            };
            if (openFileDialog.ShowDialog(Application.Current.MainWindow) == true)
            {
                KeyFile = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Needs a non-blank user name and either password mode (an empty password is accepted) or
        /// key file mode with an existing file. With neither mode checked, OK stays disabled.
        /// </summary>
        public bool CanOK => !string.IsNullOrWhiteSpace(_username) && (_passwordChecked || (_keyFileChecked && !_keyFileHasError));

        public void OK()
        {
            string pwd;
            // Password mode wins even if KeyFileChecked is also set.
            if (_passwordChecked)
            {
                pwd = _password;
            }
            else if (_keyFile != null && _keyFile.Length != 0)
            {
                ApplicationSettings.SecureConnectionKeyFile = _keyFile;
                var index = ApplicationSettings.SecureConnectionKeyFiles.IndexOf(_keyFile);
                // The list is kept most recent first. Index 0 is left alone, a later entry is
                // moved to the front, and an unknown path is inserted at the front; both changes
                // are marshalled to the UI thread.
                if (index > 0)
                {
                    Execute.OnUIThread(() => ApplicationSettings.SecureConnectionKeyFiles.Move(index, 0));
                }
                else if (index == -1)
                {
                    Execute.OnUIThread(() => ApplicationSettings.SecureConnectionKeyFiles.Insert(0, _keyFile));
                }

                pwd = _keyFile;
            }
            else
            {
                // With a null or empty key file the pair is returned without touching the
                // settings.
                pwd = _keyFile;
            }

            TryClose((_username, pwd));
        }

        public void Cancel()
        {
            // Closes with two nulls, which an OK result never yields, since OK requires a
            // non-blank user name.
            TryClose(default((string, string)));
        }

        public void ClearKeyFiles()
        {
            ApplicationSettings.SecureConnectionKeyFiles.Clear();
        }

        public string Username
        {
            get => _username;
            set
            {
                if (_username != value)
                {
                    _username = value;
                    NotifyOfPropertyChange(nameof(Username));
                    NotifyOfPropertyChange(() => CanOK);
                }
            }
        }

        public bool PasswordChecked
        {
            get => _passwordChecked;
            set
            {
                if (_passwordChecked != value)
                {
                    _passwordChecked = value;
                    NotifyOfPropertyChange(nameof(PasswordChecked));
                    NotifyOfPropertyChange(() => CanOK);
                }
            }
        }

        public bool KeyFileChecked
        {
            get => _keyFileChecked;
            set
            {
                if (_keyFileChecked != value)
                {
                    _keyFileChecked = value;
                    NotifyOfPropertyChange(nameof(KeyFileChecked));
                    NotifyOfPropertyChange(() => CanOK);
                }
            }
        }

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

        public string KeyFile
        {
            get => _keyFile;
            set
            {
                if (_keyFile != value)
                {
                    _keyFile = value;
                    // Every path change re-checks existence, and KeyFileHasError in turn refreshes
                    // CanOK.
                    KeyFileHasError = !File.Exists(_keyFile);
                    NotifyOfPropertyChange(nameof(KeyFile));
                }
            }
        }

        public bool KeyFileHasError
        {
            get => _keyFileHasError;
            set
            {
                if (_keyFileHasError != value)
                {
                    _keyFileHasError = value;
                    NotifyOfPropertyChange(nameof(KeyFileHasError));
                    NotifyOfPropertyChange(() => CanOK);
                }
            }
        }

        public ApplicationSettings ApplicationSettings { get; }
    }
}
