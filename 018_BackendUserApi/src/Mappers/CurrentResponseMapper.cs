/*
 * Copies subscriber details from the nested Subscriber onto top-level response fields, then, if
 * the social data carries a non-empty Firebase string, parses that string as JSON into a Firebase
 * object stored back on Social.
 */
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using Backend.UserApi.Model.UserInfo;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
    internal sealed class CurrentResponseMapper : ResponseMapper<CurrentResponse>
    {
        protected override CurrentResponse FromResponse(string content, HttpResponseMessage message)
        {
            var response = base.FromResponse(content, message);

            response.CarrierId = response.Subscriber?.CarrierId;
            response.CarrierName = response.Subscriber?.CarrierName;
            // Each ?. chain ends in -1 when Subscriber or Bundle is null; string fields become
            // null in the same case.
            response.DevicesLimit = response.Subscriber?.Bundle?.DeviceLimit ?? -1;
            response.SessionsLimit = response.Subscriber?.Bundle?.SessionLimit ?? -1;
            response.ActivatedDevices = response.Subscriber?.ActivatedDevices ?? -1;
            response.ActiveSessions = response.Subscriber?.ActiveSessions ?? -1;
            response.Name = response.Subscriber?.Name;
            response.UserId = response.Subscriber?.Id ?? -1;

            // Leaves here when Subscriber, Social or the string is null or empty, so the
            // dereferences below cannot meet a null.
            if (string.IsNullOrEmpty(response.Subscriber?.Social?.FirebaseString))
            {
                return response;
            }

            // The string is written as UTF-16 bytes; DataContractJsonSerializer detects UTF-16 as
            // well as UTF-8 from the stream, and malformed JSON makes ReadObject throw.
            using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(response.Subscriber.Social.FirebaseString)))
            {
                var obj = new DataContractJsonSerializer(typeof(Firebase));

                response.Subscriber.Social.Firebase = (Firebase)obj.ReadObject(stream);
            }

            return response;
        }
    }
}
