using System;
using System.Collections.Immutable;
using Foundation.Annotations;

namespace Calvotor.Abstractions.Quarantine
{
  /// <summary> EventArgs for <see cref="IQuarantine.ItemsRemoved"/> event </summary>
  public sealed class QuarantineItemsRemoveEventArgs : EventArgs
  {
    /// <summary>
    /// Non-empty immutable list; the event is never raised for an empty removal.
    /// </summary>
    private readonly IImmutableList<QuarantineItem> m_items;

    /// <summary> Instantiates <see cref="QuarantineItemsRemoveEventArgs"/> </summary>
    /// <param name="items"> Removed from the quarantine items </param>
    public QuarantineItemsRemoveEventArgs(IImmutableList<QuarantineItem> items)
    {
      // Null or empty input is rejected here, so handlers need not check Items for emptiness.
      m_items = Check.NotEmpty<IImmutableList<QuarantineItem>, QuarantineItem>(items, nameof(items));
    }

    /// <summary> Removed from the quarantine items </summary>
    public IImmutableList<QuarantineItem> Items => m_items;
  }
}
