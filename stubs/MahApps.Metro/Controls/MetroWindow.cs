// Stands in for MahApps.Metro.Controls.MetroWindow (MahApps.Metro 1.x, not served here): a window that shows its
// flyouts over its content, disables the content while a modal flyout is open and closes unpinned flyouts on a click outside.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MahApps.Metro.Controls
{
    [TemplatePart(Name = "PART_Content", Type = typeof(UIElement))]
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty FlyoutsProperty = DependencyProperty.Register(
            nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow), new PropertyMetadata(null));

        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        public FlyoutsControl Flyouts
        {
            get => (FlyoutsControl)GetValue(FlyoutsProperty);
            set => SetValue(FlyoutsProperty, value);
        }

        internal void UpdateFlyouts()
        {
            if (GetTemplateChild("PART_Content") is UIElement content)
                content.IsEnabled = !OpenFlyouts().Any(f => f.IsModal);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            foreach (var flyout in OpenFlyouts().Where(f => !f.IsPinned && !f.IsMouseOver).ToList())
                flyout.IsOpen = false;
        }

        private IEnumerable<Flyout> OpenFlyouts()
        {
            return Flyouts == null
                       ? Enumerable.Empty<Flyout>()
                       : Flyouts.Items.Cast<object>()
                                .Select(item => Flyouts.ItemContainerGenerator.ContainerFromItem(item) as Flyout)
                                .Where(f => f != null && f.IsOpen);
        }
    }
}
