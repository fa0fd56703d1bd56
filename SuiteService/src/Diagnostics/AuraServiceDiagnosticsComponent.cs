using Foundation.Composition;

namespace Suite.Service.Diagnostics
{
  /// <summary>
  /// Компонент диагностики службы приложений.
  /// </summary>
  public sealed class AuraServiceDiagnosticsComponent : ICompositionComponent
  {
    /// <summary>
    /// Регистрирует компонент.
    /// </summary>
    /// <param name="registrar">Компоновщик.</param>
    public void Register(ICompositionRegistrar registrar)
    {
      // One storage instance is shared, so reads and writes go through the same root data
      // container.
      registrar.RegisterSingleton<IDiagnosticReportInfoStorage, DiagnosticReportInfoStorage>();
      // The triggered diagnostics service is created for each container scope rather than once for
      // the whole application.
      registrar.AppendContainerScopeService<TriggeredDiagnosticsService>();
    }
  }
}
