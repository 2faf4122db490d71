/*
 * Holds three independent on/off flags, Left, Center and Right, as bindable state. Each setter
 * raises a change notification through Caliburn.Micro's PropertyChangedBase only when the stored
 * value actually changes, so writing the same value again raises no event.
 */
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    public class EVSANEXAntennaDirectionClass : PropertyChangedBase
    {
        private bool _left;
        public bool Left
        {
            get => this._left;
            set
            {
                // Nothing here keeps the three flags exclusive: setting Left does not clear Center
                // or Right, so any mix of them can be true.
                if (this._left != value)
                {
                    this._left = value;
                    this.NotifyOfPropertyChange(() => this.Left);
                }
            }
        }
        private bool _center;
        public bool Center
        {
            get => this._center;
            set
            {
                if (this._center != value)
                {
                    this._center = value;
                    this.NotifyOfPropertyChange(() => this.Center);
                }
            }
        }
        private bool _right;
        public bool Right
        {
            get => this._right;
            set
            {
                if (this._right != value)
                {
                    this._right = value;
                    this.NotifyOfPropertyChange(() => this.Right);
                }
            }
        }
    }
}
