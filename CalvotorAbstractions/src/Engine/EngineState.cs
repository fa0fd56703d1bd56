namespace Calvotor.Abstractions.Engine;

/// <summary>
/// Initializing and Uninitializing are transitions between the two stable states.
/// </summary>
public enum EngineState
{
    Uninitialized,

    Initializing,

    Initialized,

    Uninitializing,

    // The names the engine's and the service's callers use for the stable states.
    Running = Initialized,

    Operational = Initialized,

    Started = Initialized,

    Disabled = Uninitialized
}
