/*
 * Combines the registered shutdown approver plugins into one answer: approval needs every plugin
 * to approve, and an empty catalog approves.
 */
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition.Extensibility;

namespace Foundation.Sdk.Presentation.Shutdown
{
    internal class ApplicationShutdownApprover : IApplicationShutdownApprover
    {
        private readonly IPluginCatalog<IApplicationShutdownApprover> mShutdownApprovers;

        public ApplicationShutdownApprover(IPluginCatalog<IApplicationShutdownApprover> shutdownApprovers)
        {
            mShutdownApprovers = Check.NotNull(shutdownApprovers, nameof(shutdownApprovers));
        }

        public bool ApproveShutdown(int exitCode)
        {
            // The plugin list is copied first, and All stops at the first refusal, so approvers
            // after it are never asked.
            return mShutdownApprovers.Plugins.ToArray().All(p => p.ApproveShutdown(exitCode));
        }
    }
}
