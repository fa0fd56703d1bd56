/*
 * Exposes two read-only TimeSpan intervals that set timing for engine updates.
 */
using System;

namespace Calvotor.Abstractions.Engine;

public interface IEngineConfig
{
    #region Properties

    TimeSpan UpdateExpireInterval { get; }

    TimeSpan UpdateCheckInterval { get; }

    #endregion
}
