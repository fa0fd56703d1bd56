using System;
using System.Runtime.Serialization;

namespace Foundation.Auth
{
	/// <summary>
	/// An exception that is thrown when the sign-in service refuses or fails a call.
	/// </summary>
	[Serializable]
	public class AuthApiException : Exception
	{
		public AuthApiException()
		{
		}

		public AuthApiException(string message)
			: base(message)
		{
		}

		public AuthApiException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected AuthApiException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// An exception that is thrown when a request to the sign-in service could not be made or
	/// completed.
	/// </summary>
	[Serializable]
	public class AuthApiRequestException : AuthApiException
	{
		public AuthApiRequestException()
		{
		}

		public AuthApiRequestException(string message)
			: base(message)
		{
		}

		public AuthApiRequestException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected AuthApiRequestException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// An exception that is thrown when the account is locked.
	/// </summary>
	[Serializable]
	public class AccountLockedException : AuthApiException
	{
		public AccountLockedException()
		{
		}

		public AccountLockedException(string message)
			: base(message)
		{
		}

		public AccountLockedException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected AccountLockedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// An exception that is thrown when the sign-in service asks the client to wait before trying
	/// again.
	/// </summary>
	[Serializable]
	public class AuthRequestThrottledException : AuthApiException
	{
		public AuthRequestThrottledException()
		{
		}

		public AuthRequestThrottledException(string message)
			: base(message)
		{
		}

		public AuthRequestThrottledException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected AuthRequestThrottledException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// An exception that is thrown when the user's e-mail address is not confirmed.
	/// </summary>
	[Serializable]
	public class AuthEmailNotVerifiedException : AuthApiException
	{
		public AuthEmailNotVerifiedException()
		{
		}

		public AuthEmailNotVerifiedException(string message)
			: base(message)
		{
		}

		public AuthEmailNotVerifiedException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected AuthEmailNotVerifiedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// An exception that is thrown when the sign-in service can't be reached because there is no
	/// internet connection. It is not an <see cref="AuthApiException"/>: callers catch it apart.
	/// </summary>
	[Serializable]
	public class AuthApiInternetConnectionException : Exception
	{
		public AuthApiInternetConnectionException()
		{
		}

		public AuthApiInternetConnectionException(string message)
			: base(message)
		{
		}

		public AuthApiInternetConnectionException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected AuthApiInternetConnectionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
