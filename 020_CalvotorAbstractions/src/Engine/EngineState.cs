namespace Calvotor.Abstractions.Engine;

/// <summary>
/// Initializing and Uninitializing are transitions between the two stable states.
/// </summary>
public enum EngineState
{
    Uninitialized,

    Initializing,

    Initialized,

    Uninitializing
}
