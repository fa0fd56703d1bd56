using System;
using System.Collections.Immutable;
using Foundation.Annotations;

namespace Calvotor.Abstractions.Quarantine
{
  /// <summary> EventArgs for <see cref="IQuarantine.ItemsAdded"/> event </summary>
  public sealed class QuarantineItemsAddEventArgs : EventArgs
  {
    /// <summary>
    /// Non-empty immutable list of the items added in one batch.
    /// </summary>
    private readonly IImmutableList<QuarantineItem> m_items;
    /// <summary>
    /// Identifies the scanner instance that produced the detections, letting handlers tell batches
    /// from different scanners apart.
    /// </summary>
    private readonly Guid m_scannerId;

    /// <summary> Instantiates <see cref="QuarantineItemsAddEventArgs"/> </summary>
    /// <param name="items"> Added to the quarantine items </param>
    /// <param name="scannerId"> Scanner instance identifier where quarantine threats were detected </param>
    public QuarantineItemsAddEventArgs(IImmutableList<QuarantineItem> items, Guid scannerId)
    {
      // An empty batch is rejected, so the event is only raised when something was actually added.
      m_items = Check.NotEmpty<IImmutableList<QuarantineItem>, QuarantineItem>(items, nameof(items));
      m_scannerId = scannerId;
    }

    /// <summary> Added to the quarantine items </summary>
    public IImmutableList<QuarantineItem> Items => m_items;

    /// <summary> Scanner instance identifier where quarantine threats were detected </summary>
    public Guid ScannerId => m_scannerId;
  }
}
