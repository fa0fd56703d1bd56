/*
 * Carries the target state and an optional data object from StateBase.RequestTransitionTo to the
 * TransitionRequest handler.
 */
using System;

namespace Foundation.Installer.Bootstrapper.Automaton.Base;

internal sealed class TransitionRequestEventArgs<TState> : EventArgs
{
    public TState TransitToState { get; }

    public object Data { get; }

    public TransitionRequestEventArgs(TState transitToState, object data)
    {
        TransitToState = transitToState;
        Data = data;
    }
}
