// Stand-in for Prism.Events: an event aggregator whose events call their subscribers synchronously
// on the publisher's thread, or through the UI thread's SynchronizationContext for ThreadOption.UIThread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    public enum ThreadOption { PublisherThread, UIThread }

    public class SubscriptionToken
    {
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        // Captured when the aggregator is built (on the UI thread at start-up) for UIThread subscribers.
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out EventBase existing))
                {
                    existing = new TEventType { SynchronizationContext = _uiContext };
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<KeyValuePair<SubscriptionToken, Action<object>>> _subscriptions =
            new List<KeyValuePair<SubscriptionToken, Action<object>>>();

        public SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// Each subscription here holds its handler strongly; by default Prism keeps only a weak
        /// reference unless keepSubscriberReferenceAlive is true, and it also offers
        /// BackgroundThread and filters.
        /// </summary>
        protected SubscriptionToken InternalSubscribe(Action<object> handler, ThreadOption threadOption)
        {
            Action<object> call = handler;
            if (threadOption == ThreadOption.UIThread)
            {
                call = payload =>
                {
                    // With no captured context the handler runs at once on the publisher's thread;
                    // Prism instead throws InvalidOperationException when a UIThread subscription
                    // is made without one.
                    if (SynchronizationContext == null)
                    {
                        handler(payload);
                    }
                    else
                    {
                        SynchronizationContext.Post(_ => handler(payload), null);
                    }
                };
            }
            var token = new SubscriptionToken();
            lock (_subscriptions)
            {
                _subscriptions.Add(new KeyValuePair<SubscriptionToken, Action<object>>(token, call));
            }
            return token;
        }

        /// <summary>Calls every subscriber of the moment, over a copy so handlers may subscribe or unsubscribe.</summary>
        protected void InternalPublish(object payload)
        {
            KeyValuePair<SubscriptionToken, Action<object>>[] current;
            lock (_subscriptions)
            {
                current = _subscriptions.ToArray();
            }
            foreach (var subscription in current)
            {
                subscription.Value(payload);
            }
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Key == token);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            return InternalSubscribe(_ => action(), threadOption);
        }

        public void Publish()
        {
            InternalPublish(null);
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            return InternalSubscribe(payload => action((TPayload)payload), threadOption);
        }

        public void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }
    }
}
