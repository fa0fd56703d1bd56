// Stand-in for the VPN SDK's backend provider (UnifiedSDK.Tunnel): logs in, gets server credentials
// and runs WireGuard sessions through Backend.UserApi at the address it was initialized with.
using System;
using System.Collections.Generic;
using System.Linq;
using Backend.UserApi.Model.Nodes;
using System.Threading.Tasks;
using Backend.UserApi;
using Backend.UserApi.Misc;
using Backend.UserApi.Parameters;
using Backend.UserApi.Responses;
using CredentialsResponse = UnifiedSDK.Core.Model.CredentialsResponse;
using UnifiedSDK.Core;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.Model.Extensions;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Tunnel.Model.Exceptions;
using BackendResult = Backend.UserApi.Model.Enums.ResponseResult;

namespace UnifiedSDK.Tunnel
{
    public sealed class BackendProvider
    {
        private readonly BackendService backend;
        private readonly SdkConfiguration configuration;

        internal BackendProvider(SdkConfiguration configuration)
        {
            this.configuration = configuration;
            backend = new BackendService(configuration.BackendAddress, configuration.ReserveBackendAddresses, null);
        }

        /// <summary>The backend address requests go to now.</summary>
        public Uri BackendAddress => backend.GetCurrentBackendAddress();

        public bool UseCustomHttpClientHandler
        {
            get => backend.UseCustomHttpClientHandler;
            set => backend.UseCustomHttpClientHandler = value;
        }

        /// <summary>
        /// Logs in with the account token; a refused login throws BackendRequestException with the result.
        /// </summary>
        public async Task<Core.RPC.Vpn.LoginResponse> LoginAsync(LoginRequest request)
        {
            var method = AuthenticationMethod.Parse(request.Method) ?? AuthenticationMethod.Anonymous;
            var parameters = new LoginParams(configuration.CarrierId, configuration.DeviceId, method, request.Token)
            {
                TimeZone = request.TimeZone
            };

            var response = await backend.LoginAsync(parameters).ConfigureAwait(false);
            ThrowIfFailed(response, "login");

            return new Core.RPC.Vpn.LoginResponse
            {
                Result = ResponseResult.OK,
                AccessToken = response.AccessToken,
                Metadata = ToMetadata(response)
            };
        }

        /// <summary>
        /// The servers of a location and the login for them. A location the backend does not know
        /// throws BackendRequestException with NotFound.
        /// </summary>
        public CredentialsResponse GetCredentials(string carrierId, string accessToken, string virtualLocation, Protocol protocol, string appVersion, bool withCertificate)
        {
            var protocolType = protocol.ToBackendProtocolType() ?? throw new NotSupportedException($"Unsupported protocol '{protocol}'.");
            var parameters = new CredentialsParams(accessToken, protocolType)
            {
                Country = string.IsNullOrEmpty(virtualLocation) ? null : virtualLocation,
                WithCertificate = withCertificate
            };

            var response = backend.CredentialsAsync(parameters).GetAwaiter().GetResult();
            ThrowIfFailed(response, "credentials");

            var credentials = new Credentials
            {
                UserName = response.UserName,
                UserPassword = response.Password
            };
            int.TryParse(response.Port, out var port);
            credentials.Servers.Add(new ProvidedServer
            {
                Name = response.Name,
                Address = port > 0 ? response.Ip + ":" + port : response.Ip,
                IPv4 = response.Ip,
                Port = port
            });

            return new CredentialsResponse
            {
                Result = ResponseResult.OK,
                Credentials = credentials,
                Metadata = ToMetadata(response)
            };
        }

        /// <summary>
        /// Names of the locations the account can connect to with the protocol.
        /// </summary>
        public async Task<IReadOnlyList<string>> GetLocationsAsync(string accessToken, Protocol protocol)
        {
            var protocolType = protocol.ToBackendProtocolType() ?? throw new NotSupportedException($"Unsupported protocol '{protocol}'.");
            var carrier = new Carrier(configuration.CarrierId, configuration.CarrierId, accessToken);

            var response = await backend.LocationsAsync(new LocationsParams(carrier, protocolType)).ConfigureAwait(false);
            ThrowIfFailed(response, "locations");

            return (response.Locations ?? Array.Empty<Backend.UserApi.Model.Locations.Location>())
                .Select(location => location.Name)
                .Where(name => !string.IsNullOrEmpty(name))
                .ToArray();
        }

        public async Task<WireguardConnectResponse> WireguardConnectAsync(WireguardConnectParams parameters)
        {
            var response = await backend.WireguardConnectAsync(parameters).ConfigureAwait(false);
            return response.RequestSucceeded && response.SessionId != null ? response : null;
        }

        public async Task<WireguardUpdateResponse> WireguardUpdateAsync(WireguardSessionParams parameters)
        {
            var response = await backend.WireguardUpdateAsync(parameters).ConfigureAwait(false);
            return response.RequestSucceeded ? response : null;
        }

        public Task<bool> WireguardDisconnectAsync(WireguardSessionParams parameters) => backend.WireguardDisconnectAsync(parameters);

        private static void ThrowIfFailed(BaseBackendResponse response, string operation)
        {
            if (response.Result == BackendResult.Ok)
            {
                return;
            }

            var result = ToResult(response);
            throw new BackendRequestException(result, $"The {operation} request failed: {response.Result} {response.Error}", response, response.Exception);
        }

        private static ResponseResult ToResult(BaseBackendResponse response)
        {
            if (response.Metadata?.StatusCode == null && response.Exception != null)
            {
                return ResponseResult.ServerUnavailable;
            }

            switch (response.Result)
            {
                case BackendResult.NotAuthorized:
                case BackendResult.Forbidden:
                    return ResponseResult.ERROR_CODE_ACCESS_DENIED;
                case BackendResult.NotFound:
                    return ResponseResult.NotFound;
                case BackendResult.InvalidParams:
                    return ResponseResult.InvalidParams;
                case BackendResult.ServerUnavailable:
                    return ResponseResult.ServerUnavailable;
                default:
                    return ResponseResult.ERROR;
            }
        }

        private static BackendMetadata ToMetadata(BaseResponse response)
        {
            var metadata = response.Metadata;
            if (metadata == null)
            {
                return null;
            }

            return new BackendMetadata
            {
                RequestUri = metadata.RequestUri?.ToString(),
                Duration = metadata.Duration,
                StatusCode = metadata.StatusCode,
                RequestId = metadata.RequestId
            };
        }
    }
}
