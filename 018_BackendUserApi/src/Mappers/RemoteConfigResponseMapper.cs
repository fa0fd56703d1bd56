/*
 * Maps the remote configuration reply, then copies the nested Application and Files values onto
 * top-level properties of the response.
 */
using Backend.UserApi.Responses;
using System.Linq;
using System.Net.Http;

namespace Backend.UserApi.Mappers
{
    internal sealed class RemoteConfigResponseMapper : ResponseMapper<RemoteConfigResponse>
    {
        protected override RemoteConfigResponse FromResponse(string content, HttpResponseMessage message)
        {
            RemoteConfigResponse response = base.FromResponse(content, message);

            // If deserialization failed, the response is returned without the copied fields.
            if (!response.DeserializingSucceeded)
            {
                return response;
            }

            // The whole raw body is kept as PatchData.
            response.PatchData = content;
            // Null-conditional access means a missing Application or Files section leaves the
            // matching fields null instead of failing.
            response.SupportEmails = response.Application?.SupportEmails;
            response.CurrentVersion = response.Application?.CurrentVersion;
            response.DownloadAddress = response.Application?.DownloadUrl;
            response.CurrentVersionDebug = response.Application?.CurrentVersionDebug;
            response.DownloadAddressDebug = response.Application?.DownloadUrlDebug;
            response.PurchasePageAddress = response.Application?.PurchasePageUrl;
            // Each entry contributes only its BackendAddress to the list.
            response.BackendAddresses = response.Application?.BackendAddresses?.Select(x => x.BackendAddress).ToList();
            response.ByPassHash = response.Files?.ByPassListHash;
            response.ClientNetworksListHash = response.Files?.ClientNetworkListHash;

            return response;
        }
    }
}
