using Castle.DynamicProxy;

namespace Foundation.Rpc.Client.Internal.Interception
{
    /// <summary>
    /// Ends the chain of a proxy without target: a call no interceptor before it handled does
    /// nothing and returns the return value as it stands.
    /// </summary>
    internal sealed class NullInterceptor : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
        }
    }
}
