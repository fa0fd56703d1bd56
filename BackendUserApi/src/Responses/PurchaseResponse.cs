/*
 * Purchase reply whose RawResult is set to "OK" before deserialization starts. IsPurchased is
 * never read from the payload.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses;

[DataContract]
public class PurchaseResponse : BaseBackendResponse
{
    public bool IsPurchased { get; internal set; }

    [OnDeserializing]
    internal void Initialize(StreamingContext ctx)
    {
        RawResult = "OK";
    }
}
