/*
 * Splits a plain-text reply into a list of domains, one per line, on top of the shared response
 * mapping.
 */
using System.Linq;
using System.Net.Http;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class BypassDomainsResponseMapper : ResponseMapper<BypassDomainsResponse>
  {
    internal static readonly char[] NewLineSeparator = {'\n'};

    protected override BypassDomainsResponse FromResponse(string content, HttpResponseMessage message)
    {
      var baseResponse = base.FromResponse(content, message);
      if (!baseResponse.DeserializingSucceeded && !baseResponse.RequestSucceeded || string.IsNullOrEmpty(content))
      {
        return baseResponse;
      }

      // Empty entries are dropped: "a.com\n\nb.com\n" gives the two domains a.com and b.com.
      var domains = content.Split(NewLineSeparator, System.StringSplitOptions.RemoveEmptyEntries);
      baseResponse.Domains = domains.ToList();

      return baseResponse;
    }
  }
}
