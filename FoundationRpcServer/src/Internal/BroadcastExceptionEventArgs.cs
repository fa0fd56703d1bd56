using System;

namespace Foundation.Rpc.Server.Internal
{
	/// <summary>
	/// The class containing the event arguments for broadcast exceptions.
	/// </summary>
	internal sealed class BroadcastExceptionEventArgs : System.EventArgs
	{
		/// <summary>
		/// Creates a new broadcast event arguments instance.
		/// </summary>
		/// <param name="source">The channel where the error originated.</param>
		/// <param name="exception">The exception which caused the error.</param>
		internal BroadcastExceptionEventArgs(ICallbackChannel source, Exception exception)
		{
			// Source identifies which callback channel failed, so a handler can act on that one
			// channel alone.
			Source = source;
			Exception = exception;
		}

		/// <summary>
		/// Gets the callback channel where the error originated.
		/// </summary>
		public ICallbackChannel Source { get; }

		/// <summary>
		/// Gets the exception which caused the error.
		/// </summary>
		public Exception Exception { get; }
	}
}
