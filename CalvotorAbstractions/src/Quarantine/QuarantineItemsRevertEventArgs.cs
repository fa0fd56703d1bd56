using System;
using System.Collections.Immutable;
using Foundation.Annotations;

namespace Calvotor.Abstractions.Quarantine
{
  /// <summary> EventArgs for <see cref="IQuarantine.ItemsReverted"/> event </summary>
  public sealed class QuarantineItemsRevertEventArgs : EventArgs
  {
    /// <summary>
    /// Each entry pairs the original quarantine item with the location it was restored to.
    /// </summary>
    private readonly IImmutableList<QuarantineRevertedItem> m_items;

    /// <summary> Instantiates <see cref="QuarantineItemsRevertEventArgs"/> </summary>
    /// <param name="items"> Items thank have been reverted from the quarantine </param>
    public QuarantineItemsRevertEventArgs(IImmutableList<QuarantineRevertedItem> items)
    {
      // The list must be non-empty; a restore that reverts nothing does not produce this event.
      m_items = Check.NotEmpty<IImmutableList<QuarantineRevertedItem>, QuarantineRevertedItem>(items, nameof(items));
    }

    /// <summary> Items which have been reverted from the quarantine </summary>
    public IImmutableList<QuarantineRevertedItem> Items => m_items;
  }
}
