/*
 * Awaits the on-access engine manager reaching a given OnAccessEngineState, with the same flow as
 * the IEngineManager overload.
 */
using Foundation.Common;
using Foundation.Common.Threading;
using SG9KiyIbtdgGDf12qr;

namespace Calvotor.Abstractions.Engine;

public static class OnAccessEngineManagerExtensions
{
	public static async Task WaitStateAsync(
		this IOnAccessEngineManager engineManager,
		OnAccessEngineState state,
		CancellationToken token)
	{
		Foundation.Annotations.Check.NotNull(engineManager, z2jc63fLkugS1X8Q9N.tE1kD1vbB((2001966642 - 1022924915) ^ 979040337));
		using var stopper = new CancellationTokenSource();
		// The linked token ends the wait on either the caller's cancellation or stopper; only
		// stopper's cancellation is swallowed by the catch filter.
		using var linkedTokenTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token, stopper.Token);
		try
		{
			// Set up before the State check, with a filter matching only events whose new Value
			// equals state.
			var waitTask = TaskServices.WaitForEventAsync<ValueChangedEventArgs<OnAccessEngineState>>(
					handler => engineManager.StateChanged += handler,
					handler => engineManager.StateChanged -= handler,
					args => args.Value == state,
					linkedTokenTokenSource.Token);
			// Target state already reached: cancel the pending wait instead of waiting for a
			// change.
			if (engineManager.State == state) stopper.Cancel();
			_ = await waitTask.ConfigureAwait(false);
		}
		catch (OperationCanceledException) when (stopper.IsCancellationRequested)
		{
		}
	}
}
