/*
 * Maps the provide reply with the common backend mapping, then parses the same body again with
 * Newtonsoft.Json. It stores the "data" subtree, re-serialized as compact JSON, in
 * HydraRoutesJson. When the body is not valid JSON, or its top level is not an object, the base
 * result is returned unchanged.
 */
using Backend.UserApi.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend.UserApi.Mappers
{
    internal sealed class ProvideResponseMapper : ResponseMapper<ProvideResponse>
    {
        protected override ProvideResponse FromResponse(string content, System.Net.Http.HttpResponseMessage message)
        {
            ProvideResponse response = base.FromResponse(content, message);
            if (response != null)
            {
                object parsed;
                try
                {
                    // A second parse is needed because the base mapper deserializes into fixed
                    // contract types and does not keep this subtree as raw JSON.
                    parsed = JsonConvert.DeserializeObject(content);
                }
                catch (JsonException)
                {
                    return response;
                }

                // Any reply whose top level is not a JSON object is returned as the base mapper's
                // result.
                if (!(parsed is JObject routes))
                {
                    return response;
                }

                JObject routesNode = ((dynamic)routes)["data"];
                // When "data" is absent, HydraRoutesJson becomes null.
                response.HydraRoutesJson = routesNode?.ToString(Newtonsoft.Json.Formatting.None);
            }

            bool success = response.DeserializingSucceeded;

            return response;
        }
    }
}
