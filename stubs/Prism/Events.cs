// Stand-in for Prism 4's Microsoft.Practices.Prism.Events (not served): the event aggregator the
// project calls. Subscribe(Action<T>) and Publish(T) only; handlers run synchronously on the
// publisher's thread, in the order they subscribed.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase found;
                if (!events.TryGetValue(typeof(TEventType), out found))
                {
                    found = new TEventType();
                    events.Add(typeof(TEventType), found);
                }
                return (TEventType)found;
            }
        }
    }

    public abstract class EventBase
    {
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

        /// <summary>
        /// Returns nothing and holds the action strongly, whereas Prism 4's Subscribe returns a
        /// SubscriptionToken and by default keeps only a weak reference.
        /// </summary>
        public void Subscribe(Action<TPayload> action)
        {
            lock (subscribers)
            {
                subscribers.Add(action);
            }
        }

        public virtual void Publish(TPayload payload)
        {
            Action<TPayload>[] current;
            lock (subscribers)
            {
                current = subscribers.ToArray();
            }
            foreach (var action in current)
            {
                action(payload);
            }
        }
    }
}
