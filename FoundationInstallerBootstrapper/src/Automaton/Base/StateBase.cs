/*
 * Base state that stores its stage value. Enter and Leave do nothing unless overridden.
 * RequestTransitionTo only raises TransitionRequest, and whoever subscribes performs the actual
 * switch.
 */
using System;

namespace Foundation.Installer.Bootstrapper.Automaton.Base;

internal abstract class StateBase<T> : IStateBase<T>, IState
{
    public T State { get; }

    public event EventHandler<TransitionRequestEventArgs<T>> TransitionRequest;

    protected StateBase(T state)
    {
        State = state;
    }

    public virtual void Enter(object data)
    {
    }

    public virtual void Leave()
    {
    }

    public virtual void RequestTransitionTo(T transitToState, object data)
    {
        this.TransitionRequest?.Invoke(this, new TransitionRequestEventArgs<T>(transitToState, data));
    }
}
