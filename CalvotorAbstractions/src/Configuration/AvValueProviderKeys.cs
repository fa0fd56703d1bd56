/*
 * Holds string keys for configuration values; nameof makes each key's text equal to the name of
 * its own constant.
 */
namespace Calvotor.Abstractions.Configuration;

public static class AvValueProviderKeys
{
    public const string WscIntegrationState = nameof(WscIntegrationState);

    public const string OnAccessScanState = nameof(OnAccessScanState);

    public const string OnAccessScanPausedInfo = nameof(OnAccessScanPausedInfo);

    public const string SuppressWscIntegrationFailure = nameof(SuppressWscIntegrationFailure);
}
