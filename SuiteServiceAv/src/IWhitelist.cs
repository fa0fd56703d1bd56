using System;
using System.Collections.Immutable;
using Suite.Common.Av.Communication;

namespace Suite.Service.Av;

/// <summary>
/// The engine whitelist as the service exposes it: the visible entries and the add, remove and
/// clear actions.
/// </summary>
public interface IWhitelist
{
    event EventHandler ItemsChanged;

    IImmutableList<WhitelistElement> Items { get; }

    void Add(WhitelistElement element);

    void Remove(WhitelistElement element);

    void RemoveAll();
}
