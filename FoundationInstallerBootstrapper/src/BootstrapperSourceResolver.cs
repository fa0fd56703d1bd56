/*
 * Decides where the engine should get a package or container that it cannot find locally. For the
 * attached container, when a local path is set and there is no download URL, a missing local file
 * is replaced by the bundle's original source file, and the engine is told to retry. For anything
 * else that is missing locally but has a download URL, the engine is told to download it. In all
 * other cases, the event result is left as the engine set it.
 */
using System;
using System.IO;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Services;
using JetBrains.Annotations;
using BootstrapperApplication = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication;
using ResolveSourceEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ResolveSourceEventArgs;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Foundation.Installer.Bootstrapper;

internal sealed class BootstrapperSourceResolver : IContainerScopeService, IDisposable
{
    private readonly BootstrapperApplication _bootstrapper;
    private readonly IBundleProperties _bundleProperties;

    public BootstrapperSourceResolver(
        [NotNull] BootstrapperApplication bootstrapper,
        [NotNull] IBundleProperties bundleProperties)
    {
        Check.NotNull(bootstrapper, nameof(bootstrapper));
        Check.NotNull(bundleProperties, nameof(bundleProperties));
        this._bootstrapper = bootstrapper;
        this._bundleProperties = bundleProperties;
    }

    public void Initialize() => this._bootstrapper.ResolveSource += this.Bootstrapper_ResolveSource;

    public void Dispose() => this._bootstrapper.ResolveSource -= this.Bootstrapper_ResolveSource;

    private void Bootstrapper_ResolveSource(object? sender, ResolveSourceEventArgs e)
    {
        const string WixAttachedContainer = "WixAttachedContainer";
        // The attached container only takes this branch when it has a local path and no download
        // source; an attached container with a download URL falls through to the else branch.
        if (e.PackageOrContainerId.Equals(WixAttachedContainer, StringComparison.Ordinal)
            && e.LocalSource is not null
            && e.DownloadSource is null)
        {
            string originalSource = this._bundleProperties.OriginalSource;
            // If the local file exists, or the original source file is also missing, nothing is
            // changed and the engine's default result stands.
            if (!File.Exists(e.LocalSource) && File.Exists(originalSource))
            {
                // Use the original source path if the attached container isn't found at the local source path.
                this._bootstrapper.Engine.SetLocalSource(e.PackageOrContainerId, e.PayloadId, originalSource);
                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Retry;
                return;
            }
        }
        else if (!File.Exists(e.LocalSource) && !string.IsNullOrEmpty(e.DownloadSource))
        {
            e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Download;
        }
    }
}
