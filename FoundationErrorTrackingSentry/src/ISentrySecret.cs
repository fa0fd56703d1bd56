/*
 * Read-only string settings for a public key, project and address.
 */
namespace Foundation.ErrorTracking.Sentry
{
    public interface ISentrySecret
    {
        string DsnPublicKey { get; }
        string ProjectId { get; }

        string Address { get; }
    }
}
