/*
 * Defines an exception for data access failures, with the usual message, inner-exception and
 * serialization constructors.
 */
namespace Foundation.Common.Data.Persistence
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	public class DataAccessException : Exception
	{
		public DataAccessException()
			: base() { }
		public DataAccessException(String message)
			: base(message) { }
		public DataAccessException(String message, Exception innerException)
			: base(message, innerException) { }
		/// <summary>
		/// Lets serialization rebuild the exception from its serialized state.
		/// </summary>
		protected DataAccessException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
