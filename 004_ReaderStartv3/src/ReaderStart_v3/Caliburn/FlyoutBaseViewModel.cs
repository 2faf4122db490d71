using System.Windows;
using Caliburn.Micro;
using MahApps.Metro.Controls;

namespace ReaderStartV3.Caliburn
{
    /// <summary>
    /// A view model that the main window shows in a flyout when it is published through the event aggregator;
    /// the properties are those of the MahApps flyout and have its defaults
    /// </summary>
    public class FlyoutBaseViewModel : PropertyChangedBase
    {
        private bool _isOpen;
        private bool _isAutoCloseEnabled;

        public virtual string Header { get; }
        public virtual Position Position => Position.Left;
        public virtual bool IsModal { get; }
        public virtual bool IsPinned { get; } = true;
        public virtual long AutoCloseInterval { get; } = 5000;
        public virtual HorizontalAlignment HorizontalAlignment => HorizontalAlignment.Stretch;

        public virtual bool IsOpen
        {
            get => _isOpen;
            set => Set(ref _isOpen, value);
        }

        public virtual bool IsAutoCloseEnabled
        {
            get => _isAutoCloseEnabled;
            set => Set(ref _isAutoCloseEnabled, value);
        }
    }
}
