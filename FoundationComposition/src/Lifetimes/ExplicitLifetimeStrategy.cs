/*
 * Keeps one asynchronous unload action per strategy instance. RegisterUnloadAction stores the
 * action and arms the strategy, and UnloadAsync runs it and disarms it, so each unload must follow
 * a registration.
 */
using System;
using System.Threading.Tasks;

using Foundation.Annotations;

namespace Foundation.Composition.Lifetimes
{
    public sealed class ExplicitLifetimeStrategy<TService>
        : ILifetimeStrategy<TService>
        where TService : class
    {
        private Func<Task> _unloadActionFunc;
        private bool _disposable;

        public void RegisterUnloadAction(TService service, [NotNull] Func<Task> unloadActionFunc)
        {
            Check.NotNull(unloadActionFunc, nameof(unloadActionFunc));

            // A later registration replaces the earlier action; the service argument is never
            // stored.
            _unloadActionFunc = unloadActionFunc;
            _disposable = true;
        }

        public async Task UnloadAsync()
        {
            if (!_disposable)
                throw new InvalidOperationException("Service is not registered. Please call \"RegisterUnloadAction\" first!");
            
            if (_unloadActionFunc != null)
                await _unloadActionFunc().ConfigureAwait(false);

            // Disarming means a second UnloadAsync without a new registration throws.
            _disposable = false;
        }
    }
}
