/*
 * Registers the current-version log file search patterns as the singleton ILogFilesSearchPatterns,
 * after rejecting a null registrar.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Diagnostics.LogsGatherers;
using Foundation.Diagnostics.LogsGatherers.Patterns;

namespace Foundation.Diagnostics
{
    public class ErrorDiagnosticsComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));
            registrar.RegisterSingleton<ILogFilesSearchPatterns, CurrentVersionLogFilesSearchPatterns>(false);
        }
    }
}
