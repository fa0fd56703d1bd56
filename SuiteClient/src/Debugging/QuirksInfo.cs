/*
 * Immutable pair of quirk flags; Default has both flags off.
 */
namespace Suite.Client.Debugging;

public sealed record QuirksInfo(bool IsClientQuirksEnabled, bool IsServiceQuirksEnabled)
{
    public static readonly QuirksInfo Default = new(false, false);
}
