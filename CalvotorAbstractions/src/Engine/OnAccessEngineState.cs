namespace Calvotor.Abstractions.Engine;

public enum OnAccessEngineState
{
    Uninitialized,

    Initializing,

    Initialized,

    Uninitializing,

    // The names the engine's callers use for the initialized (logged-in) engine.
    Ready = Initialized,

    Running = Initialized,

    RunningOutsideScanScope = Initialized
}
