namespace Calvotor.Abstractions.OnAccessScan;

/// <summary>
/// Stored user setting, kept apart from the live scan state in AvOnAccessScanState.
/// </summary>
public enum AvOnAccessScanSettingState
{
    Enabled,

    Disabled,

    Paused,

    // The names the engine's callers use for the stored settings.
    Enable = Enabled,

    Disable = Disabled,

    Pause = Paused,

    // Transitions the service's Security Center handler checks for.
    Enabling,

    Disabling
}
