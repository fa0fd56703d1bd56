namespace Calvotor.Abstractions.OnAccessScan;

/// <summary>
/// Enabling and Disabling are transitions between the stable Enabled and Disabled states.
/// </summary>
public enum AvOnAccessScanState
{
    Disabled,

    Enabling,

    Enabled,

    Disabling
}
