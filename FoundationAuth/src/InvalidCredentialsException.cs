using System;
using System.Runtime.Serialization;

namespace Foundation.Auth
{
	/// <summary>
	/// An exception that is thrown when the user credentials are invalid.
	/// </summary>
	[Serializable]
	public class InvalidCredentialsException : AuthApiException
	{
		/// <summary>
		/// The four constructors follow the standard exception pattern, so this type can be thrown
		/// and caught like any other AuthApiException.
		/// </summary>
		public InvalidCredentialsException()
			: base()
		{
		}

		public InvalidCredentialsException(string message)
			: base(message)
		{
		}

		public InvalidCredentialsException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Needed for the Serializable attribute to work: it restores the state that base exception
		/// serialization wrote.
		/// </summary>
		protected InvalidCredentialsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
