/*
 * Uses the inherited base mapping as it is, with no override.
 */
using System.Net.Http;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
    internal sealed class CountersResponseMapper : ResponseMapper<CountersResponse>
    {
    }
}
