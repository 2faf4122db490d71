/*
 * Links a read point to an input under a fixed Id, raising change notification when either link is
 * replaced so that bound views update.
 */
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    public class AccessManagerReadPointInputClass : PropertyChangedBase
    {
        public int Id { get; }

        private AccessManagerReadPointClass _readPoint;
        public AccessManagerReadPointClass ReadPoint
        {
            get { return _readPoint; }
            set
            {
                // Assigning a value that is the same as before raises no notification.
                if (_readPoint != value)
                {
                    _readPoint = value;
                    NotifyOfPropertyChange(nameof(ReadPoint));
                }
            }
        }

        private AccessManagerInputClass _input;
        public AccessManagerInputClass Input
        {
            get { return _input; }
            set
            {
                if (_input != value)
                {
                    _input = value;
                    NotifyOfPropertyChange(nameof(Input));
                }
            }
        }

        public AccessManagerReadPointInputClass(int id, AccessManagerReadPointClass readPoint, AccessManagerInputClass input)
        {
            Id = id;
            // The constructor goes through the setters, which notify, although no handler can be
            // attached yet.
            ReadPoint = readPoint;
            Input = input;
        }
    }
}
