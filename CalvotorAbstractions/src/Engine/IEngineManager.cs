/*
 * Exposes the engine's EngineState, with StateChanged typed by ValueChangedEventArgs of that
 * state; Running, Operational and Started all equal Initialized.
 */
using System;
using Foundation.Common;

namespace Calvotor.Abstractions.Engine;

public interface IEngineManager
{
    #region Events

    event EventHandler<ValueChangedEventArgs<EngineState>> StateChanged;

    #endregion

    #region Properties

    EngineState State { get; }

    #endregion
}
