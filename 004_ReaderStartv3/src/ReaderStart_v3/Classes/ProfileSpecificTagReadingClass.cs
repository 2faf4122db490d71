/*
 * Holds bindable statistics for one tag-reading profile: inventory and read counts, the RSSI
 * range, VSWR and isolation ranges, time, error rate, an error level shown as a brush, and errors
 * broken down by frequency and error type. Every setter raises PropertyChanged through
 * Caliburn.Micro. The computed RSSIDelta and ErrorLevelBrush are announced by the setters they
 * depend on. AddError fills the nested FrequencyErrorClass and ErrorClass entries and recomputes
 * each type's share within its frequency. Two objects are equal when their profile numbers match,
 * whatever their counters hold.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    internal class ProfileSpecificTagReadingClass : PropertyChangedBase
    {
        private byte _profile;
        private string _description;
        private uint _inventories;
        private byte _rssi;
        private byte _minRSSI;
        private byte _maxRSSI;
        private uint _readsSuccessful;
        private uint _readsError;
        /// <summary>
        /// The VSWR and isolation fields start as NaN rather than 0, so a value that was never set
        /// stays distinct from a measured zero.
        /// </summary>
        private double _minVSWR = double.NaN;
        private double _maxVSWR = double.NaN;
        private double _minIsolation = double.NaN;
        private double _maxIsolation = double.NaN;
        private double _minIsolation2 = double.NaN;
        private double _maxIsolation2 = double.NaN;
        private EnumErrorLevel _errorLevel;
        private double _time;
        private double _errorRate;
        private BindableCollection<FrequencyErrorClass> _frequencyErrors;
        /// <summary>
        /// New rows start out checked and enabled.
        /// </summary>
        private bool _checked = true;
        private bool _enabled = true;

        /// <summary>
        /// Only the profile and description are set here. Counters start at zero, and
        /// FrequencyErrors stays null until it is assigned, so AddError does nothing until then.
        /// </summary>
        public ProfileSpecificTagReadingClass(string description, byte profile)
        {
            _description = description;
            _profile = profile;
        }

        public byte Profile
        {
            get => _profile;

            set
            {
                if (_profile != value)
                {
                    _profile = value;
                    NotifyOfPropertyChange(nameof(Profile));
                }
            }
        }

        public string Description
        {
            get => _description;

            set
            {
                if (_description != value)
                {
                    _description = value;
                    NotifyOfPropertyChange(nameof(Description));
                }
            }
        }

        public uint Inventories
        {
            get => _inventories;

            set
            {
                if (_inventories != value)
                {
                    _inventories = value;
                    NotifyOfPropertyChange(nameof(Inventories));
                }
            }
        }

        public byte RSSI
        {
            get => _rssi;

            set
            {
                if (_rssi != value)
                {
                    _rssi = value;
                    NotifyOfPropertyChange(nameof(RSSI));
                }
            }
        }

        public byte MinRSSI
        {
            get => _minRSSI;

            set
            {
                if (_minRSSI != value)
                {
                    _minRSSI = value;
                    NotifyOfPropertyChange(nameof(MinRSSI));
                    // RSSIDelta has no setter, so each setter it depends on must announce it;
                    // without this line the view would keep showing an out-of-date delta.
                    NotifyOfPropertyChange(() => RSSIDelta);
                }
            }
        }

        public byte MaxRSSI
        {
            get => _maxRSSI;

            set
            {
                if (_maxRSSI != value)
                {
                    _maxRSSI = value;
                    NotifyOfPropertyChange(nameof(MaxRSSI));
                    // The maximum feeds RSSIDelta as well, so it is announced here too.
                    NotifyOfPropertyChange(() => RSSIDelta);
                }
            }
        }

        /// <summary>
        /// The subtraction is done in int so that a minimum above the maximum cannot wrap around as
        /// a byte. With min 40 and max 55 the result is 15; with min 60 and max 50 it is |−10| =
        /// 10.
        /// </summary>
        public byte RSSIDelta => (byte)Math.Abs((int)_maxRSSI - _minRSSI);

        public uint ReadsSuccessful
        {
            get => _readsSuccessful;

            set
            {
                if (_readsSuccessful != value)
                {
                    _readsSuccessful = value;
                    NotifyOfPropertyChange(nameof(ReadsSuccessful));
                }
            }
        }

        public uint ReadsError
        {
            get => _readsError;

            set
            {
                if (_readsError != value)
                {
                    _readsError = value;
                    NotifyOfPropertyChange(nameof(ReadsError));
                }
            }
        }

        public double MinVSWR
        {
            get => _minVSWR;

            set
            {
                // These double setters have no equality check, so they notify on every assignment.
                // For NaN a check like that could never match anyway, because NaN != NaN is true.
                _minVSWR = value;
                NotifyOfPropertyChange(nameof(MinVSWR));
            }
        }

        public double MaxVSWR
        {
            get => _maxVSWR;

            set
            {
                _maxVSWR = value;
                NotifyOfPropertyChange(nameof(MaxVSWR));
            }
        }

        public double MinIsolation
        {
            get => _minIsolation;

            set
            {
                _minIsolation = value;
                NotifyOfPropertyChange(nameof(MinIsolation));
            }
        }

        public double MaxIsolation
        {
            get => _maxIsolation;

            set
            {
                _maxIsolation = value;
                NotifyOfPropertyChange(nameof(MaxIsolation));
            }
        }

        public double MinIsolation2
        {
            get => _minIsolation2;

            set
            {
                _minIsolation2 = value;
                NotifyOfPropertyChange(nameof(MinIsolation2));
            }
        }

        public double MaxIsolation2
        {
            get => _maxIsolation2;

            set
            {
                _maxIsolation2 = value;
                NotifyOfPropertyChange(nameof(MaxIsolation2));
            }
        }

        public EnumErrorLevel ErrorLevel
        {
            get => _errorLevel;

            set
            {
                if (_errorLevel != value)
                {
                    _errorLevel = value;
                    NotifyOfPropertyChange(nameof(ErrorLevel));
                    // ErrorLevelBrush is computed only from _errorLevel, so it is announced
                    // whenever the level changes.
                    NotifyOfPropertyChange(() => ErrorLevelBrush);
                }
            }
        }

        public Brush ErrorLevelBrush
        {
            get
            {
                // OK, Warning and Error map to shared brushes in Globals.GlobalBrushes. None and
                // any undefined value fall through to a transparent brush.
                return _errorLevel switch
                {
                    EnumErrorLevel.OK => Globals.GlobalBrushes.StatusViewGoingBrush,
                    EnumErrorLevel.Warning => Globals.GlobalBrushes.StatusViewWarningBrush,
                    EnumErrorLevel.Error => Globals.GlobalBrushes.StatusViewErrorBrush,
                    _ => Brushes.Transparent
                };
            }
        }

        public double Time
        {
            get => _time;

            set
            {
                _time = value;
                NotifyOfPropertyChange(nameof(Time));
            }
        }

        public double ErrorRate
        {
            get => _errorRate;

            set
            {
                _errorRate = value;
                NotifyOfPropertyChange(nameof(ErrorRate));
            }
        }

        public BindableCollection<FrequencyErrorClass> FrequencyErrors
        {
            get => _frequencyErrors;

            set
            {
                // Replacing the whole collection notifies here. Items added to the current
                // collection are announced by BindableCollection itself.
                _frequencyErrors = value;
                NotifyOfPropertyChange(nameof(FrequencyErrors));
            }
        }

        public bool Checked
        {
            get => _checked;

            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    NotifyOfPropertyChange(nameof(Checked));
                }
            }
        }

        public bool Enabled
        {
            get => _enabled;

            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    NotifyOfPropertyChange(nameof(Enabled));
                }
            }
        }

        /// <summary>
        /// Counts one error of errorType at the given frequency. It finds or creates the frequency
        /// entry and raises its total, then finds or creates the type entry inside it and raises
        /// that count, then recomputes every type's share of the frequency total. Example: errors
        /// "A", "A", "B" at one frequency give a total of 3 and shares of 66.67 and 33.33. Lookups
        /// are linear, and error types are matched by ordinal, case-sensitive string equality.
        /// </summary>
        public void AddError(uint frequency, string errorType)
        {
            // When no collection has been assigned, the error is dropped without any notice.
            if (FrequencyErrors != null)
            {
                var errorPerFrequency = FrequencyErrors.FirstOrDefault(c => c.Frequency == frequency);

                if (errorPerFrequency is null)
                {
                    errorPerFrequency = new FrequencyErrorClass(frequency);
                    FrequencyErrors.Add(errorPerFrequency);
                }

                // The frequency total must be raised before the percentages are recomputed below;
                // otherwise each share would be divided by the old total.
                errorPerFrequency.ErrorCount++;

                var error = errorPerFrequency.Errors.FirstOrDefault(c => c.Error == errorType);

                if (error is null)
                {
                    error = new ErrorClass(errorType);
                    errorPerFrequency.Errors.Add(error);
                }

                error.ErrorCount++;

                // Caliburn.Micro's Apply runs the lambda on each error type in this frequency.
                // Only the types' Percentage values change; the frequency entry's own Percentage
                // is not set here.
                errorPerFrequency.Errors.Apply(c => c.Percentage = (c.ErrorCount * 100.0) / errorPerFrequency.ErrorCount);
            }
        }

        /// <summary>
        /// One error type within a frequency: its name, how many times it occurred there, and its
        /// share of that frequency's total as a percentage from 0 to 100.
        /// </summary>
        internal class ErrorClass : PropertyChangedBase
        {
            private string _error;
            private uint _errorCount;
            private double _percentage;

            public ErrorClass(string error)
            {
                _error = error;
            }

            public string Error
            {
                get => _error;

                set
                {
                    if (_error != value)
                    {
                        _error = value;
                        NotifyOfPropertyChange(nameof(Error));
                    }
                }
            }

            public uint ErrorCount
            {
                get => _errorCount;

                set
                {
                    _errorCount = value;
                    NotifyOfPropertyChange(nameof(ErrorCount));
                }
            }

            public double Percentage
            {
                get => _percentage;

                set
                {
                    _percentage = value;
                    NotifyOfPropertyChange(nameof(Percentage));
                }
            }
        }

        /// <summary>
        /// Errors seen at one frequency, identified by the read-only Frequency. IsExpanded holds
        /// the expanded state of the row for the view.
        /// </summary>
        internal class FrequencyErrorClass : PropertyChangedBase
        {
            private uint _errorCount;
            private double _percentage;
            private bool _isExpanded;

            public FrequencyErrorClass(uint frequency)
            {
                Frequency = frequency;
            }

            public uint ErrorCount
            {
                get => _errorCount;

                set
                {
                    _errorCount = value;
                    NotifyOfPropertyChange(nameof(ErrorCount));
                }
            }

            public double Percentage
            {
                get => _percentage;

                set
                {
                    _percentage = value;
                    NotifyOfPropertyChange(nameof(Percentage));
                }
            }

            public bool IsExpanded
            {
                get => _isExpanded;

                set
                {
                    if (_isExpanded != value)
                    {
                        _isExpanded = value;
                        NotifyOfPropertyChange(nameof(IsExpanded));
                    }
                }
            }

            public uint Frequency { get; }

            /// <summary>
            /// The collection is created once per entry and never replaced, so AddError can add to
            /// it without a null check.
            /// </summary>
            public BindableCollection<ErrorClass> Errors { get; } = new BindableCollection<ErrorClass>();
        }

        /// <summary>
        /// None is value 0 and so the level of a new object, which is shown with the transparent
        /// brush.
        /// </summary>
        public enum EnumErrorLevel
        {
            None,
            OK,
            Warning,
            Error
        }

        /// <summary>
        /// Only the profile number is compared; description, counters and error lists play no part
        /// in equality.
        /// </summary>
        private bool Equals(ProfileSpecificTagReadingClass other)
        {
            return _profile == other._profile;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj.GetType() == GetType() && Equals((ProfileSpecificTagReadingClass)obj);
        }

        public override int GetHashCode()
        {
            // The hash comes from the same field as Equals, so equal objects get equal hash codes.
            return _profile.GetHashCode();
        }

        public static bool operator ==(ProfileSpecificTagReadingClass left, ProfileSpecificTagReadingClass right)
        {
            // The static object.Equals returns true for two nulls and false when only one side is
            // null.
            return Equals(left, right);
        }

        public static bool operator !=(ProfileSpecificTagReadingClass left, ProfileSpecificTagReadingClass right)
        {
            return !Equals(left, right);
        }
    }
}
