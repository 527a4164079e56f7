using System;
using System.Collections.Generic;
using System.Linq;
using Brirolin.Shared.Interfaces;

namespace Brirolin.Shared.Services
{
    /// <summary>
    /// Delivers each message to the actions subscribed to its name, on the thread that calls
    /// Notify; subscribers that touch views post to their own thread.
    /// </summary>
    public class MessengerService : IMessenger
    {
        private readonly List<Tuple<object, string, Action>> _subscriptions = new List<Tuple<object, string, Action>>();

        public void Subscribe(object subscriber, string message, Action action)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(Tuple.Create(subscriber, message, action));
            }
        }

        public void Unsubscribe(object subscriber, string message)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => ReferenceEquals(s.Item1, subscriber) && s.Item2 == message);
            }
        }

        /// <summary>
        /// The subscriber list is copied first, so an action may subscribe or unsubscribe.
        /// </summary>
        public void Notify(string message)
        {
            List<Action> actions;
            lock (_subscriptions)
            {
                actions = _subscriptions.Where(s => s.Item2 == message).Select(s => s.Item3).ToList();
            }

            foreach (var action in actions)
            {
                action();
            }
        }
    }
}
