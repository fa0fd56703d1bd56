using System;
using System.Runtime.Serialization;

namespace Foundation.Auth
{
	/// <summary>
	/// An exception that is thrown when the user is not part of a family account.
	/// </summary>
	[Serializable]
	public class NotFamilyMemberException : AuthApiException
	{
		/// <summary>
		/// Same standard constructor set as the other auth exceptions, letting callers catch it
		/// specifically or as AuthApiException.
		/// </summary>
		public NotFamilyMemberException()
			: base()
		{
		}

		public NotFamilyMemberException(string message)
			: base(message)
		{
		}

		public NotFamilyMemberException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Restores serialized state so the exception can cross serialization boundaries under the
		/// Serializable attribute.
		/// </summary>
		protected NotFamilyMemberException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
