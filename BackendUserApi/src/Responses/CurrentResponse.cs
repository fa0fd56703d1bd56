/*
 * Describes the current account's name, identifiers, device and session limits, carrier and
 * subscriber details.
 */
namespace Backend.UserApi.Responses;

using System.Runtime.Serialization;
using Model.UserInfo;

[DataContract]
public class CurrentResponse : BaseBackendResponse
{
    public CurrentResponse() : base() { }

    /// <summary>
    /// Of these properties only Subscriber has a DataMember, so under data-contract rules the
    /// others are not read from the payload and must be set by code.
    /// </summary>
    public string? Name { get; internal set; }
    public long UserId { get; internal set; }
    public int DevicesLimit { get; internal set; }
    public int ActivatedDevices { get; internal set; }
    public int ActiveSessions { get; internal set; }
    public int SessionsLimit { get; internal set; }
    public string? CarrierName { get; internal set; }
    public string? CarrierId { get; internal set; }
    [DataMember(Name = "subscriber")]
    public Subscriber? Subscriber { get; internal set; }
}
