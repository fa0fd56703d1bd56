/*
 * Once shared parsing succeeds, copies application and file details from a remote-config reply
 * onto flat response fields and keeps the whole raw body as patch data. A missing Application or
 * Files section leaves the matching fields null.
 */
using System.Linq;
using System.Net.Http;

using Backend.UserApi.Model.RemoteConfig;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class RemoteConfigResponseMapper : ResponseMapper<RemoteConfigResponse>
  {
    protected override RemoteConfigResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      if (!response.DeserializingSucceeded)
      {
        return response;
      }

      response.PatchData                = content;
      response.SupportEmails            = response.Application?.SupportEmails;
      response.CurrentVersion           = response.Application?.CurrentVersion;
      response.DownloadAddress          = response.Application?.DownloadUrl;
      response.CurrentVersionDebug      = response.Application?.CurrentVersionDebug;
      response.DownloadAddressDebug     = response.Application?.DownloadUrlDebug;
      response.PurchasePageAddress      = response.Application?.PurchasePageUrl;
      // Takes each entry's address in order. A null address list gives a null list, not an empty
      // one.
      response.BackendAddresses         = response.Application?.BackendAddresses?.Select(x => x.BackendAddress).ToList();

      response.ByPassHash               = response.Files?.ByPassListHash;
      response.ClientNetworksListHash   = response.Files?.ClientNetworkListHash;

      return response;
    }
  }
}
