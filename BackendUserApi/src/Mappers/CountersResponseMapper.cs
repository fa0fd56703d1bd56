/*
 * Maps counters replies using only the shared result and error mapping.
 */
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class CountersResponseMapper : ResponseMapper<CountersResponse>
  {
  }
}
