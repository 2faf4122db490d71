// Stands in for Caliburn.Micro.Screen, IActivate and IDeactivate (Caliburn.Micro 4, not served here):
// a view model with a display name that its shell or dialog manager activates and deactivates.
// No WPF type in its fields or signatures, so classes built on it load without WPF.
using System.Threading;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    public interface IActivate
    {
        bool IsActive { get; }

        Task ActivateAsync(CancellationToken cancellationToken = default);
    }

    public interface IDeactivate
    {
        Task DeactivateAsync(bool close, CancellationToken cancellationToken = default);
    }

    public class Screen : PropertyChangedBase, IActivate, IDeactivate
    {
        private string _displayName;
        private bool _isActive;

        public Screen()
        {
            _displayName = GetType().FullName;
        }

        public virtual string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsActive
        {
            get => _isActive;
            private set
            {
                _isActive = value;
                NotifyOfPropertyChange();
            }
        }

        async Task IActivate.ActivateAsync(CancellationToken cancellationToken)
        {
            if (IsActive)
                return;

            await OnActivateAsync(cancellationToken);
            IsActive = true;
        }

        async Task IDeactivate.DeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (!IsActive)
                return;

            await OnDeactivateAsync(close, cancellationToken);
            IsActive = false;
        }

        protected virtual Task OnActivateAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
