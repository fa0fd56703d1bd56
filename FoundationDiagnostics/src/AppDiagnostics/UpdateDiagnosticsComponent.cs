/*
 * Composition component that registers AllVersionsLogFilesSearchPatterns as the singleton
 * ILogFilesSearchPatterns, after Check.NotNull guards the registrar argument.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Diagnostics.LogsGatherers;
using Foundation.Diagnostics.LogsGatherers.Patterns;

namespace Foundation.Diagnostics.AppDiagnostics
{
  public class UpdateDiagnosticsComponent : ICompositionComponent
  {
    public void Register(ICompositionRegistrar registrar)
    {
      Check.NotNull(registrar);

      registrar.RegisterSingleton<ILogFilesSearchPatterns, AllVersionsLogFilesSearchPatterns>();
    }
  }
}
