/*
 * Launcher that supplies an empty tool process name and otherwise keeps the base launcher's
 * behavior.
 */
using Foundation.Diagnostics.Launcher;

namespace App.Common.Sdk.Diagnostics
{
    internal class DiagnosticsLauncherDummy : DiagnosticsLauncherBase
    {
        protected override string DiagnosticsToolProcessName => string.Empty;
    }
}
