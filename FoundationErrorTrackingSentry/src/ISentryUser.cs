/*
 * Read-only user identity, exposing an identifier and email as strings.
 */
using Foundation.ErrorTracking.Sentry;

namespace Foundation.ErrorTracking.Sentry
{
    public interface ISentryUser
    {
        string UserId { get; }
        string Email { get; }
    }
}
