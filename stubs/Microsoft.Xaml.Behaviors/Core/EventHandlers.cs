// Stands in for the event hook-up inside Microsoft.Xaml.Behaviors (Microsoft.Xaml.Behaviors.Wpf, not served here);
// it also makes the namespace Microsoft.Xaml.Behaviors.Core, which the program imports, exist.
using System;
using System.Reflection;

namespace Microsoft.Xaml.Behaviors.Core
{
    internal static class EventHandlers
    {
        /// <summary>Subscribes a (sender, EventArgs) method of the handler object to the named event of the source.</summary>
        public static Delegate Add(object source, string eventName, object handler, MethodInfo handlerMethod)
        {
            var eventInfo = source.GetType().GetEvent(eventName)
                            ?? throw new ArgumentException($"{source.GetType().Name} has no event {eventName}.", nameof(eventName));
            var handlerDelegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, handler, handlerMethod);
            eventInfo.AddEventHandler(source, handlerDelegate);
            return handlerDelegate;
        }

        public static void Remove(object source, string eventName, Delegate handlerDelegate)
        {
            if (handlerDelegate != null)
                source.GetType().GetEvent(eventName).RemoveEventHandler(source, handlerDelegate);
        }
    }
}
