/*
 * Awaits an engine manager reaching a given state, returning at once if it is already there.
 */
using Foundation.Common;
using Foundation.Common.Threading;
using SG9KiyIbtdgGDf12qr;

namespace Calvotor.Abstractions.Engine;

public static class EngineManagerExtensions
{
	public static async Task WaitStateAsync(this IEngineManager engineManager, EngineState state,
		CancellationToken token)
	{
		Foundation.Annotations.Check.NotNull(engineManager, z2jc63fLkugS1X8Q9N.tE1kD1vbB(~678237784 ^ -678237111));
		// stopper lets the method end its own wait; because it is cancelled only in that case,
		// cancellation through token still reaches the caller as OperationCanceledException.
		using var stopper = new CancellationTokenSource();
		using var linkedTokenTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token, stopper.Token);
		try
		{
			// The waiter is created before State is read; its filter accepts only a StateChanged
			// event whose new Value equals state, and the handler is removed through the second
			// delegate.
			Task<ValueChangedEventArgs<EngineState>> waitTask = TaskServices.WaitForEventAsync<ValueChangedEventArgs<EngineState>>(delegate(EventHandler<ValueChangedEventArgs<EngineState>> handler)
			{
				engineManager.StateChanged += handler;
			}, delegate(EventHandler<ValueChangedEventArgs<EngineState>> handler)
			{
				engineManager.StateChanged -= handler;
			}, (ValueChangedEventArgs<EngineState> args) => args.Value == state, linkedTokenTokenSource.Token);
			if (engineManager.State == state)
			{
				// Already in the target state, so cancelling stopper ends the wait and the catch
				// filter below swallows that cancellation, making the method return normally.
				stopper.Cancel();
			}
			await waitTask.ConfigureAwait(false);
		}
		catch (OperationCanceledException) when (stopper.IsCancellationRequested)
		{
		}
	}
}
