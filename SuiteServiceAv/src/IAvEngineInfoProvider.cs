using System;
using System.Collections.Immutable;
using Suite.Common.Communication;

namespace Suite.Service.Av;

/// <summary>
/// The engine's version details and when it was last updated.
/// </summary>
public interface IAvEngineInfoProvider
{
    event EventHandler InfoChanged;

    DateTimeOffset? UpdatedAt { get; }

    IImmutableList<EngineInfoDetailsItem> Details { get; }
}
