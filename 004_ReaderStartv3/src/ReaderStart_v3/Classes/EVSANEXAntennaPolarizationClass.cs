/*
 * Holds four independent polarization flags, RHCP, LHCP, HP and VP, as bindable state. Each setter
 * stores the new value and notifies Caliburn.Micro listeners only when it differs from the current
 * one, so repeated writes of the same value raise no event.
 */
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    public class EVSANEXAntennaPolarizationClass : PropertyChangedBase
    {
        private bool _rhcp;
        public bool RHCP
        {
            get => this._rhcp;
            set
            {
                if (this._rhcp != value)
                {
                    this._rhcp = value;
                    // The lambda form takes the property name from the expression, so renaming the
                    // property keeps the notification in step with it.
                    this.NotifyOfPropertyChange(() => this.RHCP);
                }
            }
        }
        private bool _lhcp;
        public bool LHCP
        {
            get => this._lhcp;
            set
            {
                if (this._lhcp != value)
                {
                    this._lhcp = value;
                    this.NotifyOfPropertyChange(() => this.LHCP);
                }
            }
        }
        private bool _hp;
        public bool HP
        {
            get => this._hp;
            set
            {
                // As with the other flags, no setter clears the others, so several of them can be
                // true at once.
                if (this._hp != value)
                {
                    this._hp = value;
                    this.NotifyOfPropertyChange(() => this.HP);
                }
            }
        }
        private bool _vp;
        public bool VP
        {
            get => this._vp;
            set
            {
                if (this._vp != value)
                {
                    this._vp = value;
                    this.NotifyOfPropertyChange(() => this.VP);
                }
            }
        }
    }
}
