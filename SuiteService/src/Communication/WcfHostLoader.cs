/*
 * Creates the WCF service host in the background and disposes it on shutdown, running both steps
 * through one logging task queue that this object creates and owns. Initialize enqueues host
 * creation without waiting for it. Dispose and DisposeAsync each enqueue disposal of whatever host
 * was stored on that same queue, wait for that step, and then release their ownership of the
 * queue.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Rpc.Server;

namespace Suite.Service.Communication;

internal sealed class WcfHostLoader : IContainerScopeService, IAsyncDisposable
{
    private readonly IServiceHostFactory WcfHostFactory;
    private readonly ITaskQueue HostLoadQueue;
    private readonly ITaskQueueOwnershipToken HostLoadQueueOwnership;

    private IWcfServiceHost? WcfHost;
    /// <summary>
    /// Is 0 while the loader is live and 1 once teardown has begun; Interlocked.Exchange lets only
    /// the first call to Dispose or DisposeAsync do the teardown.
    /// </summary>
    private int IsDisposed;

    public WcfHostLoader(IServiceHostFactory wcfHostFactory)
    {
        Check.NotNull(wcfHostFactory, nameof(wcfHostFactory));

        WcfHostFactory = wcfHostFactory;

        HostLoadQueue = TaskQueueFactory.CreateWithLogging(nameof(WcfHostLoader), ref HostLoadQueueOwnership);
    }

    public void Initialize()
    {
        // Fire-and-forget: the returned task is discarded, and failures during host creation are
        // passed to ExceptionPolicy instead of reaching the caller.
        _ = HostLoadQueue
            .WithOperationName(nameof(Initialize))
            .OnException<Exception>(exception => ExceptionPolicy.ReportException(exception))
            .Enqueue(CreateWcfHost);
    }

    public async ValueTask DisposeAsync()
    {
        if (Interlocked.Exchange(ref IsDisposed, 1) == 0)
        {
            await HostLoadQueue.WithOperationName(nameof(DisposeAsync)).Enqueue(() => WcfHost.TryAsyncDispose()).ConfigureAwait(false);

            await HostLoadQueueOwnership.DisposeAsync().ConfigureAwait(false);
        }
    }

    public void Dispose()
    {
        if (Interlocked.Exchange(ref IsDisposed, 1) == 0)
        {
            HostLoadQueue.WithOperationName(nameof(Dispose)).Enqueue(() => WcfHost.TryAsyncDispose()).GetAwaiter().GetResult();

            HostLoadQueueOwnership.Dispose();
        }
    }

    private async Task<IWcfServiceHost> CreateWcfHost()
    {
        IWcfServiceHost wcfServiceHost = await WcfHostFactory.CreateAsync().ConfigureAwait(false);

        // Kept so the dispose step can reach the host; it stays null if creation has not finished
        // or has thrown.
        WcfHost = wcfServiceHost;

        return wcfServiceHost;
    }
}
