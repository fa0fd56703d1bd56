/*
 * Data contract for an error body whose required "message" member maps to Message.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform
{
    [DataContract]
    public record AuraApiErrorResponse
    {
        [DataMember(Name = "message", IsRequired = true)]
        public string Message { get; init; } = string.Empty;
    }
}
