/*
 * Registers and unregisters a device with a remote device-management service over HTTP. Each call
 * validates its arguments, gets the endpoint from the injected URL source, builds a request DTO,
 * and sends it as a JSON POST through the base class's SendRequestAsync. The access token's string
 * form goes in the Authorization header. Error responses are mapped by status code: 401 becomes
 * AuraApiException, 403 on registration becomes DeviceLimitExceededException, 404 on
 * unregistration is ignored, and anything else is rethrown unchanged.
 */
using System.Net;
using System.Net.Http;

using Foundation.Auth;
using Foundation.Annotations;
using Foundation.AuraPlatform.DeviceManagement.Dto;
using Foundation.Common.Web.Constants;
using Foundation.Composition;

namespace Foundation.AuraPlatform.DeviceManagement;

[GenerateDiExtensions]
[DiInject<IDeviceManagementApi>(nameof(DeviceManagementApi))]
internal sealed class DeviceManagementApi: AuraApiBase, IDeviceManagementApi
{
  /// <summary>
  /// Static, so every instance shares it; it only traces method entry.
  /// </summary>
  private static readonly NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();

  private readonly IDeviceManagementApiUrlsSource _urlsSource;

  public DeviceManagementApi(IDeviceManagementApiHttpMessageHandlerFactory httpMessageHandlerFactory,
                             IDeviceManagementApiUrlsSource               urlsSource)
    : base(httpMessageHandlerFactory)
  {
    // The handler factory goes to the base class, and the URL source is the only state this class
    // keeps.
    _urlsSource = Check.NotNull(urlsSource);
  }

  public async Task RegisterDeviceAsync(IAuthToken accessToken,
                                        DeviceInfo deviceInfo)
  {
    Check.NotNull(accessToken);
    Check.NotNull(deviceInfo);

    logger.Trace("RegisterDeviceAsync<red>()</red>");

    // The URL is fetched on every call rather than cached, so a change in the URL source applies
    // to the next request.
    var deviceRegisterUrl = await _urlsSource.GetDeviceRegisterUrlAsync().ConfigureAwait(false);

    // DeviceId is taken from deviceInfo.Hash, and unregistration sends its deviceHash under the
    // same key, so removing a device needs the hash it was registered with.
    var request = new RegisterDeviceRequest
    {
      Features    = deviceInfo.Features,
      DeviceId    = deviceInfo.Hash,
      Name        = deviceInfo.Name,
      Model       = deviceInfo.Model,
      DeviceType  = deviceInfo.DeviceType,
      Manufacturer = deviceInfo.Manufacturer,
      Platform    = deviceInfo.Platform,
      Os          = deviceInfo.Os,
      OsVersion   = deviceInfo.OsVersion,
      AppName     = deviceInfo.AppName,
      AppVersion  = deviceInfo.AppVersion
    };

    // The message is disposed when the method exits; a token whose ToString returns null makes the
    // call fail before any request is sent.
    using var requestMessage = new Common.Web.HttpRequestMessageBuilder(HttpMethod.Post, deviceRegisterUrl)
                              .WithAuthorizationHeader(HttpHeaders.Authorization.Name,
                                                       accessToken.ToString() ?? throw new InvalidOperationException("Access token has no string form."))
                              .WithJsonContent(request)
                              .Build();

    try
    {
      await SendRequestAsync(requestMessage).ConfigureAwait(false);
    }
    catch (AuraApiResponseException ex)
    {
      switch (ex.StatusCode)
      {
        case HttpStatusCode.Unauthorized:
          // A 401 becomes an AuraApiException carrying only the server message.
          throw new AuraApiException(ex.Message);
        
        case HttpStatusCode.Forbidden:
          // On registration, a 403 is read as the account having reached its device limit.
          throw new DeviceLimitExceededException(ex.Message);
        
        default:
          // A bare throw keeps the original exception and its stack trace.
          throw;
      }
    }
  }

  public async Task UnregisterDeviceAsync(IAuthToken accessToken,
                                          String     deviceHash)
  {
    Check.NotNull(accessToken);
    // NotEmpty also rejects an empty hash, which would otherwise be sent as an empty device_id.
    Check.NotEmpty(deviceHash);

    logger.Trace("UnregisterDeviceAsync<red>()</red>");

    var deviceUnregisterUrl = await _urlsSource.GetDeviceUnregisterUrlAsync().ConfigureAwait(false);
    var request = new UnregisterDeviceRequest
    {
      DeviceId = deviceHash
    };

    using var requestMessage = new Common.Web.HttpRequestMessageBuilder(HttpMethod.Post, deviceUnregisterUrl)
                              .WithAuthorizationHeader(HttpHeaders.Authorization.Name,
                                                       accessToken.ToString() ?? throw new InvalidOperationException("Access token has no string form."))
                              .WithJsonContent(request)
                              .Build();

    try
    {
      await SendRequestAsync(requestMessage).ConfigureAwait(false);
    }
    catch (AuraApiResponseException ex)
    {
      switch (ex.StatusCode)
      {
        case HttpStatusCode.Unauthorized:
          throw new AuraApiException(ex.Message);

        // Device not found on the server — treat as already unregistered.
        case HttpStatusCode.NotFound:
          // Breaking out of the catch lets the method return normally, so repeated unregistration
          // of the same hash succeeds.
          break;

        default:
          throw;
      }
    }
  }
}
