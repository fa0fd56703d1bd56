namespace Calvotor.Wsc;

/// <summary>
/// The values are explicit, so renumbering changes the integers callers see.
/// </summary>
public enum SecurityState
{
    On = 0,

    Off = 1,

    Snoozed = 2,

    Expired = 3,

    // The names the service's Security Center status uses: protection monitored, not monitored,
    // and the product reported as absent while real-time scanning is off.
    Monitored = On,

    Unmonitored = Off,

    NotPresent = Off
}
