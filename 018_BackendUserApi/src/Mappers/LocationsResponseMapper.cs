/*
 * After successful deserializing, builds VpnCustomLocations with one entry per element of
 * Locations, copying only each location's Name.
 */
using System.Net.Http;
using Backend.UserApi.Model.Nodes;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
    internal sealed class LocationsResponseMapper : ResponseMapper<LocationsResponse>
    {
        protected override LocationsResponse FromResponse(string content, HttpResponseMessage message)
        {
            var response = base.FromResponse(content, message);

            if (!response.DeserializingSucceeded)
            {
                return response;
            }

            // A new list replaces any earlier value; the loop needs Locations to be non-null,
            // since foreach over null throws.
            response.VpnCustomLocations = new System.Collections.Generic.List<VpnCustomLocation>();
            foreach (var location in response.Locations)
            {
                response.VpnCustomLocations.Add(new VpnCustomLocation()
                {
                    Location = location.Name,
                });
            }

            return response;
        }
    }
}
