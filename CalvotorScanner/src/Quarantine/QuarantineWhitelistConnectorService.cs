/*
 * Keeps the whitelist in step with quarantine reverts. When an item starts reverting, its restored
 * location is whitelisted as a file, and if the revert then fails that entry is removed again.
 * Initialize subscribes to both quarantine events and Dispose unsubscribes, so reverts are tracked
 * only between those two calls.
 */
using System;
using Calvotor.Abstractions.Whitelist;
using Foundation.Annotations;
using Foundation.Composition;

namespace Calvotor.Scanner.Quarantine;

internal class QuarantineWhitelistConnectorService : IContainerScopeService, IDisposable
{
    private readonly IQuarantineContentsInternal _quarantineContents;
    private readonly IWhitelistControls _whitelistControls;

    public QuarantineWhitelistConnectorService(IQuarantineContentsInternal quarantineContents, IWhitelistControls whitelistControls)
    {
        Check.NotNull(quarantineContents);
        Check.NotNull(whitelistControls);

        _quarantineContents = quarantineContents;
        _whitelistControls = whitelistControls;
    }

    public void Initialize()
    {
        _quarantineContents.ItemReverting += OnItemReverting;
        _quarantineContents.ItemRevertFailed += OnItemRevertFailed;
    }

    public void Dispose()
    {
        _quarantineContents.ItemReverting -= OnItemReverting;
        _quarantineContents.ItemRevertFailed -= OnItemRevertFailed;
    }

    private void OnItemReverting(object sender, QuarantineItemRevertEventArgs e)
    {
        // The whitelist entry is added while the revert is still in progress, not after it has
        // succeeded.
        _whitelistControls.AddItem(e.Item.RevertedLocation, WhitelistItemType.File);
    }

    private void OnItemRevertFailed(object sender, QuarantineItemRevertEventArgs e)
    {
        // Removes the entry that OnItemReverting added for the same reverted location.
        _whitelistControls.RemoveItem(e.Item.RevertedLocation, WhitelistItemType.File);
    }
}
