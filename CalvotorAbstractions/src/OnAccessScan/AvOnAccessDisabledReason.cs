namespace Calvotor.Abstractions.OnAccessScan;

/// <summary>
/// None means nothing stops real-time protection from being enabled.
/// </summary>
public enum AvOnAccessDisabledReason
{
    None,

    SignedOut,

    NoDrivers,

    /// <summary>
    ///     The user has no AV system set up to integrate with.
    /// </summary>
    NoWscIntegration
}
