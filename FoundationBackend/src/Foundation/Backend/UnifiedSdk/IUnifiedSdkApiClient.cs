/*
 * Client contract for partner login and VPN node discovery. LoginAsync resolves a LoginResponse
 * asynchronously, while ProvideVpnNodes returns synchronously for a partner access token, virtual
 * location and protocol.
 */
using System;
using System.Threading.Tasks;
using Foundation.Backend.Common;
using Foundation.Backend.UnifiedSdk.NodeDiscovery;
using Foundation.Common.Rpc.Authentication.Partner;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.RPC.Vpn;

namespace Foundation.Backend.UnifiedSdk
{
    public interface IUnifiedSdkApiClient
    {
        event EventHandler<ApiOperationInvokedEventArgs> OperationInvoked;

        Task<LoginResponse> LoginAsync(PartnerAuthenticationParameters partnerAuthenticationParameters, object tag);

        /// <summary>
        /// Like LoginAsync, it also takes an untyped object tag.
        /// </summary>
        VpnNodeDiscoveryResultBase ProvideVpnNodes(string partnerAccessToken, string virtualLocation, Protocol protocol, object tag);
    }
}
