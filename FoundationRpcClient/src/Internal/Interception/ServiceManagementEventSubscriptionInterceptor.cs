/*
 * Sends event add and remove calls on a proxy to the callback events object, invoking its method
 * of the same name with the same arguments; every other call proceeds down the pipeline. The
 * method lookup is built once from that object's runtime type.
 */
using System;
using System.Runtime.ExceptionServices;
using Castle.DynamicProxy;
using Check = Foundation.Annotations.Check;

namespace Foundation.Rpc.Client.Internal.Interception
{
	internal sealed class ServiceManagementEventSubscriptionInterceptor : IInterceptor
	{
		private readonly ICallbackEvents _callbackEvents;
		private readonly MethodInfoCache _callbackMethods;


		public ServiceManagementEventSubscriptionInterceptor(ICallbackEvents callbackEvents)
		{
			Check.NotNull(callbackEvents, nameof(callbackEvents));

			_callbackEvents = callbackEvents;
			_callbackMethods = new MethodInfoCache(_callbackEvents.GetType());
		}


		public void Intercept(IInvocation invocation)
		{
			if (IsEventSubscription(invocation.Method))
			{
				var method = _callbackMethods.GetMethod(invocation.Method.Name);

				// When no method matches, the accessor call is dropped: it neither reaches the
				// callback object nor proceeds.
				if (method != null)
				{
					try
					{
						method.Invoke(_callbackEvents, invocation.Arguments);
					}
					catch (System.Reflection.TargetInvocationException e)
					{
						// Rethrows the exception raised inside the reflected method with its
						// original stack trace, not the reflection wrapper.
						ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
					}
				}
			}
			else
			{
				invocation.Proceed();
			}
		}


		private static bool IsEventSubscription(System.Reflection.MethodInfo method)
		{
			// The special-name check excludes ordinary methods whose names merely start with these
			// prefixes.
			return method.IsSpecialName
				&& (method.Name.StartsWith("add_", StringComparison.Ordinal) || method.Name.StartsWith("remove_", StringComparison.Ordinal));
		}
	}
}
