// Stands in for Caliburn.Micro.BindableCollection<T> and EnumerableExtensions (Caliburn.Micro 4, not served here):
// an observable collection whose changes run on the UI thread, with range operations.
// No WPF type in its fields or signatures, so classes built on it load without WPF.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Caliburn.Micro
{
    public class BindableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Caliburn.Micro exposes this switch as the public IsNotifying property and its range
        /// methods restore the previous setting; this stub keeps it private and always sets it back
        /// to true.
        /// </summary>
        private bool _isNotifying = true;

        public BindableCollection()
        {
        }

        public BindableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        protected override void InsertItem(int index, T item)
        {
            Execute.OnUIThread(() => base.InsertItem(index, item));
        }

        protected override void SetItem(int index, T item)
        {
            Execute.OnUIThread(() => base.SetItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            Execute.OnUIThread(() => base.RemoveItem(index));
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            Execute.OnUIThread(() => base.MoveItem(oldIndex, newIndex));
        }

        protected override void ClearItems()
        {
            Execute.OnUIThread(() => base.ClearItems());
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_isNotifying)
                base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_isNotifying)
                base.OnPropertyChanged(e);
        }

        /// <summary>Adds the items with one reset notification.</summary>
        public virtual void AddRange(IEnumerable<T> items)
        {
            Execute.OnUIThread(() =>
            {
                _isNotifying = false;
                foreach (var item in items)
                    base.InsertItem(Count, item);
                _isNotifying = true;
                Reset();
            });
        }

        /// <summary>Removes the items with one reset notification.</summary>
        public virtual void RemoveRange(IEnumerable<T> items)
        {
            Execute.OnUIThread(() =>
            {
                _isNotifying = false;
                foreach (var item in items)
                {
                    var index = IndexOf(item);
                    if (index >= 0)
                        base.RemoveItem(index);
                }
                _isNotifying = true;
                Reset();
            });
        }

        private void Reset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public static class EnumerableExtensions
    {
        public static void Apply<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
                action(item);
        }
    }
}
