/*
 * Forwards the engine's Error events to the error controls. Initialize subscribes and Dispose
 * unsubscribes, so errors are only forwarded while the service is active.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;
using JetBrains.Annotations;
using BootstrapperApplication = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Foundation.Installer.Bootstrapper;

internal sealed class BootstrapperErrorNotifier : IContainerScopeService, IDisposable
{
    private readonly BootstrapperApplication _bootstrapper;
    private readonly IErrorControls _errorControls;

    public BootstrapperErrorNotifier(
        [NotNull] BootstrapperApplication bootstrapper,
        [NotNull] IErrorControls errorControls)
    {
        Check.NotNull(bootstrapper, nameof(bootstrapper));
        Check.NotNull(errorControls, nameof(errorControls));
        this._bootstrapper = bootstrapper;
        this._errorControls = errorControls;
    }

    public void Initialize() => this._bootstrapper.Error += this.BootstrapperOnError;

    public void Dispose() => this._bootstrapper.Error -= this.BootstrapperOnError;

    /// <summary>
    /// Passes null for the third argument and sends the error type as its enum name, for example
    /// "Windows" rather than a number.
    /// </summary>
    private void BootstrapperOnError(object? sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e) =>
        this._errorControls.ReportInstallerError(e.ErrorCode, e.ErrorMessage, null, e.ErrorType.ToString());
}
