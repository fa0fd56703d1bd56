/*
 * Exposes quarantined items as an immutable list and raises a separate event for each kind of
 * change: items added, removed or reverted.
 */
using System;
using System.Collections.Immutable;

namespace Calvotor.Abstractions.Quarantine;

public interface IQuarantineContents
{
    #region Events

    event EventHandler<QuarantineItemsAddEventArgs> ItemsAdded;

    event EventHandler<QuarantineItemsRemoveEventArgs> ItemsRemoved;

    event EventHandler<QuarantineItemsRevertEventArgs> ItemsReverted;

    #endregion

    #region Properties

    IImmutableList<QuarantineItem> Items { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Returns an IDisposable; dispose it, as in a using statement, when the block on changes
    /// should end.
    /// </summary>
    IDisposable BlockMutation();

    #endregion
}
