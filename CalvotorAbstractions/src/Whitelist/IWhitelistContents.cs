/*
 * Exposes whitelist entries as an immutable list; ContentsChanged carries no data, so listeners
 * must read Contents again.
 */
using System;
using System.Collections.Immutable;

namespace Calvotor.Abstractions.Whitelist;

#region Interfaces

public interface IWhitelistContents
{
    #region Events

    event EventHandler ContentsChanged;

    #endregion

    #region Properties

    IImmutableList<WhitelistItem> Contents { get; }

    #endregion
}

#endregion
