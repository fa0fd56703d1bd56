/*
 * Copies nested subscriber details of a login reply onto top-level response fields after the
 * shared mapping. A missing subscriber leaves carrier ids and names null and the numeric fields at
 * -1.
 */
using System.Net.Http;
using Backend.UserApi.Model.Enums;

using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class LoginResponseMapper : ResponseMapper<LoginResponse>
  {
    protected override LoginResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      response.CarrierId        = response.Subscriber?.CarrierId;
      response.CarrierName      = response.Subscriber?.CarrierName;
      // Example: a subscriber without a bundle gives DevicesLimit -1 and SessionsLimit -1, while
      // its own counts still copy across.
      response.DevicesLimit     = response.Subscriber?.Bundle?.DeviceLimit ?? -1;
      response.SessionsLimit    = response.Subscriber?.Bundle?.SessionLimit ?? -1;
      response.ActivatedDevices = response.Subscriber?.ActivatedDevices ?? -1;
      response.ActiveSessions   = response.Subscriber?.ActiveSessions ?? -1;
      response.Name             = response.Subscriber?.Name;
      response.UserId           = response.Subscriber?.Id ?? -1;
      
      return response;
    }
  }
}
