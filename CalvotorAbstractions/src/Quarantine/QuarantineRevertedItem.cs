using System;
using Foundation.Annotations;

namespace Calvotor.Abstractions.Quarantine
{
  /// <summary> An item in <see cref="IQuarantine"/>. Represents content of an instance of <see cref="IQuarantine"/> </summary>
  public sealed class QuarantineRevertedItem
  {
    /// <summary>
    /// The original quarantine item together with where its file was restored.
    /// </summary>
    private readonly QuarantineItem m_item;
    private readonly String m_revertedLocation;

    /// <summary> Instantiates <see cref="QuarantineRevertedItem"/> </summary>
    public QuarantineRevertedItem(QuarantineItem item, String revertedLocation)
    {
      m_item              = Check.NotNull(item, nameof(item));
      // The restore location must be non-empty, unlike QuarantinedPath, which is not checked.
      m_revertedLocation = Check.NotEmpty(revertedLocation, nameof(revertedLocation));
    }

    /// <inheritdoc cref="QuarantineItem"/>
    public QuarantineItem Item => m_item;

    /// <summary> Location where file was reverted to </summary>
    public String RevertedLocation => m_revertedLocation;
  }
}
