/*
 * Reports engine updates: UpdateStarted, UpdateFailed and UpdateCanceled each carry a Reason in
 * ValueEventArgs, UpdateCompleted has its own args, and StateChanged and ProgressChanged follow
 * State and Progress.
 */
using System;
using Foundation.Common;

namespace Calvotor.Abstractions.Update;

public interface IEngineUpdater
{
    #region Events

    event EventHandler<EngineUpdateCompletedEventArgs> UpdateCompleted;

    event EventHandler<ValueEventArgs<Reason>> UpdateFailed;

    event EventHandler<ValueEventArgs<Reason>> UpdateStarted;

    event EventHandler<ValueEventArgs<Reason>> UpdateCanceled;

    event EventHandler<ValueChangedEventArgs<EngineUpdateState>> StateChanged;

    event EventHandler ProgressChanged;

    #endregion

    #region Properties

    EngineUpdateState State { get; }

    Percentage Progress { get; }

    #endregion
}
