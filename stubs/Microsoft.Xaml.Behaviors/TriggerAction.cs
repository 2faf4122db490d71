// Stands in for Microsoft.Xaml.Behaviors.TriggerAction / TriggerAction<T> / TriggerActionCollection
// (Microsoft.Xaml.Behaviors.Wpf, not served here): the action base that Caliburn's ActionMessage derives from.
using System.Collections.ObjectModel;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class TriggerAction : DependencyObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// Rebinds without any check, whereas the library's Attach throws InvalidOperationException
        /// when the action is already attached to another object.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        /// <summary>
        /// Invokes unconditionally, whereas the library's CallInvoke skips Invoke while IsEnabled
        /// is false.
        /// </summary>
        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>The actions of a trigger; attached to the trigger's element while the trigger is.</summary>
    public class TriggerActionCollection : Collection<TriggerAction>
    {
        private DependencyObject _associatedObject;

        internal void Attach(DependencyObject dependencyObject)
        {
            _associatedObject = dependencyObject;
            foreach (var action in this)
                action.Attach(dependencyObject);
        }

        internal void Detach()
        {
            foreach (var action in this)
                action.Detach();
            _associatedObject = null;
        }

        protected override void InsertItem(int index, TriggerAction item)
        {
            base.InsertItem(index, item);
            if (_associatedObject != null)
                item.Attach(_associatedObject);
        }

        protected override void RemoveItem(int index)
        {
            if (_associatedObject != null)
                this[index].Detach();
            base.RemoveItem(index);
        }
    }
}
