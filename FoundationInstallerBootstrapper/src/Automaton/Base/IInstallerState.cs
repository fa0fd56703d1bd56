/*
 * Contracts for a state that is entered with data and left, and that can request a transition to
 * another stage.
 */
namespace Foundation.Installer.Bootstrapper.Automaton.Base;

internal interface IState
{
    void Enter(object data);

    void Leave();
}

public interface IStateBase<T>
{
    void RequestTransitionTo(T transitToState, object data = null);
}
