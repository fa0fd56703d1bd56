/*
 * Wraps asynchronous proxied calls so that, once the underlying call finishes or fails, the
 * caller's continuation does not run inline on the completing thread when no synchronization
 * context is present.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Castle.DynamicProxy;

namespace Foundation.Rpc.Client.Internal.Interception
{
	internal sealed class ServiceManagementDeadlockAsyncInterceptor : AsyncInterceptorBase
	{
		protected override async Task InterceptAsync(IInvocation invocation, Func<IInvocation, Task> proceed)
		{
			try
			{
				await proceed(invocation).ConfigureAwait(false);
			}
			finally
			{
				// This sits in finally, so faulted calls are covered too; Task.Yield queues the
				// rest of the method instead of continuing synchronously.
				if (SynchronizationContext.Current == null)
				{
					await Task.Yield();
				}
			}
		}


		protected override async Task<TResult> InterceptAsync<TResult>(IInvocation invocation, Func<IInvocation, Task<TResult>> proceed)
		{
			try
			{
				return await proceed(invocation)
					.ConfigureAwait(false);
			}
			finally
			{
				if (SynchronizationContext.Current == null)
				{
					await Task.Yield();
				}
			}
		}
	}
}
