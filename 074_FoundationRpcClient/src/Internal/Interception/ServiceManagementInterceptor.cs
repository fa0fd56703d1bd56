using System.Runtime.ExceptionServices;
using System.ServiceModel;
using Castle.DynamicProxy;
using Check = Foundation.Annotations.Check;

namespace Foundation.Rpc.Client.Internal.Interception
{
	/// <summary>
	/// Routes calls whose name matches a member of the channel type to the currently established
	/// channel; unmatched calls continue down the pipeline.
	/// </summary>
	internal sealed class ServiceManagementInterceptor : IInterceptor
	{
		private readonly IEstablishedChannelProvider _channelProvider;
		private readonly MethodInfoCache _channelMethods;


		public ServiceManagementInterceptor(IEstablishedChannelProvider channelProvider, IChannelFactory channelFactory)
		{
			Check.NotNull(channelProvider, nameof(channelProvider));

			_channelProvider = channelProvider;
			_channelMethods = new MethodInfoCache(channelFactory.GetChannelType());
		}


		public void Intercept(IInvocation invocation)
		{
			var method = _channelMethods.GetMethod(invocation.Method.Name);

			if (method != null)
			{
			    // Fetched on every call so the live channel is used even after it has been
			    // replaced.
			    var channel = _channelProvider.GetChannel();

				try
				{
					invocation.ReturnValue = method.Invoke(channel, invocation.Arguments);
				}
				catch (System.Reflection.TargetInvocationException e)
				{
					// Unwraps the reflection wrapper so callers see the channel's exception with
					// its original stack trace.
					ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
				}
			}
			else
			{
				invocation.Proceed();
			}
		}
	}
}
