using System;
using System.Runtime.Serialization;

namespace Suite.Service.Diagnostics
{
  /// <summary>
  /// Класс с информацией о запланированном и отправленном отчетах о сбоях.
  /// </summary>
  [DataContract]
  internal sealed record DiagnosticReportInfo
  {
    /// <summary>
    /// Идентификатор конфигурации, для которой создается дамп.
    /// </summary>
    [DataMember]
    public string ConfigId { get; init; }
    
    /// <summary>
    /// Момент планирования отчета о сбоях.
    /// </summary>
    [DataMember]
    public DateTimeOffset CreateTimeUtc { get; init; }
    
    /// <summary>
    /// Момент отправки отчета о сбоях.
    /// </summary>
    [DataMember]
    public DateTimeOffset? SentTimeUtc { get; init; }
    
    /// <summary>
    /// Конструктор.
    /// </summary>
    public DiagnosticReportInfo()
    {
      // Objects built by this constructor start with an empty ConfigId rather than null.
      ConfigId = string.Empty;
    }
  }
}
