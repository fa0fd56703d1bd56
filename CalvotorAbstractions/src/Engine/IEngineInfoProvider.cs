/*
 * Exposes the current EngineInfo; EngineInfoChanged carries no data, so listeners must read the
 * property again.
 */
using System;

namespace Calvotor.Abstractions.Engine;

public interface IEngineInfoProvider
{
    #region Events

    event EventHandler EngineInfoChanged;

    #endregion

    #region Properties

    EngineInfo EngineInfo { get; }

    #endregion
}
