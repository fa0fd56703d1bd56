namespace Calvotor.Abstractions.OnAccessScan;

/// <summary>
/// Enabling and Disabling are transitions between the stable Enabled and Disabled states.
/// </summary>
public enum AvOnAccessScanState
{
    Disabled,

    Enabling,

    Enabled,

    Disabling,

    // The name the engine's on-access watcher uses for the enabled scan.
    Protecting = Enabled
}
