/*
 * Maps connect replies by raw JSON parsing alone, with no result-code mapping.
 */
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class WireguardConnectResponseMapper : RawResponseMapper<WireguardConnectResponse>
  {
  }
}
