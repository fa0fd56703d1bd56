/*
 * Carries a file's hash and size, serialized under the keys "hash" and "size".
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Antivirus.Dto;

[DataContract]
public sealed record UploadFileUrlRequest
{
    [DataMember(Name = "hash")]
    public string FileHash { get; init; } = string.Empty;

    [DataMember(Name = "size")]
    public long FileSize { get; init; } = 0;
}
