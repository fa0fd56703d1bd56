/*
 * Turns service faults from asynchronous calls into specific exceptions. When a
 * ServiceFaultException wraps a typed FaultException, the fault's detail type is looked up in the
 * exception catalog, and a created exception replaces the original. Otherwise the original is
 * rethrown unchanged.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Check = Foundation.Annotations.Check;

namespace Foundation.Rpc.Client.Internal.Interception
{
	internal sealed class UnpackFaultExceptionAsyncInterceptor : AsyncInterceptorBase
	{
		private readonly FaultDetailExceptionCatalog _exceptionCatalog;


		public UnpackFaultExceptionAsyncInterceptor(FaultDetailExceptionCatalog exceptionCatalog)
		{
			Check.NotNull(exceptionCatalog, nameof(exceptionCatalog));

			_exceptionCatalog = exceptionCatalog;
		}

		protected override async Task InterceptAsync(IInvocation invocation, Func<IInvocation, Task> proceed)
		{
			try
			{
				await proceed(invocation).ConfigureAwait(false);
			}
			catch (ServiceFaultException e)
			{
				if (TryCreateFaultException(e, out var exception))
				{
					throw exception;
				}

				throw;
			}
		}


		protected override async Task<TResult> InterceptAsync<TResult>(IInvocation invocation, Func<IInvocation, Task<TResult>> proceed)
		{
			try
			{
				return await proceed(invocation).ConfigureAwait(false);
			}
			catch (ServiceFaultException e)
			{
				if (TryCreateFaultException(e, out var exception))
				{
					throw exception;
				}

				throw;
			}
		}


		/// <summary>
		/// The detail is read by reflection because its type is known only at run time; this yields
		/// null if there is no Detail property.
		/// </summary>
		private static object GetDetail(FaultException e)
			=> e.GetType().GetProperty("Detail")?.GetValue(e);


		private bool TryCreateFaultException(ServiceFaultException serviceFaultException, out ServiceFaultException faultException)
		{
			var fe = serviceFaultException.InnerException as FaultException;

			if (fe != null && fe.GetType().IsGenericType)
			{
				// For FaultException<T>, T is the detail type.
				var faultRuntimeType = fe.GetType().GenericTypeArguments[0];

				if (faultRuntimeType == typeof(GenericOperationFault))
				{
					var genericFault = (GenericOperationFault) GetDetail(fe);

					// A GenericOperationFault is matched first by the runtime type of its Details.
					// If Details is null or that type has no entry, the check below tries
					// GenericOperationFault itself.
					if (genericFault.Details != null &&
						_exceptionCatalog.TryCreateException(genericFault.Details.GetType(), fe, () => genericFault.Details, out faultException))
					{
						return true;
					}
				}

				// The detail is passed as a factory, so it is read only if the catalog asks for
				// it.
				if (_exceptionCatalog.TryCreateException(faultRuntimeType, fe, () => GetDetail(fe), out faultException))
				{
					return true;
				}
			}

			// This is reached when the inner exception is missing or is not a typed
			// FaultException, or when no catalog entry matched.
			faultException = null;
			return false;
		}
	}
}
