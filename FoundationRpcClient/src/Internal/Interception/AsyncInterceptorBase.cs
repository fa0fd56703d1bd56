using System;
using System.Reflection;
using System.Threading.Tasks;
using Castle.DynamicProxy;

namespace Foundation.Rpc.Client.Internal.Interception
{
    /// <summary>
    /// An interceptor written once, as asynchronous code, for every kind of intercepted method:
    /// a Task or Task&lt;T&gt; method gets the interceptor's task as its result; a synchronous method
    /// waits for it.
    /// </summary>
    /// <remarks>
    /// The rest of the chain runs when the interceptor calls proceed; an exception it throws comes
    /// back as the faulted task proceed returns.
    /// </remarks>
    internal abstract class AsyncInterceptorBase : IInterceptor
    {
        /// <summary>
        /// Looked up once. The Task&lt;T&gt; case closes this generic method over T at run time,
        /// because T is known only from the intercepted signature.
        /// </summary>
        private static readonly MethodInfo InterceptTaskOfTMethod =
            typeof(AsyncInterceptorBase).GetMethod(nameof(InterceptTaskOfT), BindingFlags.NonPublic | BindingFlags.Instance)!;

        public void Intercept(IInvocation invocation)
        {
            // The captured proceed info lets the chain continue after Intercept has returned,
            // which an asynchronous interceptor needs; invocation.Proceed only works during
            // Intercept.
            var proceedInfo = invocation.CaptureProceedInfo();
            var returnType = invocation.Method.ReturnType;

            if (returnType == typeof(Task))
            {
                invocation.ReturnValue = InterceptAsync(invocation, inv => ProceedTask(inv, proceedInfo));
            }
            else if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
            {
                // Invoking through reflection wraps any exception thrown synchronously in a
                // TargetInvocationException.
                InterceptTaskOfTMethod.MakeGenericMethod(returnType.GetGenericArguments()[0])
                    .Invoke(this, new object[] { invocation, proceedInfo });
            }
            else if (returnType == typeof(void))
            {
                // Blocks the calling thread until the interceptor's task ends; GetResult rethrows
                // a failure unwrapped.
                InterceptAsync(invocation, inv => ProceedSynchronous(inv, proceedInfo)).GetAwaiter().GetResult();
            }
            else
            {
                // Any other return type, value types included: the result travels boxed as object
                // and is assigned back.
                invocation.ReturnValue = InterceptAsync(invocation, inv => ProceedSynchronousWithResult(inv, proceedInfo)).GetAwaiter().GetResult();
            }
        }

        protected abstract Task InterceptAsync(IInvocation invocation, Func<IInvocation, Task> proceed);

        protected abstract Task<TResult> InterceptAsync<TResult>(IInvocation invocation, Func<IInvocation, Task<TResult>> proceed);

        private void InterceptTaskOfT<TResult>(IInvocation invocation, IInvocationProceedInfo proceedInfo)
        {
            invocation.ReturnValue = InterceptAsync(invocation, inv => ProceedTaskOfT<TResult>(inv, proceedInfo));
        }

        private static Task ProceedTask(IInvocation invocation, IInvocationProceedInfo proceedInfo)
        {
            try
            {
                proceedInfo.Invoke();

                // A target that returns null instead of a task counts as completed.
                return (Task)invocation.ReturnValue ?? Task.CompletedTask;
            }
            catch (Exception exception)
            {
                // A synchronous throw becomes a faulted task, the way an async method reports
                // failure.
                return Task.FromException(exception);
            }
        }

        private static Task<TResult> ProceedTaskOfT<TResult>(IInvocation invocation, IInvocationProceedInfo proceedInfo)
        {
            try
            {
                proceedInfo.Invoke();

                // A null task becomes a completed task holding default(TResult).
                return (Task<TResult>)invocation.ReturnValue ?? Task.FromResult(default(TResult)!);
            }
            catch (Exception exception)
            {
                return Task.FromException<TResult>(exception);
            }
        }

        private static Task ProceedSynchronous(IInvocation invocation, IInvocationProceedInfo proceedInfo)
        {
            try
            {
                proceedInfo.Invoke();

                return Task.CompletedTask;
            }
            catch (Exception exception)
            {
                return Task.FromException(exception);
            }
        }

        private static Task<object> ProceedSynchronousWithResult(IInvocation invocation, IInvocationProceedInfo proceedInfo)
        {
            try
            {
                proceedInfo.Invoke();

                return Task.FromResult(invocation.ReturnValue);
            }
            catch (Exception exception)
            {
                return Task.FromException<object>(exception);
            }
        }
    }
}
