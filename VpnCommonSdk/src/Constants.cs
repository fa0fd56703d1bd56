/*
 * Holds one shared compile-time string constant for use across the SDK.
 */
namespace Vpn.Common.Sdk;

public static class Constants
{
    public const string SDKBin = "sdkbin";
}
