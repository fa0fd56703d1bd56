using System;
using System.Globalization;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using NLog;

namespace Foundation.Rpc.Client.Internal.Interception
{
    /// <summary>
    /// Logs every call that fails with a <see cref="ServiceCommunicationException"/>, then lets the
    /// exception through.
    /// </summary>
    internal sealed class CommunicationErrorLoggingAsyncInterceptor : AsyncInterceptorBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        protected override async Task InterceptAsync(IInvocation invocation, Func<IInvocation, Task> proceed)
        {
            try
            {
                await proceed(invocation).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException exception)
            {
                Log(invocation, exception);

                // The bare throw rethrows the same exception with its original stack, so this
                // interceptor only observes the failure and never changes it.
                throw;
            }
        }

        protected override async Task<TResult> InterceptAsync<TResult>(IInvocation invocation, Func<IInvocation, Task<TResult>> proceed)
        {
            try
            {
                return await proceed(invocation).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException exception)
            {
                Log(invocation, exception);

                throw;
            }
        }

        private static void Log(IInvocation invocation, ServiceCommunicationException exception)
        {
            // Only the first argument's type name is logged, never its value. With no arguments,
            // or a null first argument, the parentheses stay empty.
            Logger.Warn(exception, CultureInfo.InvariantCulture, "Service call {0}({1}) failed",
                invocation.Method.Name, invocation.Arguments.Length > 0 ? invocation.Arguments[0]?.GetType().Name : string.Empty);
        }
    }
}
