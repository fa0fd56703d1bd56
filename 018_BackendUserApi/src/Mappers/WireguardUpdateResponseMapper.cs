/*
 * Maps a Wireguard update reply with the raw mapper, with no result-string parsing.
 */
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
    internal sealed class WireguardUpdateResponseMapper : RawResponseMapper<WireguardUpdateResponse> { }
}
