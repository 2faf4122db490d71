/*
 * Edits one device's Id, Time and Color in a dialog that closes with true or false. The
 * constructor copies the device's values into private fields and unpacks the packed RGB value. The
 * properties change only those copies and raise change notifications. OK writes the copies back to
 * the device, repacks the color and closes with true. Cancel closes with false and leaves the
 * device untouched.
 */
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Properties;
using System.Windows.Media;

namespace ReaderStartV3.ViewModels.Apps.MoBiLEAxess
{
    class MoBiLEAxessAddEditDeleteDeviceViewModel : DialogViewModel<bool>
    {
        private string _id;
        private ushort _time;
        private Color _color;
        /// <summary>
        /// Starts true so that OK stays blocked until a non-blank Id exists. The constructor
        /// overwrites it from the device's Id.
        /// </summary>
        private bool _idHasError = true;

        private readonly AppMoBiLEAxessViewModel.DeviceClass _device;

        public string Title { get; }

        public bool IsEnabled { get; }

        public bool IdIsEnabled { get; }

        public string Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    // A null, empty or whitespace-only Id counts as an error. The IDHasError
                    // setter then re-raises CanOK.
                    IDHasError = string.IsNullOrWhiteSpace(_id);
                    NotifyOfPropertyChange(nameof(Id));
                }
            }
        }

        public bool IDHasError
        {
            get { return _idHasError; }
            set
            {
                if (_idHasError != value)
                {
                    _idHasError = value;
                    NotifyOfPropertyChange(nameof(IDHasError));
                    NotifyOfPropertyChange(() => CanOK);
                }
            }
        }

        /// <summary>
        /// A null from the view is stored as 0, so the getter never returns null.
        /// </summary>
        public ushort? Time
        {
            get { return _time; }
            set
            {
                var inValue = value.HasValue ? value.Value : (ushort)0;
                if (_time != inValue)
                {
                    _time = inValue;
                    NotifyOfPropertyChange(nameof(Time));
                }
            }
        }

        public Color Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    NotifyOfPropertyChange(nameof(Color));
                }
            }
        }

        public string AddEditDeleteButtonText { get; }

        public MoBiLEAxessAddEditDeleteDeviceViewModel(AppMoBiLEAxessViewModel.DeviceClass device, EnumAddEditDelete addEditDelete)
        {
            _device = device;

            _id = device.Id;
            _idHasError = string.IsNullOrWhiteSpace(_id);
            _time = device.Time;
            // ColorValue holds red in bits 16–23, green in bits 8–15 and blue in bits 0–7. The
            // byte casts drop any higher bits. For example, 0xFF8000 gives R=255, G=128, B=0.
            _color = Color.FromRgb((byte)(device.ColorValue >> 16), (byte)(device.ColorValue >> 8), (byte)device.ColorValue);

            // In Delete mode the fields are read-only, and CanOK ignores the Id error.
            IsEnabled = addEditDelete != EnumAddEditDelete.Delete;
            IdIsEnabled = !device.IsDefault;

            // Title and button text come from the same resource, keyed by the mode's enum name. If
            // that resource is missing, the enum name itself is used.
            Title = Properties.Resources.ResourceManager.GetString(addEditDelete.ToString()) ?? addEditDelete.ToString();
            AddEditDeleteButtonText = Properties.Resources.ResourceManager.GetString(addEditDelete.ToString()) ?? addEditDelete.ToString();
        }

        public void OK()
        {
            _device.Id = _id;
            _device.Time = _time;
            // Reverses the unpacking in the constructor. For example, R=255, G=128, B=0 gives
            // 0xFF8000. Alpha is not kept.
            _device.ColorValue = ((uint)_color.R << 16) + ((uint)_color.G << 8) + (uint)_color.B;
            TryClose(true);
        }

        /// <summary>
        /// Delete can always be confirmed. Add and Edit need a non-blank Id.
        /// </summary>
        public bool CanOK => !IsEnabled || !_idHasError;

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
