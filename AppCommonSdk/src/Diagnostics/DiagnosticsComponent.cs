/*
 * Composes diagnostics from two parts. The first registers AppErrorReportingService as a
 * container-scope service and binds IDiagnosticsLauncher to DiagnosticsLauncherDummy as a
 * singleton; the Foundation diagnostics component follows it.
 */
using System.Collections.Generic;
using Foundation.Composition;
using Foundation.Diagnostics.Launcher;

namespace App.Common.Sdk.Diagnostics
{
    public sealed class DiagnosticsComponent : AggregatedComponent
    {
        protected override IEnumerable<ICompositionComponent> EnumerateComponents()
        {
            yield return CompositionComponent.Create(registrar =>
            {
                registrar.AppendContainerScopeService<AppErrorReportingService>();

                registrar.RegisterSingleton<IDiagnosticsLauncher, DiagnosticsLauncherDummy>();
            });

            yield return new Foundation.Diagnostics.DiagnosticsComponent();
        }
    }
}
