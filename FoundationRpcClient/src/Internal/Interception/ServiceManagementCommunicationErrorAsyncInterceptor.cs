using System;
using System.Threading.Tasks;
using Castle.DynamicProxy;

namespace Foundation.Rpc.Client.Internal.Interception
{
    /// <summary>
    /// Turns the transport's exceptions into the client's own (<see cref="CommunicationExceptions"/>).
    /// </summary>
    internal sealed class ServiceManagementCommunicationErrorAsyncInterceptor : AsyncInterceptorBase
    {
        protected override async Task InterceptAsync(IInvocation invocation, Func<IInvocation, Task> proceed)
        {
            // The when filter runs before the stack unwinds, so exceptions TryTranslate rejects
            // are never caught and pass through unchanged.
            try
            {
                await proceed(invocation).ConfigureAwait(false);
            }
            catch (Exception exception) when (CommunicationExceptions.TryTranslate(exception, out var translated))
            {
                throw translated;
            }
        }

        /// <summary>
        /// This is the same translation for calls that return a value.
        /// </summary>
        protected override async Task<TResult> InterceptAsync<TResult>(IInvocation invocation, Func<IInvocation, Task<TResult>> proceed)
        {
            try
            {
                return await proceed(invocation).ConfigureAwait(false);
            }
            catch (Exception exception) when (CommunicationExceptions.TryTranslate(exception, out var translated))
            {
                throw translated;
            }
        }
    }
}
