namespace Suite.Common.Diagnostics
{
    /// <summary>
    /// Launcher for the diagnostics tool.
    /// </summary>
    public sealed class DiagnosticsLauncher : Foundation.Diagnostics.Launcher.DiagnosticsLauncherBase
    {
        /// <inheritdoc/>
        protected override string DiagnosticsToolProcessName => Ksqb2U3tl4wwhm2Ww77.RuTEsWvJPcMy6jLO3I4("Pw=UR,ECEb<Y24!T5WX]_KXV>NHJDz;AP>Rhg<9?m30pnY>");
    }
}
