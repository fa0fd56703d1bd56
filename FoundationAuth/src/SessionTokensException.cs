using System;
using System.Runtime.Serialization;

namespace Foundation.Auth
{
	/// <summary>
	/// An exception that is thrown when requesting the user's session tokens fails.
	/// </summary>
	[Serializable]
	public class SessionTokensException : AuthApiException
	{
		/// <summary>
		/// Standard exception constructors, matching the other AuthApiException subclasses.
		/// </summary>
		public SessionTokensException()
			: base()
		{
		}

		public SessionTokensException(string message)
			: base(message)
		{
		}

		public SessionTokensException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Serialization constructor required so the Serializable attribute can rebuild the
		/// exception.
		/// </summary>
		protected SessionTokensException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
