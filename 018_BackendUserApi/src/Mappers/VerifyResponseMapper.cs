/*
 * Maps a verify reply using only the common result and error handling.
 */
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
    internal sealed class VerifyResponseMapper : ResponseMapper<VerifyResponse> { }
}
