namespace Calvotor.Abstractions.Engine;

public enum OnAccessEngineState
{
    Uninitialized,

    Initializing,

    Initialized,

    Uninitializing
}
