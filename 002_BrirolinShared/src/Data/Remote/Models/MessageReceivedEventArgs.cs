/*
 * Carries the text of one message received from the secure socket to event subscribers.
 */
using System;

namespace Brirolin.Shared.Data.Remote.Models
{
    public class MessageReceivedEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
