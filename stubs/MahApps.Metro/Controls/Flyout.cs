// Stands in for MahApps.Metro.Controls.Flyout, FlyoutsControl and Position (MahApps.Metro 1.x, not served here):
// a panel at one side of a MetroWindow, shown while IsOpen, closed by its close button or after AutoCloseInterval.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace MahApps.Metro.Controls
{
    public enum Position
    {
        Left,
        Right,
        Top,
        Bottom
    }

    [TemplatePart(Name = "PART_CloseButton", Type = typeof(ButtonBase))]
    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(Flyout),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnOpenStateChanged));

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(Position), typeof(Flyout), new PropertyMetadata(Position.Left));

        public static readonly DependencyProperty IsModalProperty = DependencyProperty.Register(
            nameof(IsModal), typeof(bool), typeof(Flyout), new PropertyMetadata(false, OnOpenStateChanged));

        public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.Register(
            nameof(IsPinned), typeof(bool), typeof(Flyout), new PropertyMetadata(true));

        public static readonly DependencyProperty IsAutoCloseEnabledProperty = DependencyProperty.Register(
            nameof(IsAutoCloseEnabled), typeof(bool), typeof(Flyout), new PropertyMetadata(false, OnOpenStateChanged));

        public static readonly DependencyProperty AutoCloseIntervalProperty = DependencyProperty.Register(
            nameof(AutoCloseInterval), typeof(long), typeof(Flyout), new PropertyMetadata(5000L, OnOpenStateChanged));

        private DispatcherTimer _autoCloseTimer;

        static Flyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        public Flyout()
        {
            Loaded += (sender, e) => (Window.GetWindow(this) as MetroWindow)?.UpdateFlyouts();
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public bool IsModal
        {
            get => (bool)GetValue(IsModalProperty);
            set => SetValue(IsModalProperty, value);
        }

        /// <summary>False: a click outside the flyout closes it.</summary>
        public bool IsPinned
        {
            get => (bool)GetValue(IsPinnedProperty);
            set => SetValue(IsPinnedProperty, value);
        }

        public bool IsAutoCloseEnabled
        {
            get => (bool)GetValue(IsAutoCloseEnabledProperty);
            set => SetValue(IsAutoCloseEnabledProperty, value);
        }

        /// <summary>Milliseconds after which an open flyout closes when IsAutoCloseEnabled.</summary>
        public long AutoCloseInterval
        {
            get => (long)GetValue(AutoCloseIntervalProperty);
            set => SetValue(AutoCloseIntervalProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_CloseButton") is ButtonBase closeButton)
                closeButton.Click += (sender, e) => IsOpen = false;
        }

        private static void OnOpenStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var flyout = (Flyout)d;
            flyout._autoCloseTimer?.Stop();
            if (flyout.IsOpen && flyout.IsAutoCloseEnabled)
            {
                flyout._autoCloseTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(flyout.AutoCloseInterval) };
                flyout._autoCloseTimer.Tick += (sender, args) =>
                {
                    ((DispatcherTimer)sender).Stop();
                    flyout.IsOpen = false;
                };
                flyout._autoCloseTimer.Start();
            }
            (Window.GetWindow(flyout) as MetroWindow)?.UpdateFlyouts();
        }
    }

    /// <summary>The flyouts of a MetroWindow; each item is shown in a Flyout, all over each other.</summary>
    public class FlyoutsControl : ItemsControl
    {
        public FlyoutsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new Flyout();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is Flyout;
        }
    }
}
