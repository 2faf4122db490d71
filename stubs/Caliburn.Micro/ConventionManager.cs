// Stands in for Caliburn.Micro.ConventionManager and ElementConvention (Caliburn.Micro 4, not served here):
// the default event that triggers an element's message when Message.Attach names no trigger.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EventTrigger = Microsoft.Xaml.Behaviors.EventTrigger;
using TriggerBase = Microsoft.Xaml.Behaviors.TriggerBase;

namespace Caliburn.Micro
{
    public class ElementConvention
    {
        public Type ElementType;

        public Func<TriggerBase> CreateTrigger;
    }

    public static class ConventionManager
    {
        private static readonly Dictionary<Type, ElementConvention> ElementConventions = new Dictionary<Type, ElementConvention>();

        static ConventionManager()
        {
            AddElementConvention<FrameworkElement>("Loaded");
            AddElementConvention<ButtonBase>("Click");
            AddElementConvention<MenuItem>("Click");
            AddElementConvention<TextBox>("TextChanged");
            AddElementConvention<PasswordBox>("PasswordChanged");
            AddElementConvention<Selector>("SelectionChanged");
            AddElementConvention<RangeBase>("ValueChanged");
        }

        private static void AddElementConvention<T>(string eventName)
        {
            ElementConventions[typeof(T)] = new ElementConvention
            {
                ElementType   = typeof(T),
                CreateTrigger = () => new EventTrigger { EventName = eventName }
            };
        }

        /// <summary>The convention of the element type or of its nearest base type that has one (null if none).</summary>
        public static ElementConvention GetElementConvention(Type elementType)
        {
            for (var type = elementType; type != null; type = type.BaseType)
            {
                if (ElementConventions.TryGetValue(type, out var convention))
                    return convention;
            }
            return null;
        }
    }
}
