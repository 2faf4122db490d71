// Stands in for Caliburn.Micro.IEventAggregator, IHandle<TMessage>, EventAggregator and EventAggregatorExtensions
// (Caliburn.Micro 4, not served here): publish/subscribe of messages between view models.
// A subscriber handles each message whose type fits one of its IHandle<T>; each handler runs through the marshaller
// it subscribed with, the whole publication through the publisher's. No WPF type in its fields or signatures.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    public interface IHandle<TMessage>
    {
        Task HandleAsync(TMessage message, CancellationToken cancellationToken);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber, Func<Func<Task>, Task> marshal);

        void Unsubscribe(object subscriber);

        Task PublishAsync(object message, Func<Func<Task>, Task> marshal, CancellationToken cancellationToken = default);
    }

    public class EventAggregator : IEventAggregator
    {
        /// <summary>
        /// Handlers hold their subscribers by strong reference, so a subscriber stays reachable
        /// until Unsubscribe. Caliburn's EventAggregator keeps them through weak references and
        /// drops handlers whose subscriber was collected.
        /// </summary>
        private readonly List<Handler> _handlers = new List<Handler>();

        /// <summary>
        /// A null subscriber fails in the Handler constructor with a NullReferenceException,
        /// whereas Caliburn's Subscribe throws ArgumentNullException.
        /// </summary>
        public virtual void Subscribe(object subscriber, Func<Func<Task>, Task> marshal)
        {
            lock (_handlers)
            {
                if (_handlers.All(h => h.Subscriber != subscriber))
                    _handlers.Add(new Handler(subscriber, marshal));
            }
        }

        public virtual void Unsubscribe(object subscriber)
        {
            lock (_handlers)
                _handlers.RemoveAll(h => h.Subscriber == subscriber);
        }

        /// <summary>
        /// A null message fails at GetType with a NullReferenceException, whereas Caliburn's
        /// PublishAsync throws ArgumentNullException.
        /// </summary>
        public virtual Task PublishAsync(object message, Func<Func<Task>, Task> marshal, CancellationToken cancellationToken = default)
        {
            Handler[] toNotify;
            lock (_handlers)
                toNotify = _handlers.ToArray();

            var messageType = message.GetType();
            return marshal(() => Task.WhenAll(toNotify.Select(h => h.HandleAsync(messageType, message, cancellationToken))));
        }

        private class Handler
        {
            private readonly Func<Func<Task>, Task> _marshal;
            private readonly List<KeyValuePair<Type, MethodInfo>> _methods;

            public Handler(object subscriber, Func<Func<Task>, Task> marshal)
            {
                Subscriber = subscriber;
                _marshal   = marshal;
                _methods   = subscriber.GetType().GetInterfaces()
                                       .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>))
                                       .Select(i => new KeyValuePair<Type, MethodInfo>(i.GetGenericArguments()[0], i.GetMethod(nameof(IHandle<object>.HandleAsync))))
                                       .ToList();
            }

            public object Subscriber { get; }

            public Task HandleAsync(Type messageType, object message, CancellationToken cancellationToken)
            {
                return Task.WhenAll(_methods.Where(m => m.Key.IsAssignableFrom(messageType))
                                            .Select(m => _marshal(() => (Task)m.Value.Invoke(Subscriber, new[] { message, cancellationToken }))));
            }
        }
    }

    public static class EventAggregatorExtensions
    {
        /// <summary>Subscribes the handlers of the subscriber to run on the UI thread.</summary>
        public static void SubscribeOnUIThread(this IEventAggregator eventAggregator, object subscriber)
        {
            eventAggregator.Subscribe(subscriber, Execute.OnUIThreadAsync);
        }

        public static Task PublishOnCurrentThreadAsync(this IEventAggregator eventAggregator, object message, CancellationToken cancellationToken = default)
        {
            return eventAggregator.PublishAsync(message, f => f(), cancellationToken);
        }

        public static Task PublishOnBackgroundThreadAsync(this IEventAggregator eventAggregator, object message, CancellationToken cancellationToken = default)
        {
            return eventAggregator.PublishAsync(message, f => Task.Run(f, cancellationToken), cancellationToken);
        }
    }
}
