/*
 * Flyout that shows caller-supplied text, pinned at the top with auto-close on; it has no export
 * attribute, so it is created directly with new.
 */
using ReaderStartV3.Caliburn;

namespace ReaderStartV3.ViewModels
{
    internal class FlyoutSpecialEditionViewModel : FlyoutBaseViewModel
    {
        /// <summary>
        /// Getter-only, with no initializer, and not set in the constructor, so it is always false.
        /// </summary>
        public override bool IsModal { get; }
        public string Text { get; }

        public override MahApps.Metro.Controls.Position Position { get; } = MahApps.Metro.Controls.Position.Top;
        public override bool IsPinned { get; } = true;
        /// <summary>
        /// The only settable override, so callers can turn auto-close off after construction.
        /// </summary>
        public override bool IsAutoCloseEnabled { get; set; } = true;

        public FlyoutSpecialEditionViewModel(string text)
        {
            Text = text;
        }
    }
}
