// Stands in for Caliburn.Micro.ActionMessage and ActionExecutionContext (Caliburn.Micro 4, not served here):
// the action a Message.Attach trigger invokes. It calls the named method of the element's DataContext with the
// message's parameters and keeps the element enabled as the DataContext's "Can<Method>" property says.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace Caliburn.Micro
{
    public class ActionExecutionContext
    {
        public FrameworkElement Source;

        public object Target;

        public MethodInfo Method;

        public ActionMessage Message;

        public object EventArgs;

        /// <summary>Reads the target's guard property; null when the target has none.</summary>
        public Func<bool> CanExecute;
    }

    public class ActionMessage : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Enables or disables the source as its guard says (unless IsEnabled is bound) and tells whether the action may run.
        /// </summary>
        public static Func<ActionExecutionContext, bool> ApplyAvailabilityEffect = context =>
        {
            // When the target has no guard and IsEnabled is not bound, this stub returns the
            // source's current IsEnabled, whereas Caliburn.Micro returns true in that case; a
            // bound IsEnabled is returned unchanged in both.
            if (context.CanExecute != null && !BindingOperations.IsDataBound(context.Source, UIElement.IsEnabledProperty))
                context.Source.IsEnabled = context.CanExecute();
            return context.Source.IsEnabled;
        };

        private INotifyPropertyChanged _observedTarget;

        public string MethodName { get; set; }

        /// <summary>The parameter texts: $eventArgs, $dataContext, $source, or literals ('text', 12, true).</summary>
        public List<string> Parameters { get; } = new List<string>();

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
            ObserveTarget();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
            if (_observedTarget != null)
                _observedTarget.PropertyChanged -= OnTargetPropertyChanged;
            _observedTarget = null;
            base.OnDetaching();
        }

        protected override void Invoke(object eventArgs)
        {
            var context = CreateContext(eventArgs);
            if (context.Method == null)
                throw new InvalidOperationException($"No target method {MethodName} found on {context.Target?.GetType().Name ?? "a null DataContext"}.");
            if (!ApplyAvailabilityEffect(context))
                return;

            context.Method.Invoke(context.Target, DetermineParameters(context));
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ObserveTarget();
        }

        private void ObserveTarget()
        {
            if (_observedTarget != null)
                _observedTarget.PropertyChanged -= OnTargetPropertyChanged;
            _observedTarget = FindTarget() as INotifyPropertyChanged;
            if (_observedTarget != null)
                _observedTarget.PropertyChanged += OnTargetPropertyChanged;
            UpdateAvailability();
        }

        private void OnTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Can" + MethodName)
            {
                var source = AssociatedObject;
                if (source == null)
                    return;
                if (source.Dispatcher.CheckAccess())
                    UpdateAvailability();
                else
                    source.Dispatcher.BeginInvoke(new Action(UpdateAvailability));
            }
        }

        private void UpdateAvailability()
        {
            if (AssociatedObject?.DataContext != null)
                ApplyAvailabilityEffect(CreateContext(null));
        }

        private ActionExecutionContext CreateContext(object eventArgs)
        {
            var target  = FindTarget();
            var methods = target?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == MethodName).ToList();
            var guard   = target?.GetType().GetProperty("Can" + MethodName, BindingFlags.Instance | BindingFlags.Public);
            return new ActionExecutionContext
            {
                Source     = AssociatedObject,
                Target     = target,
                Method     = methods?.FirstOrDefault(m => m.GetParameters().Length == Parameters.Count) ?? methods?.FirstOrDefault(),
                Message    = this,
                EventArgs  = eventArgs,
                CanExecute = guard?.PropertyType == typeof(bool) ? () => (bool)guard.GetValue(target) : (Func<bool>)null
            };
        }

        /// <summary>
        /// The nearest DataContext up the element tree that has the method (e.g. the view model for a button in an item template).
        /// </summary>
        private object FindTarget()
        {
            for (DependencyObject element = AssociatedObject; element != null;
                 element = element is Visual ? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
            {
                if (element is FrameworkElement frameworkElement && frameworkElement.DataContext?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Any(m => m.Name == MethodName) == true)
                    return frameworkElement.DataContext;
            }
            return AssociatedObject.DataContext;
        }

        /// <summary>
        /// The values for the method's parameters: the given parameters, or (when their number differs) each method
        /// parameter by its name as a special value ($eventArgs, $dataContext, $source).
        /// </summary>
        private object[] DetermineParameters(ActionExecutionContext context)
        {
            var required = context.Method.GetParameters();
            var texts    = required.Length == Parameters.Count ? Parameters : required.Select(p => "$" + p.Name).ToList();
            return required.Select((p, i) => ConvertParameter(EvaluateParameter(texts[i], context), p)).ToArray();
        }

        private static object EvaluateParameter(string text, ActionExecutionContext context)
        {
            // Only $eventArgs, $dataContext and $source are recognised here; Caliburn.Micro also
            // resolves $executionContext and $view, which this stub leaves as text that
            // ConvertParameter then turns into the parameter's default value.
            switch (text.ToLowerInvariant())
            {
                case "$eventargs":
                    return context.EventArgs;
                case "$datacontext":
                    return context.Source.DataContext;
                case "$source":
                    return context.Source;
            }
            return text.Length > 1 && text[0] == '\'' && text[text.Length - 1] == '\'' ? text.Substring(1, text.Length - 2) : text;
        }

        private static object ConvertParameter(object value, ParameterInfo parameter)
        {
            var type = parameter.ParameterType;
            if (value != null && type.IsInstanceOfType(value))
                return value;
            if (value == null || value is string text && text.StartsWith("$"))
                return parameter.HasDefaultValue ? parameter.DefaultValue : type.IsValueType ? Activator.CreateInstance(type) : null;
            return TypeDescriptor.GetConverter(type).ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, value);
        }
    }
}
