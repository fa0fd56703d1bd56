using System;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

namespace Foundation.Sdk.Composition.Modularity
{
    /// <summary>
    /// Represents a disposable module...
    /// </summary>
    public abstract class DisposableModule<TRoot> : UnloadableModule<TRoot>, IDisposable, IAsyncDisposable where TRoot : class
    {
        /// <summary>
        /// Once set, later Dispose calls do nothing.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Provides a base constructor that must be used by derived types.
        /// </summary>
        /// <param name="logger">A non-null logger that is used to log operations.</param>
        /// <param name="parent">The parent module.</param>
        /// <param name="behaviors">The behaviors derived types want to add to the module.</param>
        protected DisposableModule(ILogger<DisposableModule<TRoot>> logger, IApplicationModule parent, params IModuleBehavior[] behaviors) : base(logger, parent, behaviors)
        {

        }

        #region IDisposable methods and properties...

        /// <summary>
        /// Will guarantee the module is unloaded and any associated resources are disposed.
        /// </summary>
        public void Dispose()
        {
            // Synchronous disposal blocks on UnloadAsync, which can deadlock on a single-threaded
            // context awaiting its completion.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region IAsyncDisposable methods and properties...

        /// <summary>
        /// Unloads the module asynchronously...
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // The unload is awaited first; Dispose(false) then only marks the module disposed
            // without unloading again.
            await DisposeAsyncCore().ConfigureAwait(false);
            Dispose(false);

            // Suppressed after the async path too, so no finalizer runs for an already disposed
            // module.
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>.
        /// Virtualized dispose pattern...
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Unloading happens only on explicit disposal and only when the module is loaded.
                if (disposing && IsLoaded)
                    UnloadAsync().GetAwaiter().GetResult();
                disposed = true;
            }
        }

        /// <summary>
        /// Does not set the disposed flag; DisposeAsync relies on the following Dispose(false) to
        /// do that.
        /// </summary>
        protected virtual async ValueTask DisposeAsyncCore()
        {
            if (!disposed && IsLoaded)
                await UnloadAsync().ConfigureAwait(false);
        }
    }
}
