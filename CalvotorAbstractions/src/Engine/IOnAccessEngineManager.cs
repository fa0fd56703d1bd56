/*
 * Exposes the on-access engine state with a typed StateChanged event; Ready, Running and
 * RunningOutsideScanScope all equal Initialized, so their values cannot be told apart.
 */
using System;
using Foundation.Common;

namespace Calvotor.Abstractions.Engine;

public interface IOnAccessEngineManager
{
    #region Events

    event EventHandler<ValueChangedEventArgs<OnAccessEngineState>> StateChanged;

    #endregion

    #region Properties

    OnAccessEngineState State { get; }

    #endregion
}
