/*
 * Carries the text describing why the secure socket reported an error.
 */
using System;

namespace Brirolin.Shared.Data.Wss
{
	public class SocketErrorEventArgs : EventArgs
	{
		public string ErrorMessage { get; set; }
	}
}
