/*
 * Holds the current state and switches it under one lock, so a transition and a read of
 * CurrentState never interleave. Subclasses call Goto to move. Goto leaves the old state before it
 * stores and enters the new one with the given data. Dispose leaves whatever state is current, if
 * any.
 */
using System;
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Bootstrapper.Automaton.Base;

internal abstract class StateMachine<TState> : IDisposable where TState : class, IState
{
    private readonly ILogger _logger;
    private TState _currentState;
    private readonly object _stateTransitionLockObject = new object();

    public TState CurrentState
    {
        get
        {
            lock (_stateTransitionLockObject)
            {
                // This throws until the first Goto has stored a state.
                return _currentState ?? throw new InvalidOperationException();
            }
        }
    }

    protected StateMachine(ILogger logger)
    {
        _logger = Check.NotNull(logger, nameof(logger));
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected void Goto(TState state, object data)
    {
        lock (_stateTransitionLockObject)
        {
            if (_currentState == null)
            {
                _logger.Log("Changing state to {0}", state.GetType().Name);
            }
            else
            {
                _logger.Log("Changing state from {0} to {1}", _currentState.GetType().Name, state.GetType().Name);
            }
            // On the first Goto there is no state to leave, so only Enter runs.
            _currentState?.Leave();
            _currentState = state;
            _currentState.Enter(data);
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            lock (_stateTransitionLockObject)
            {
                (_currentState as IState)?.Leave();
            }
        }
    }
}
