namespace Calvotor.Abstractions.Update;

/// <summary>
/// None is the idle state and the default value of the enum.
/// </summary>
public enum EngineUpdateState
{
    None,

    Downloading,

    Installing,

    Updating,

    // The names the engine's callers use for the same steps.
    Idle = None,

    Ready = None,

    Checking = Downloading,

    Verifying = Installing,

    Loading = Updating
}
