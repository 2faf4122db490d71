// Stands in for Microsoft.Xaml.Behaviors.EventTrigger (Microsoft.Xaml.Behaviors.Wpf, not served here):
// invokes its actions when the named event of its element is raised.
using System;
using System.Reflection;
using System.Windows;
using Microsoft.Xaml.Behaviors.Core;

namespace Microsoft.Xaml.Behaviors
{
    public class EventTrigger : TriggerBase<DependencyObject>
    {
        private static readonly MethodInfo OnEventImplMethod
            = typeof(EventTrigger).GetMethod(nameof(OnEventImpl), BindingFlags.Instance | BindingFlags.NonPublic);

        private Delegate _handler;

        /// <summary>
        /// A plain property, read only when the trigger attaches. The library's EventName defaults
        /// to "Loaded" and re-subscribes when it changes.
        /// </summary>
        public string EventName { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            _handler = EventHandlers.Add(AssociatedObject, EventName, this, OnEventImplMethod);
        }

        protected override void OnDetaching()
        {
            EventHandlers.Remove(AssociatedObject, EventName, _handler);
            _handler = null;
            base.OnDetaching();
        }

        protected virtual void OnEvent(EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }

        private void OnEventImpl(object sender, EventArgs eventArgs)
        {
            OnEvent(eventArgs);
        }
    }
}
