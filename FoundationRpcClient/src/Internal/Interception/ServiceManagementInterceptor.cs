using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Check = Foundation.Annotations.Check;

namespace Foundation.Rpc.Client.Internal.Interception
{
	/// <summary>
	/// Routes calls whose name matches a member of the channel type to the currently established
	/// channel; unmatched calls continue down the pipeline.
	/// </summary>
	/// <remarks>
	/// Mono's WCF client never completes the task of a task-based operation, so under Mono such a
	/// call (<c>SendQueryAsync</c>, <c>ExecuteAsync</c>) runs the channel's blocking operation of
	/// the same name without "Async" on the thread pool, and the task is that run.
	/// </remarks>
	internal sealed class ServiceManagementInterceptor : IInterceptor
	{
		private static readonly MethodInfo RunBlockingOfTMethod =
			typeof(ServiceManagementInterceptor).GetMethod(nameof(RunBlocking), BindingFlags.NonPublic | BindingFlags.Static)!;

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

				if (MonoRuntime.IsRunning && TryGetBlockingMethod(method, out var blockingMethod))
				{
					invocation.ReturnValue = RunOnThreadPool(blockingMethod, channel, invocation.Arguments, method.ReturnType);
					return;
				}

				try
				{
					invocation.ReturnValue = InvokeOnChannel(method, channel, invocation.Arguments);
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

		private bool TryGetBlockingMethod(MethodInfo method, out MethodInfo blockingMethod)
		{
			blockingMethod = null!;

			if (!typeof(Task).IsAssignableFrom(method.ReturnType) || !method.Name.EndsWith("Async", StringComparison.Ordinal))
			{
				return false;
			}

			var candidate = _channelMethods.GetMethod(method.Name.Substring(0, method.Name.Length - "Async".Length));
			if (candidate == null || typeof(Task).IsAssignableFrom(candidate.ReturnType))
			{
				return false;
			}

			blockingMethod = candidate;
			return true;
		}

		private static object RunOnThreadPool(MethodInfo blockingMethod, object channel, object[] arguments, Type returnType)
		{
			if (returnType == typeof(Task))
			{
				return Task.Run(() => { InvokeBlocking(blockingMethod, channel, arguments); });
			}

			return RunBlockingOfTMethod.MakeGenericMethod(returnType.GetGenericArguments()[0])
				.Invoke(null, new[] { blockingMethod, channel, arguments });
		}

		private static Task<TResult> RunBlocking<TResult>(MethodInfo blockingMethod, object channel, object[] arguments)
		{
			return Task.Run(() => (TResult)InvokeBlocking(blockingMethod, channel, arguments));
		}

		private static object InvokeBlocking(MethodInfo blockingMethod, object channel, object[] arguments)
		{
			try
			{
				return InvokeOnChannel(blockingMethod, channel, arguments);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
				throw;
			}
		}

		/// <summary>
		/// Mono's duplex channel can hand one call's reply to another call made at the same time on
		/// it, so there the calls on a channel go one at a time.
		/// </summary>
		private static object InvokeOnChannel(MethodInfo method, object channel, object[] arguments)
		{
			if (!MonoRuntime.IsRunning)
			{
				return method.Invoke(channel, arguments);
			}

			lock (channel)
			{
				return method.Invoke(channel, arguments);
			}
		}
	}
}
