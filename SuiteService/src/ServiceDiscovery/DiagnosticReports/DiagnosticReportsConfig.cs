/*
 * Data contract for the diagnostic reports configuration section, mapping each property to a
 * snake_case member name that must be present when deserialized; Default holds the initializer
 * values and serves as the fallback.
 */
using System.Runtime.Serialization;

namespace Suite.Service.ServiceDiscovery.DiagnosticReports;

[DataContract]
public sealed record DiagnosticReportsConfig
{
    
    [DataMember(Name = "id", IsRequired = true)]
    public string Id { get; init; } = string.Empty;
    
    [DataMember(Name = "is_reccurent", IsRequired = true)]
    public bool IsRecurrent { get; init; }
    
    [DataMember(Name = "enable_debug_logging", IsRequired = true)]
    public bool EnableDebugLogging { get; init; }
    
    [DataMember(Name = "report_time_abstinence", IsRequired = true)]
    public long ReportTimeAbstinenceInSeconds { get; init; }

    public static readonly DiagnosticReportsConfig Default = new();
}
