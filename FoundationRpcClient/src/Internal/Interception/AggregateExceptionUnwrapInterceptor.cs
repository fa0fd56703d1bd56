using System;
using System.Runtime.ExceptionServices;
using Castle.DynamicProxy;

namespace Foundation.Rpc.Client.Internal.Interception
{
    /// <summary>
    /// A call that fails with an AggregateException of a single exception throws that exception
    /// instead, with its original stack.
    /// </summary>
    internal sealed class AggregateExceptionUnwrapInterceptor : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            try
            {
                invocation.Proceed();
            }
            catch (AggregateException exception) when (exception.InnerExceptions.Count == 1)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException!).Throw();
            }
        }
    }
}
