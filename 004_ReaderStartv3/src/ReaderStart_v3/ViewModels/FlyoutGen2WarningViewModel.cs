/*
 * Declares a flyout that appears at the top, centred horizontally; the Shared policy makes the
 * container hand out one instance for every import.
 */
using System.ComponentModel.Composition;
using System.Windows;

namespace ReaderStartV3.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class FlyoutGen2WarningViewModel : Caliburn.FlyoutBaseViewModel
    {
        public override MahApps.Metro.Controls.Position Position { get; } = MahApps.Metro.Controls.Position.Top;
        public override HorizontalAlignment HorizontalAlignment { get; } = HorizontalAlignment.Center;

        public FlyoutGen2WarningViewModel()
        {

        }
    }
}
