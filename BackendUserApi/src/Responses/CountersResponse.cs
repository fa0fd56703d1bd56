/*
 * Holds the rx and tx counters as 64-bit values, which stay 0 in a failed request's response.
 */
namespace Backend.UserApi.Responses;

using System.Runtime.Serialization;

[DataContract]
public class CountersResponse : BaseBackendResponse
{
    public CountersResponse() : base() { }
    [DataMember(Name = "rx")]
    public long Rx { get; internal set; }
    [DataMember(Name = "tx")]
    public long Tx { get; internal set; }
}
