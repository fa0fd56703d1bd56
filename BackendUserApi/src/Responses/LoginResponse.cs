/*
 * Login reply: only AccessToken and Subscriber carry data-member names, so the serializer fills
 * just those two. The other properties keep their defaults unless code in this assembly sets them
 * through their internal setters.
 */
using System.Runtime.Serialization;
using Backend.UserApi.Model.UserInfo;

namespace Backend.UserApi.Responses;

[DataContract]
public class LoginResponse : BaseBackendResponse
{
    [DataMember(Name = "access_token")]
    public string AccessToken { get; internal set; }

    public string Name { get; internal set; }

    public long UserId { get; internal set; }

    public int DevicesLimit { get; internal set; }

    public int ActivatedDevices { get; internal set; }

    public int ActiveSessions { get; internal set; }

    public int SessionsLimit { get; internal set; }

    public string CarrierName { get; internal set; }

    public string CarrierId { get; internal set; }

    [DataMember(Name = "subscriber")]
    public Subscriber Subscriber { get; internal set; }
}
