/*
 * Describes update packages and the items they apply to as Caliburn.Micro bindable objects.
 * UpdateClass holds fixed package facts that its constructor sets once. It also has four
 * download-state properties for a view to bind to, and each setter raises a change notification
 * only when the value actually differs, so writing the same progress number again causes no
 * redraw. UpdateEventClass is a read-only record of an id, a name and a version.
 */
using MahApps.Metro.IconPacks;
using System.Collections.Generic;

namespace ReaderStartV3.Classes {
    public class UpdateClass : global::Caliburn.Micro.PropertyChangedBase {
        #region Constructor
        public UpdateClass(string name, VersionClass version, string file, long size, string sha256, EnumUpdateType updateType) {
            Name = name;
            Version = version;
            File = file;
            // Stored as size divided by 1024 with integer truncation, so 5000 becomes 4 and any
            // value under 1024 becomes 0.
            Size = size / 1024;
            SHA256 = sha256;
            UpdateType = updateType;
        }
        #endregion

        #region Enum
        /// <summary>
        /// Nested, so its full name is UpdateClass.EnumUpdateType, a separate type from the enum of
        /// the same name nested in UpdateEventClass.
        /// </summary>
        public enum EnumUpdateType {
            Firmware,
            Linux,
            ReaderStart,
            App
        }
        #endregion

        #region Const
        /// <summary>
        /// Static, so one value is shared by all instances rather than held per object.
        /// </summary>
        public static string RootURL = "https://updates.example/Software/RFID/";
        #endregion

        #region Field
        private PackIconMaterialKind _downloadIcon;
        private string _downloadIconToolTip;
        private bool _downloadInProgress;
        private int _downloadProgress;
        #endregion

        #region Property
        public VersionClass Version {
            get;
        }
        public string Name {
            get;
        }
        public string File {
            get;
        }
        public long Size {
            get;
        }
        public string SHA256 {
            get;
        }
        public EnumUpdateType UpdateType {
            get;
        }
        /// <summary>
        /// All four download properties use the same guard: compare, store, then notify using
        /// nameof, so renaming a property keeps the notified name in step.
        /// </summary>
        public PackIconMaterialKind DownloadIcon {
            get { return _downloadIcon; }
            set {
                if(_downloadIcon != value) {
                    _downloadIcon = value;
                    NotifyOfPropertyChange(nameof(DownloadIcon));
                }
            }
        }
        public string DownloadIconToolTip {
            get { return _downloadIconToolTip; }
            set {
                if(_downloadIconToolTip != value) {
                    _downloadIconToolTip = value;
                    NotifyOfPropertyChange(nameof(DownloadIconToolTip));
                }
            }
        }
        public bool DownloadInProgress {
            get { return _downloadInProgress; }
            set {
                if(_downloadInProgress != value) {
                    _downloadInProgress = value;
                    NotifyOfPropertyChange(nameof(DownloadInProgress));

                }
            }
        }
        public int DownloadProgress {
            get { return _downloadProgress; }
            set {
                if(_downloadProgress != value) {
                    _downloadProgress = value;
                    NotifyOfPropertyChange(nameof(DownloadProgress));
                }
            }
        }
        /// <summary>
        /// Getter only, so the list reference is fixed, but any holder can add to or clear its
        /// contents, and it starts empty.
        /// </summary>
        public List<string> IDs { get; } = new List<string>();
        #endregion
    }

    /// <summary>
    /// The debugger shows ID and Name together, which tells instances apart in watch windows.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ID}, {Name}")]
    public class UpdateEventClass : global::Caliburn.Micro.PropertyChangedBase {
        #region Constructor
        public UpdateEventClass(string id, string name, VersionClass version) {
            ID = id;
            Name = name;
            Version = version;
        }
        #endregion

        #region Const
        public static string ReaderStartUUID = "8498EB66-4962-4CB6-9D56-FB052E9D51FD";

        #endregion

        #region Property
        public string ID {
            get;
        }
        public VersionClass Version {
            get;
        }
        public string Name {
            get;
        }
        #endregion

        #region Enum
        /// <summary>
        /// Referenced as UpdateEventClass.EnumUpdateType, which keeps it apart from the
        /// Firmware/Linux/ReaderStart/App enum in UpdateClass.
        /// </summary>
        public enum EnumUpdateType {
            Instance,
            Reader,
        }
        #endregion
    }
}
