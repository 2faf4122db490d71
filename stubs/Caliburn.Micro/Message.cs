// Stands in for Caliburn.Micro.Message and Parser (Caliburn.Micro 4, not served here): the attached property
// cal:Message.Attach="[Event Click] = [Action Save($eventArgs)]; Cancel" that binds an element's triggers to
// methods of its DataContext. Parser.CreateTrigger is the hook the program's Bootstrapper extends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using EventTrigger = Microsoft.Xaml.Behaviors.EventTrigger;
using TriggerBase = Microsoft.Xaml.Behaviors.TriggerBase;

namespace Caliburn.Micro
{
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        private static readonly DependencyProperty MessageTriggersProperty = DependencyProperty.RegisterAttached(
            "MessageTriggers", typeof(TriggerBase[]), typeof(Message), new PropertyMetadata(null));

        public static void SetAttach(DependencyObject d, string attachText)
        {
            d.SetValue(AttachProperty, attachText);
        }

        public static string GetAttach(DependencyObject d)
        {
            return (string)d.GetValue(AttachProperty);
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var allTriggers = Interaction.GetTriggers(d);
            if (d.GetValue(MessageTriggersProperty) is TriggerBase[] oldTriggers)
                oldTriggers.Apply(t => allTriggers.Remove(t));

            var text        = e.NewValue as string;
            var newTriggers = string.IsNullOrEmpty(text) ? new TriggerBase[0] : Parser.Parse(d, text).ToArray();
            newTriggers.Apply(allTriggers.Add);
            d.SetValue(MessageTriggersProperty, newTriggers);
        }
    }

    public static class Parser
    {
        /// <summary>Creates the trigger for a trigger text such as "[Event Click]"; null gives the element's default event.</summary>
        public static Func<DependencyObject, string, TriggerBase> CreateTrigger = (target, triggerText) =>
        {
            if (triggerText == null)
                return ConventionManager.GetElementConvention(target.GetType()).CreateTrigger();

            var eventName = triggerText.Replace("[", string.Empty).Replace("]", string.Empty).Trim();
            return new EventTrigger { EventName = eventName.Substring(eventName.IndexOf(' ') + 1).Trim() };
        };

        /// <summary>Parses "[Trigger] = [Action Method(params)]" or "Method(params)" parts separated by ';'.</summary>
        public static IEnumerable<TriggerBase> Parse(DependencyObject target, string text)
        {
            foreach (var messageText in SplitOutside(text, ';').Select(m => m.Trim()).Where(m => m.Length > 0))
            {
                string triggerText = null;
                var actionText     = messageText;
                var triggerEnd     = messageText.StartsWith("[") ? messageText.IndexOf(']') : -1;
                if (triggerEnd > 0 && messageText.IndexOf('=', triggerEnd) > 0)
                {
                    triggerText = messageText.Substring(0, triggerEnd + 1).Trim();
                    actionText  = messageText.Substring(messageText.IndexOf('=', triggerEnd) + 1).Trim();
                }

                var trigger = CreateTrigger(target, triggerText);
                trigger.Actions.Add(CreateMessage(actionText));
                yield return trigger;
            }
        }

        private static ActionMessage CreateMessage(string actionText)
        {
            actionText = actionText.Trim();
            if (actionText.StartsWith("[Action", StringComparison.Ordinal))
                actionText = actionText.Substring("[Action".Length, actionText.LastIndexOf(']') - "[Action".Length).Trim();

            var message = new ActionMessage();
            var open    = actionText.IndexOf('(');
            if (open < 0)
            {
                message.MethodName = actionText;
                return message;
            }

            message.MethodName = actionText.Substring(0, open).Trim();
            var parameters = actionText.Substring(open + 1, actionText.LastIndexOf(')') - open - 1);
            // Each parameter is kept as its trimmed text, so "Save($eventArgs, 'a,b')" gives
            // "$eventArgs" and "'a,b'"; Caliburn.Micro instead makes each one a Parameter object
            // whose value is a literal or a binding.
            message.Parameters.AddRange(SplitOutside(parameters, ',').Select(p => p.Trim()).Where(p => p.Length > 0));
            return message;
        }

        /// <summary>Splits at the separator where it stands outside quotes and brackets.</summary>
        private static IEnumerable<string> SplitOutside(string text, char separator)
        {
            var depth   = 0;
            var inQuote = false;
            var start   = 0;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\'')
                    inQuote = !inQuote;
                else if (!inQuote && (c == '[' || c == '('))
                    depth++;
                else if (!inQuote && (c == ']' || c == ')'))
                    depth--;
                else if (!inQuote && depth == 0 && c == separator)
                {
                    yield return text.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return text.Substring(start);
        }
    }
}
