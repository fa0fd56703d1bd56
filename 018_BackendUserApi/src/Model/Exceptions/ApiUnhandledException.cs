/*
 * Exception that can carry the API address involved. Only code in the same assembly can set the
 * address, and no constructor sets it, so it stays null until assigned.
 */
using System;
using System.Runtime.Serialization;
namespace Backend.UserApi.Model.Exceptions
{
	[Serializable]
	public class ApiUnhandledException : Exception
	{
		private Uri _apiAddress;

		internal Uri ApiAddress
		{
			get
			{
				return _apiAddress;
			}
			set
			{
				_apiAddress = value;
			}
		}
		public ApiUnhandledException(string message) : base(message)
		{
		}
		public ApiUnhandledException(string message, Exception innerException) : base(message, innerException)
		{
		}
		protected ApiUnhandledException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
