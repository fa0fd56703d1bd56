/*
 * Supplies the VPN home workflow by passing an IVpnWorkflow factory to the generic HomeWorkflow
 * base, with no behaviour of its own.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Suite.Client.Presentation.Workflows.Dashboard;


namespace Suite.Client.Vpn.Presentation.Workflows
{
    [AsComponent]
    internal class VpnHomeWorkflow : HomeWorkflow<IVpnWorkflow>
    {
        public VpnHomeWorkflow([NotNull] IFactory<IVpnWorkflow> factory)
            : base(factory)
        {
        }
    }
}
