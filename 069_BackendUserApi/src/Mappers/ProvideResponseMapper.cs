using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  /// <summary>
  /// Adds the hydra_routes object as compact JSON text.
  /// </summary>
  internal class ProvideResponseMapper : ResponseMapper<ProvideResponse>
  {
    protected override ProvideResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      if (response != null)
      {
        dynamic jObject = JsonConvert.DeserializeObject(content);
        // A JSON array or primitive body throws instead of returning a response.
        if (!(jObject is JObject))
        {
          throw new InvalidDataException("JSON is invalid");
        }

        JObject hydraRoutes = jObject["hydra_routes"];
        // Null when the key is absent.
        response.HydraRoutesJson = hydraRoutes?.ToString(Formatting.None);
      }

      return response;
    }
  }
}
