namespace Calvotor.Abstractions.OnAccessScan;

/// <summary>
/// Stored user setting, kept apart from the live scan state in AvOnAccessScanState.
/// </summary>
public enum AvOnAccessScanSettingState
{
    Enabled,

    Disabled,

    Paused
}
