/*
 * Flattens the nested subscriber data of a current-user reply into top-level fields, then decodes
 * the embedded social JSON string into the Social.Firebase object. A missing subscriber or bundle
 * leaves the names and carrier fields null and each count or id at -1.
 */
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;

using Backend.UserApi.Model.UserInfo;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class CurrentResponseMapper : ResponseMapper<CurrentResponse>
  {
    protected override CurrentResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      response.CarrierId          = response.Subscriber?.CarrierId;
      response.CarrierName        = response.Subscriber?.CarrierName;
      response.DevicesLimit       = response.Subscriber?.Bundle?.DeviceLimit ?? -1;
      response.SessionsLimit      = response.Subscriber?.Bundle?.SessionLimit ?? -1;
      response.ActivatedDevices   = response.Subscriber?.ActivatedDevices ?? -1;
      response.ActiveSessions     = response.Subscriber?.ActiveSessions ?? -1;
      response.Name               = response.Subscriber?.Name;
      response.UserId             = response.Subscriber?.Id ?? -1;

      if (string.IsNullOrEmpty(response.Subscriber?.Social?.FirebaseString))
      {
        return response;
      }

      // The string is encoded as UTF-16, which DataContractJsonSerializer detects from the bytes.
      // An unreadable string lets the serializer's exception leave this method, outside
      // ResponseMapper's catch.
      using var requestStream = new MemoryStream(Encoding.Unicode.GetBytes(response.Subscriber.Social.FirebaseString));
      var serializer = new DataContractJsonSerializer(typeof(global::Backend.UserApi.Model.UserInfo.Firebase));
      response.Subscriber.Social.Firebase = (global::Backend.UserApi.Model.UserInfo.Firebase)serializer.ReadObject(requestStream);

      return response;
    }
  }
}
