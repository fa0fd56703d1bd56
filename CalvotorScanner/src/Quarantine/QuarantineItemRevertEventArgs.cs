/*
 * Event args that carry a reverted quarantine item for the revert events; the constructor rejects
 * a null item.
 */
using System;
using Calvotor.Abstractions.Quarantine;
using Foundation.Annotations;

namespace Calvotor.Scanner.Quarantine;

internal sealed class QuarantineItemRevertEventArgs
    : EventArgs
{
    public QuarantineItemRevertEventArgs(QuarantineRevertedItem revertedItem)
    {
        Item = Check.NotNull(revertedItem);
    }

    public QuarantineRevertedItem Item { get; }
}
