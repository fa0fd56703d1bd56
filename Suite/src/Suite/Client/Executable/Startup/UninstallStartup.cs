/*
 * Builds a child composition node holding only the system notification uninstaller component, then
 * disposes it when the method returns; args are never read.
 */
using Foundation;
using Foundation.Composition;
using Foundation.SystemNotifications.Installer;
using System;
using System.Threading.Tasks;

namespace Suite.Client.Executable.Startup
{
    internal sealed class UninstallStartup : IStartup
    {
        private readonly ICompositionNode _parentCompositionNode;

        public UninstallStartup(ICompositionNode parentCompositionNode)
        {
            _parentCompositionNode = parentCompositionNode;
        }

        public async Task ExecuteAsync(string[] args)
        {
            // The node is never used after Build, so all the uninstall work happens while the node
            // is built and disposed.
            await using var applicationNode = _parentCompositionNode
                .CreateChild("MainApplication")
                .AddComponent(CompositionComponent.Create(x =>
                {
                    x.AddComponent<SystemNotificationUninstallerComponent>();
                }))
                .Build()
                .ConfigureAwait(false);
        }
    }
}
