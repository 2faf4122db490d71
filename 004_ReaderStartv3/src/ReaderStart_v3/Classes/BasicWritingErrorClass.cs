/*
 * Holds one writing error for display: a message, how often it occurred, and a fractional value.
 * Changes are reported through Caliburn.Micro property notifications. ProgressBarErrorValue is
 * derived from ErrorValue as a percentage, so ErrorValue's setter announces both.
 */
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    public class BasicWritingErrorClass : PropertyChangedBase
    {
        private string _errorMessage;
        private uint _errorCount;
        private double _errorValue;

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                // The string != compares contents, so assigning an equal message raises no
                // notification.
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    NotifyOfPropertyChange(nameof(ErrorMessage));
                }
            }
        }

        public uint ErrorCount
        {
            get => _errorCount;
            set
            {
                if (_errorCount != value)
                {
                    _errorCount = value;
                    NotifyOfPropertyChange(nameof(ErrorCount));
                }
            }
        }

        public double ErrorValue
        {
            get => _errorValue;
            set
            {
                // Unlike the other setters there is no equality guard: every assignment notifies,
                // even with an unchanged value.
                _errorValue = value;
                NotifyOfPropertyChange(nameof(ErrorValue));
                // Needed because ProgressBarErrorValue has no setter of its own. Without this
                // line, a bound progress bar would keep showing the old percentage.
                NotifyOfPropertyChange(() => ProgressBarErrorValue);
            }
        }

        public double ProgressBarErrorValue
        {
            // Scales to a percentage: an ErrorValue of 0.25 gives 25.
            get => (_errorValue * 100 );
        }

        /// <summary>
        /// Assigns the fields directly, so construction raises no notifications. ErrorValue starts
        /// at 0, making ProgressBarErrorValue 0 until set.
        /// </summary>
        public BasicWritingErrorClass(string errorMessage, uint errorCount)
        {
            _errorMessage = errorMessage;
            _errorCount = errorCount;
        }
    }
}
