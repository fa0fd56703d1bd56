/*
 * Extends the quarantine contents interface with events for an item being reverted and for a
 * failed revert.
 */
using Calvotor.Abstractions.Quarantine;
using System;

namespace Calvotor.Scanner.Quarantine;

interface IQuarantineContentsInternal : IQuarantineContents
{
    event EventHandler<QuarantineItemRevertEventArgs>? ItemReverting;
    event EventHandler<QuarantineItemRevertEventArgs>? ItemRevertFailed;
}
