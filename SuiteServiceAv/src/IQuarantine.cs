using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Suite.Common.Av.Communication;

namespace Suite.Service.Av;

/// <summary>
/// The service's view of the engine quarantine: the items it holds and the remove and ignore
/// actions on them.
/// </summary>
public interface IQuarantine
{
    event EventHandler ItemsChanged;

    event EventHandler IsRemovingOrIgnoringChanged;

    event EventHandler UpdatedDateChanged;

    DateTimeOffset UpdatedDate { get; }

    IImmutableList<IQuarantinedItem> Items { get; }

    bool IsRemovingOrIgnoring { get; }

    void Ignore(IReadOnlyCollection<IQuarantinedItem> items);

    void Ignore(IQuarantinedItem item);

    void IgnoreAll();

    void Remove(IReadOnlyCollection<IQuarantinedItem> items);

    void Remove(IQuarantinedItem item);

    void RemoveAll();
}
