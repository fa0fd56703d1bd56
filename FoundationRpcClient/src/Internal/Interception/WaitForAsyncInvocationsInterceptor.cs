/*
 * Records each task returned by a proxied call. When this interceptor is disposed, or the service
 * communication raises Disposing, pending calls get up to five seconds to finish.
 */
using System;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Check = Foundation.Annotations.Check;

namespace Foundation.Rpc.Client.Internal.Interception
{
	internal sealed class WaitForAsyncInvocationsInterceptor : IInterceptor, IDisposable
	{
		private static readonly TimeSpan WaitAllTimeout = TimeSpan.FromSeconds(5);
		private readonly IServiceCommunicationInternal _serviceCommunicationInternal;
		private readonly RpcInvocations _rpcInvocations;


		public WaitForAsyncInvocationsInterceptor(IServiceCommunicationInternal serviceCommunicationInternal)
		{
			_serviceCommunicationInternal = serviceCommunicationInternal;
			_rpcInvocations = new RpcInvocations();

			_serviceCommunicationInternal.Disposing += OnDisposing;
		}


		public void Dispose()
		{
			_serviceCommunicationInternal.Disposing -= OnDisposing;
			// Both an explicit Dispose and the Disposing event lead here; the wait is bounded by
			// WaitAllTimeout.
			_rpcInvocations.WaitAll(WaitAllTimeout);
		}


		public void Intercept(IInvocation invocation)
		{
			invocation.Proceed();

			// Synchronous results are not watched; Task<T> results also match here.
			if (invocation.ReturnValue is Task task)
			{
				_rpcInvocations.Watch(task, invocation.Method.Name);
			}
		}


		private void OnDisposing(object sender, EventArgs e)
		{
			Dispose();
		}
	}
}
