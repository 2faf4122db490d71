using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace ReaderStartV3.Caliburn
{
    /// <summary>
    /// Trigger of a cal:Message.Attach "[Key X]" or "[Gesture Ctrl+X]": invokes its actions when the key is pressed
    /// on the element with exactly the modifiers given
    /// </summary>
    public class KeyTrigger : TriggerBase<UIElement>
    {
        public Key Key { get; set; }
        public ModifierKeys Modifiers { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyDown += OnAssociatedObjectKeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.KeyDown -= OnAssociatedObjectKeyDown;
            base.OnDetaching();
        }

        private void OnAssociatedObjectKeyDown(object sender, KeyEventArgs e)
        {
            // with Alt held WPF reports the key as Key.System
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key && Keyboard.Modifiers == Modifiers)
            {
                InvokeActions(e);
            }
        }
    }
}
