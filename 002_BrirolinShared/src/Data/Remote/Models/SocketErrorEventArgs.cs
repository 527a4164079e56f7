/*
 * Carries the text that SecureSocket gives when it reports a socket close or failure.
 */
using System;

namespace Brirolin.Shared.Data.Remote.Models
{
    public class SocketErrorEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }
    }
}
