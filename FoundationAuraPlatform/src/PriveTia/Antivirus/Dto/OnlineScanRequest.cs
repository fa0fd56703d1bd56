/*
 * Carries a file's MD5 hash, signature and optional type for an online scan, under snake_case
 * keys.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Antivirus.Dto;

[DataContract]
public sealed record OnlineScanRequest
{
    [DataMember(Name = "md5")]
    public string MD5Hash { get; init; } = string.Empty;

    [DataMember(Name = "file_signature")]
    public string FileSignature { get; init; } = string.Empty;

    /// <summary>
    /// Stays null until set, unlike the empty-string defaults above.
    /// </summary>
    [DataMember(Name = "file_type")]
    public int? FileType { get; init; }
}
