/*
 * Exception recording which backend address was refused. Both public constructors store the
 * address once. The serialization constructor does not restore it, so a deserialized instance
 * reports a null Address.
 */
using System;
using System.Runtime.Serialization;
namespace Backend.UserApi.Model.Exceptions
{
	[Serializable]
	public class BackendAddressBlockedException : Exception
	{
		private readonly Uri _address;

		public Uri Address
		{
			get
			{
				return _address;
			}
		}
		public BackendAddressBlockedException(string message, Uri address) : base(message)
		{
			_address = address;
		}
		public BackendAddressBlockedException(string message, Uri address, Exception innerException) : base(message, innerException)
		{
			_address = address;
		}
		protected BackendAddressBlockedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
