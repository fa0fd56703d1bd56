/*
 * Holds an online scan result: it echoes the request's MD5 hash and signature, then adds the scan
 * date, threat name and malware status, each under a snake_case data-member key.
 */
using System.Runtime.Serialization;

namespace Foundation.AuraPlatform.Antivirus.Dto;

[DataContract]
public sealed record OnlineScanResponse
{
    // Request

    [DataMember(Name = "md5")]
    public string MD5Hash { get; init; } = string.Empty;

    [DataMember(Name = "file_signature")]
    public string FileSignature { get; init; } = string.Empty;

    // Response

    [DataMember(Name = "date")]
    public string Date { get; init; } = string.Empty;

    [DataMember(Name = "threat_name")]
    public string ThreatName { get; init; } = string.Empty;

    /// <summary>
    /// A newly built instance reports Unknown until a status is set.
    /// </summary>
    [DataMember(Name = "malware_status")]
    public OnlineScanMalwareStatus MalwareStatus { get; init; } = OnlineScanMalwareStatus.Unknown;
}
