/*
 * Serves as an abstract base for app entries that implement IAppContract and notify bound views
 * through Caliburn.Micro. Its status flags raise PropertyChanged only when the value actually
 * changes. Its lifecycle hooks return completed tasks until a subclass overrides them. Equality
 * and hashing rest only on UUID and the exact runtime type.
 */
using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderStartV3Contracts;

namespace ReaderStartV3.Classes
{
    internal abstract class AppClass : PropertyChangedBase, IAppContract
    {
        /// <summary>
        /// Fixed UUID strings for particular apps. Equality compares UUIDs case-sensitively, so a
        /// UUID with different letter case would not match these.
        /// </summary>
        public static class UUIDs
        {
            public const string AccessManager = "EC5BD95F-1296-4F94-957F-897219748C9C";
            public const string TorvozoEthernet = "156EF677-B2BF-47A2-BB18-81455695A742";
            public const string TagBlower = "786E42EE-3A8F-4FFE-BA2E-81866302BDC2";
            public const string ProfinetIO = "D93F7187-7A5B-47D1-AA1D-9B68E10445AF";
            public const string CrossTalk = "E0D8AB77-1A0C-4605-AA46-22E538AE1451";
            public const string SJ5511 = "BB329CD6-B256-4C32-AD43-7484F2FBAE3D";
            public const string MoBiLEAxess = "A58E5500-B1E0-4E1C-A0D7-D64A298AE992";
        }

        /// <summary>
        /// Nullable, so the flag can stay unset; assigning null again counts as no change and
        /// raises nothing.
        /// </summary>
        private bool? _isAlive;
        private bool? _autoStart;
        private bool _isBusy;
        /// <summary>
        /// Starts true, so a new instance reports enabled before anything assigns it.
        /// </summary>
        private bool _isEnabled = true;
        private bool _forceEnableView;

        protected AppClass()
        {
        }

        public bool UseInternalLicenseManagement { get; set; }

        public ushort AppID { get; set; }
        public string UUID { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }

        public bool? IsAlive
        {
            get => _isAlive;
            set
            {
                // Skipping equal values keeps bindings from getting redundant notifications; each
                // notifying property uses the same guard.
                if (_isAlive != value)
                {
                    _isAlive = value;
                    NotifyOfPropertyChange(nameof(IsAlive));
                }
            }
        }

        public bool? AutoStart
        {
            get => _autoStart;
            set
            {
                if (_autoStart != value)
                {
                    _autoStart = value;
                    NotifyOfPropertyChange(nameof(AutoStart));
                }
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange(nameof(IsBusy));
                }
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    NotifyOfPropertyChange(nameof(IsEnabled));
                }
            }
        }

        public bool ForceEnableView
        {
            get => _forceEnableView;
            set
            {
                if (_forceEnableView != value)
                {
                    _forceEnableView = value;
                    NotifyOfPropertyChange(nameof(ForceEnableView));
                }
            }
        }

        public int Timeout { get; set; } = -1;

        /// <summary>
        /// An unoverridden hook finishes at once when awaited.
        /// </summary>
        public virtual Task DoAfterStart() => Task.CompletedTask;

        public virtual Task DoBeforeStop() => Task.CompletedTask;

        public virtual Task DoAfterStop() => Task.CompletedTask;

        public virtual System.Threading.Tasks.Task DoOnActivate() => Task.CompletedTask;

        public virtual System.Threading.Tasks.Task DoOnDeactivate() => Task.CompletedTask;

        private bool Equals(IAppContract other)
        {
            // Ordinal, case-sensitive comparison; two null UUIDs count as equal.
            return string.Equals(UUID, other.UUID);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so two different subclasses with the same UUID
            // are unequal and the relation stays symmetric.
            return obj.GetType() == GetType() && Equals((IAppContract)obj);
        }

        public override int GetHashCode()
        {
            // Uses only UUID, matching Equals; a null UUID hashes to 0.
            return UUID?.GetHashCode() ?? 0;
        }

        public static bool operator ==(AppClass left, AppClass right)
        {
            // Resolves to the static object.Equals, which handles null on either side before
            // calling the override.
            return Equals(left, right);
        }

        public static bool operator !=(AppClass left, AppClass right)
        {
            return !Equals(left, right);
        }
    }
}
