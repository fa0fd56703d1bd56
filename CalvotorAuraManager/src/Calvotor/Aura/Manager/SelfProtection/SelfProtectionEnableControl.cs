/*
 * Turns self-protection on each time the communication bridge reports that communication has
 * opened. It registers the trusted process paths first, then the protected paths, registry keys
 * and process names from SelfProtectionConstants. It enables protection last, so every list is in
 * place before protection starts. An exception stops the sequence at that step and is only logged.
 */
using System;
using Calvotor.Aura.Communicator.Communication;
using Calvotor.Aura.Communicator.Services;
using Foundation.Composition;
using Microsoft.Extensions.Logging;
using Suite.Identity;

namespace Calvotor.Aura.Manager.SelfProtection;

public sealed class SelfProtectionEnableControl : IContainerScopeService
{
    private readonly ISelfProtectionService selfProtectionService;
    private readonly ILogger<SelfProtectionDisableControl> logger;
    private readonly ICommunicationBridge communicationBridge;

    public SelfProtectionEnableControl(ISelfProtectionService selfProtectionService,
        ILogger<SelfProtectionDisableControl> logger, ICommunicationBridge communicationBridge)
    {
        this.selfProtectionService = selfProtectionService;
        this.logger = logger;
        this.communicationBridge = communicationBridge;

        this.communicationBridge.CommunicationOpened += this.HandleCommunicationOpened;
    }

    /// <summary>
    /// Replaces the {version} token with Defs.ProductVersionString in the given array and returns
    /// that same array, which rewrites the static constants. On later calls no token remains, so
    /// entries pass through unchanged. Arrays without the token, such as ProtectedPaths, come back
    /// as they were.
    /// </summary>
    private static string[] ReplaceVersion(string[] paths)
    {
        for (var i = 0; i < paths.Length; i++)
            paths[i] = paths[i].Replace("{version}", Defs.ProductVersionString);

        return paths;
    }

    private void HandleCommunicationOpened(object? sender, EventArgs e)
    {
        this.logger.LogInformation("Enabling self protection");
        this.OpenPipeAndInitializeProtection();
    }

    private void OpenPipeAndInitializeProtection()
    {
        this.logger.LogInformation("Sending drop permission code");

        try
        {
            this.logger.LogInformation("Setting trusted process paths");
            // Each list is passed along with its element count, taken from the same array.
            this.selfProtectionService.SetTrustedProcessPaths(
                ReplaceVersion(SelfProtectionConstants.TrustedProcesses),
                SelfProtectionConstants.TrustedProcesses.Length);

            this.logger.LogInformation("Setting protected paths");
            this.selfProtectionService.SetProtectPaths(ReplaceVersion(SelfProtectionConstants.ProtectedPaths),
                SelfProtectionConstants.ProtectedPaths.Length);

            this.logger.LogInformation("Setting protected registries");
            this.selfProtectionService.SetProtectRegistries(
                ReplaceVersion(SelfProtectionConstants.ProtectedRegistryPaths),
                SelfProtectionConstants.ProtectedRegistryPaths.Length);

            this.logger.LogInformation("Setting protected processes");
            this.selfProtectionService.SetProtectProcessPaths(ReplaceVersion(SelfProtectionConstants.ProtectedProcesses),
                SelfProtectionConstants.ProtectedProcesses.Length);

            this.logger.LogInformation("Enabling self protection");
            // Protection is enabled only after all four lists have been set. A failure in an
            // earlier call means this handler does not enable it.
            this.selfProtectionService.EnableSelfProtection();
        }
        catch (Exception exp)
        {
            this.logger.LogError(exp, "An error occurred while enabling self protection");
        }
    }

    /// <summary>
    /// Empty, because the subscription is made in the constructor.
    /// </summary>
    public void Initialize()
    {
    }
}
