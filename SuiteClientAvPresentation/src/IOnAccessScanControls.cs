/*
 * Groups three asynchronous commands that turn on-access scanning on or off, with a separate
 * disable command kept apart from the plain one.
 */
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation
{
    public interface IOnAccessScanControls
    {
        IAsyncPresentationCommand EnableCommand { get; }

        IAsyncPresentationCommand DisableCommand { get; }

        IAsyncPresentationCommand DisableForExpiredCommand { get; }
    }
}
