/*
 * Wraps a failed backend request with its HTTP metadata and turns it into a ResponseResult for
 * callers. The stack trace is taken from the inner exception. The message has a fixed substring
 * removed before it is returned.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Backend.UserApi;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Model.Exceptions
{
	[Serializable]
	public sealed class BackendApiRequestException : Exception
	{
		private readonly HttpMetadata _metadata;

		public override string StackTrace
		{
			get
			{
				return InnerException.StackTrace;
			}
		}
		public override string Message
		{
			get
			{
				string message = base.Message;
				return message?.Replace(zXirxr2EBHsb2QfSMm.vL4iSbXrnKa9u9iMKX.WvlHoVup1d(1070), string.Empty);
			}
		}
		public HttpMetadata Metadata
		{
			get
			{
				return _metadata;
			}
		}

		/// <summary>
		/// The checks run in order and the first match wins. Cancellation gives RequestTimeout.
		/// With no status code, no socket code gives TransportError, HostNotFound gives
		/// NoInternetConnection, and any other code except Success gives ServerNotAnswering.
		/// Anything else gives Error. Null metadata counts as having neither code, so it gives
		/// TransportError.
		/// </summary>
		internal ResponseResult ToResponseResult()
		{
			if (InnerException is TaskCanceledException)
			{
				return ResponseResult.RequestTimeout;
			}
			HttpMetadata metadata = Metadata;
			if (metadata == null || metadata.StatusCode == null)
			{
				HttpMetadata metadata2 = Metadata;
				if (((metadata2 != null) ? metadata2.SocketCode : null) == null)
				{
					return ResponseResult.TransportError;
				}
			}
			HttpMetadata metadata3 = Metadata;
			if ((metadata3 == null || metadata3.StatusCode == null) && ((metadata3 != null) ? metadata3.SocketCode : null) == SocketError.HostNotFound)
			{
				return ResponseResult.NoInternetConnection;
			}
			HttpMetadata metadata4 = Metadata;
			if (metadata4 == null || metadata4.StatusCode == null)
			{
				HttpMetadata metadata5 = Metadata;
				if (((metadata5 != null) ? metadata5.SocketCode : null) != SocketError.Success)
				{
					return ResponseResult.ServerNotAnswering;
				}
			}
			return ResponseResult.Error;
		}
	}
}
