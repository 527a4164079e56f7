/*
 * String-keyed message bus: subscribe an object with an Action per message, unsubscribe it, and
 * notify by message name.
 */
using System;

namespace Brirolin.Shared.Interfaces
{
    public interface IMessenger
    {
        void Subscribe(object subscriber, string message, Action action);
        void Unsubscribe(object subscriber, string message);
        void Notify(string message);
    }
}
