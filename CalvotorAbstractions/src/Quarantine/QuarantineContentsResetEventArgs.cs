using System;
using System.Collections.Immutable;
using Foundation.Annotations;

namespace Calvotor.Abstractions.Quarantine
{
  /// <summary> EventArgs for <see cref="IQuarantine.ItemsReset"/> event </summary>
  public sealed class QuarantineContentsResetEventArgs : EventArgs
  {
    /// <summary>
    /// Both snapshots are immutable, so handlers can keep them without copying or fearing later
    /// changes.
    /// </summary>
    private readonly IImmutableDictionary<String, QuarantineItem> m_oldItems;
    private readonly IImmutableDictionary<String, QuarantineItem> m_newItems;

    /// <summary> Instantiates <see cref="QuarantineContentsResetEventArgs"/> </summary>
    /// <param name="oldItems"> Backup of the quarantine's content before reset </param>
    /// <param name="newItems"> New empty quarantine state </param>
    public QuarantineContentsResetEventArgs(
      IImmutableDictionary<String, QuarantineItem> oldItems,
      IImmutableDictionary<String, QuarantineItem> newItems)
    {
      // Neither snapshot may be null; a reset to nothing is expressed as an empty dictionary, not
      // null.
      m_oldItems = Check.NotNull(oldItems, nameof(oldItems));
      m_newItems = Check.NotNull(newItems, nameof(newItems));
    }

    /// <summary> Backup of the quarantine's content before reset </summary>
    public IImmutableDictionary<String, QuarantineItem> OldItems =>
      m_oldItems;

    /// <summary> New empty quarantine state </summary>
    public IImmutableDictionary<String, QuarantineItem> NewItems =>
      m_newItems;
  }
}
