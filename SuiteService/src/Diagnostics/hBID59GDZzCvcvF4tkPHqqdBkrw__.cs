using System;
using System.Runtime.Serialization;

namespace Suite.Service.Diagnostics
{
  /// <summary>
  /// Тип исключения, опциями передаваемого в <see cref="TriggeredDiagnosticsService"/>, для создания отчета о сбое.
  /// </summary>
  [Serializable]
  public class TriggeredDiagnosticReportException : Exception
  {
    /// <summary>
    /// Конструктор.
    /// </summary>
    public TriggeredDiagnosticReportException()
    {
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="message">Сообщение об ошибке.</param>
    public TriggeredDiagnosticReportException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="message">Сообщение об ошибке.</param>
    /// <param name="innerException">Исключение, вызвавшее текущее исключение.</param>
    public TriggeredDiagnosticReportException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="serializationInfo">Данные для сериализации объекта.</param>
    /// <param name="streamingContext">Контекст сериализации.</param>
    protected TriggeredDiagnosticReportException(SerializationInfo serializationInfo, StreamingContext streamingContext)
      : base(serializationInfo, streamingContext)
    {
    }
  }

  /// <summary>
  /// Опции, передаваемого в <see cref="TriggeredDiagnosticsService"/>, для создания отчета о сбое.
  /// </summary>
  public sealed record TriggeredDiagnosticsReportExceptionDetails
  {
    /// <summary>
    /// Пустые поля.
    /// </summary>
    public static readonly TriggeredDiagnosticsReportExceptionDetails Empty = new();

    /// <summary>
    /// Идентификатор конфигурации, для которой создается дамп.
    /// </summary>
    public string ConfigId { get; set; }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public TriggeredDiagnosticsReportExceptionDetails()
    {
      // Objects built by this constructor, including Empty, start with an empty ConfigId rather
      // than null.
      ConfigId = string.Empty;
    }
  }
}
