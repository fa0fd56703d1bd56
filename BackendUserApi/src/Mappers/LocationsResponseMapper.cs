/*
 * Once shared parsing succeeds, builds one custom-location entry per returned location, pairing
 * each location name with the carrier passed to the constructor.
 */
using System.Collections.Generic;
using System.Net.Http;
using Backend.UserApi.Model.Nodes;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class
    LocationsResponseMapper :
      global::Backend.UserApi.Mappers.ResponseMapper<LocationsResponse>
  {
    /// <summary>
    /// Every entry this mapper builds references this same carrier instance.
    /// </summary>
    private readonly Carrier carrier;

    public LocationsResponseMapper(Carrier carrier)
    {
      this.carrier = carrier;
    }

    protected override LocationsResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      if (!response.DeserializingSucceeded)
      {
        return response;
      }

      // A fresh list replaces any earlier one, so an empty location list yields an empty list.
      response.VpnCustomLocations = new List<VpnCustomLocation>();
      foreach (var x in response.Locations)
      {
        response.VpnCustomLocations.Add(new VpnCustomLocation
        {
          Location = x.Name,
          Carrier  = carrier
        });
      }

      return response;
    }
  }
}
