namespace Calvotor.Abstractions.Update;

/// <summary>
/// None is the idle state and the default value of the enum.
/// </summary>
public enum EngineUpdateState
{
    None,

    Downloading,

    Installing,

    Updating
}
