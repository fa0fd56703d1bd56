/*
 * CanFix reports whether a fix applies, and Fix returns a bool plus a reboot-required out flag.
 */
namespace Suite.Diagnostics.Services.Repair
{
    public interface IRepairFix
    {
        bool CanFix { get; }
        bool Fix(out bool rebootRequired);
    }
}
