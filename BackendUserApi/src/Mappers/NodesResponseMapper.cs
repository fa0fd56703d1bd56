/*
 * Merges the country list and the private-group list into one node list, then stamps each node
 * with the carrier given to the constructor.
 */
using System.Net.Http;

using Backend.UserApi.Model.Nodes;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class NodesResponseMapper : ResponseMapper<NodesResponse>
  {
    private readonly Carrier carrier;

    public NodesResponseMapper(Carrier carrier)
    {
      this.carrier = carrier;
    }

    protected override NodesResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      foreach (VpnServerCountry vpnServerCountry in response.VpnCountries)
      {
        response.VpnNodes.Add(vpnServerCountry);
      }

      foreach (VpnPrivateGroup vpnPrivateGroup in response.VpnPrivateGroups)
      {
        response.VpnNodes.Add(vpnPrivateGroup);
      }

      // Runs after both merges, so every node in VpnNodes gets the carrier, including any present
      // before mapping. Countries come before private groups in the list.
      foreach (var vpnNode in response.VpnNodes)
      {
        vpnNode.Carrier = carrier;
      }

      return response;
    }
  }
}
