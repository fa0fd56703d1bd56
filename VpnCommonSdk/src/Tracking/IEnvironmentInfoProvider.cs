/*
 * Supplies read-only operating system description and version strings to tracking code.
 */
namespace Vpn.Common.Sdk.Tracking;

public interface IEnvironmentInfoProvider
{
    string OSDescription { get; }
    string OSVersion { get; }
}
