/*
 * Exposes a caller's read-only string identifier and an admin flag.
 */
namespace Suite.Diagnostics
{
    public interface ICallerIdentity
    {
        string Id { get; }

        bool IsAdmin { get; }
    }
}
