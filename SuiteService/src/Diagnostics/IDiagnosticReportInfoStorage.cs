using System.Diagnostics.CodeAnalysis;

namespace Suite.Service.Diagnostics
{
  /// <summary>
  /// Provides an instance of <see cref="DiagnosticReportInfo"/> for different diagnostic clients.
  /// </summary>
  /// <remarks>
  /// It is a temporary solution for storing log files info between launching service and client processes.
  /// </remarks>
  internal interface IDiagnosticReportInfoStorage
  {
    /// <summary>
    /// Stores diagnostic report info so that a later process launch can restore it.
    /// </summary>
    void Store(DiagnosticReportInfo data);

    /// <summary>
    /// Returns false when nothing was stored; data is only non-null when the result is true.
    /// </summary>
    bool TryRestore([MaybeNullWhen(false)] out DiagnosticReportInfo data);
  }
}
