namespace Calvotor.Wsc;

/// <summary>
/// The values are explicit, so renumbering changes the integers callers see.
/// </summary>
public enum SecurityState
{
    On = 0,

    Off = 1,

    Snoozed = 2,

    Expired = 3
}
