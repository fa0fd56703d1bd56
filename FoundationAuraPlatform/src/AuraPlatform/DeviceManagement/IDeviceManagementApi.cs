using System.Runtime.Serialization;
using Foundation.Auth;
using Foundation.Common.Web;

namespace Foundation.AuraPlatform.DeviceManagement;

/// <summary>
/// Registers this computer under the signed-in account, and removes it.
/// </summary>
public interface IDeviceManagementApi
{
    /// <exception cref="DeviceLimitExceededException">The account has no device left.</exception>
    Task RegisterDeviceAsync(IAuthToken accessToken, DeviceInfo deviceInfo);

    /// <summary>
    /// A device the server doesn't know counts as removed.
    /// </summary>
    Task UnregisterDeviceAsync(IAuthToken accessToken, string deviceHash);
}

/// <summary>
/// What a device is registered with.
/// </summary>
public sealed record DeviceInfo
{
    /// <summary>The paid features the device is registered under.</summary>
    public string[] Features { get; init; } = Array.Empty<string>();

    /// <summary>The device hash, the server's device id.</summary>
    public string Hash { get; init; } = string.Empty;

    public string Name { get; init; } = string.Empty;

    public string Model { get; init; } = string.Empty;

    public string DeviceType { get; init; } = string.Empty;

    public string Manufacturer { get; init; } = string.Empty;

    public string Platform { get; init; } = string.Empty;

    public string Os { get; init; } = string.Empty;

    public string OsVersion { get; init; } = string.Empty;

    public string AppName { get; init; } = string.Empty;

    public string AppVersion { get; init; } = string.Empty;
}

/// <summary>
/// Gives the addresses of the device registry.
/// </summary>
public interface IDeviceManagementApiUrlsSource
{
    Task<Uri> GetDeviceRegisterUrlAsync();

    Task<Uri> GetDeviceUnregisterUrlAsync();
}

/// <summary>
/// Creates the message handlers the device registry client sends through.
/// </summary>
public interface IDeviceManagementApiHttpMessageHandlerFactory : IHttpMessageHandlerFactory
{
}

/// <summary>
/// Thrown when the account has as many devices registered as it may have.
/// </summary>
[Serializable]
public class DeviceLimitExceededException : AuraApiException
{
    public DeviceLimitExceededException()
    {
    }

    public DeviceLimitExceededException(string message)
        : base(message)
    {
    }

    public DeviceLimitExceededException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected DeviceLimitExceededException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
