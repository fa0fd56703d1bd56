/*
 * Reads the hydra_routes object from the raw reply and stores it as compact JSON text beside the
 * shared mapping.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class ProvideResponseMapper : ResponseMapper<ProvideResponse>
  {
    protected override ProvideResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      if (response != null)
      {
        dynamic jObject;
        try
        {
          // A second parse with Json.NET yields the route data as raw JSON. Malformed JSON returns
          // the base response unchanged.
          jObject = JsonConvert.DeserializeObject(content);
        }
        catch (JsonException)
        {
          return response;
        }

        // An empty body, a JSON array or a primitive keeps the base mapper's response.
        if (!(jObject is JObject))
        {
          return response;
        }

        // An absent key leaves HydraRoutesJson null. Formatting.None writes the object without
        // whitespace.
        JObject hydraRoutes = jObject["hydra_routes"];
        response.HydraRoutesJson = hydraRoutes?.ToString(Formatting.None);
      }

      return response;
    }
  }
}
