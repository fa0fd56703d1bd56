/*
 * Builds WCF FaultException<GenericOperationFault> values carrying the calling operation's name
 * and a message, optionally with a structured Fault as Details.
 */
using System;
using Foundation.Annotations;

namespace Foundation.Rpc.Server
{
	public static class FaultFactory
	{
		public static System.ServiceModel.FaultException<GenericOperationFault> CreateFaultException(string caller, Exception exception)
		{
			Check.NotEmpty(caller, "caller");
			Check.NotNull(exception, "exception");

			// GetBaseException follows InnerException to the root, so a wrapped error reports the
			// root cause's message.
			string message = exception.GetBaseException().Message;
			return new System.ServiceModel.FaultException<GenericOperationFault>(new GenericOperationFault
			{
				Message = message,
				Operation = caller
			});
		}

		/// <summary>
		/// Use this overload when the client needs structured details; the message and fault must
		/// be non-empty and non-null.
		/// </summary>
		public static System.ServiceModel.FaultException<GenericOperationFault> CreateFaultException(string caller, string message, Fault fault)
		{
			Check.NotEmpty(caller, "caller");
			Check.NotEmpty(message, "message");
			Check.NotNull(fault, "fault");
			return new System.ServiceModel.FaultException<GenericOperationFault>(new GenericOperationFault
			{
				Message = message,
				Operation = caller,
				Details = fault
			});
		}
	}
}
