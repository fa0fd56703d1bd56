using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Castle.DynamicProxy;

namespace Foundation.Rpc.Client.Internal.Interception
{
    /// <summary>
    /// Turns the transport's exceptions into the client's own: a fault sent by the service becomes a
    /// <see cref="ServiceFaultException"/> holding it, an unreachable endpoint a
    /// <see cref="ServiceUnavailableException"/>, any other communication failure or timeout a
    /// <see cref="ServiceCommunicationException"/>.
    /// </summary>
    internal sealed class ServiceManagementCommunicationErrorAsyncInterceptor : AsyncInterceptorBase
    {
        protected override async Task InterceptAsync(IInvocation invocation, Func<IInvocation, Task> proceed)
        {
            try
            {
                await proceed(invocation).ConfigureAwait(false);
            }
            catch (Exception exception) when (TryTranslate(exception, out var translated))
            {
                throw translated;
            }
        }

        protected override async Task<TResult> InterceptAsync<TResult>(IInvocation invocation, Func<IInvocation, Task<TResult>> proceed)
        {
            try
            {
                return await proceed(invocation).ConfigureAwait(false);
            }
            catch (Exception exception) when (TryTranslate(exception, out var translated))
            {
                throw translated;
            }
        }

        private static bool TryTranslate(Exception exception, out ServiceCommunicationException translated)
        {
            switch (exception)
            {
                case FaultException faultException:
                    translated = new ServiceFaultException(faultException.Message, faultException);
                    return true;
                case EndpointNotFoundException _:
                case ServerTooBusyException _:
                    translated = new ServiceUnavailableException(exception.Message, exception);
                    return true;
                case CommunicationException _:
                case TimeoutException _:
                case ObjectDisposedException _:
                    translated = new ServiceCommunicationException(exception.Message, exception);
                    return true;
                default:
                    translated = null!;
                    return false;
            }
        }
    }
}
