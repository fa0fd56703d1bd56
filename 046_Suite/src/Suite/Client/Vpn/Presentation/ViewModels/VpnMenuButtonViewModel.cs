using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Client.Suite;
using Suite.Client.Vpn.Presentation.Workflows;
using Suite.Common.Platform;
using Suite.Common.Vpn.Client;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    /// Menu entry that starts the VPN workflow; its position and grouping come from the two
    /// overrides below.
    /// </summary>
    internal sealed class VpnMenuButtonViewModel :
        MenuWorkflowButtonViewModel<IVpnWorkflow>,
        IVpnMenuButtonViewModel
    {
        /// <summary>
        /// Position of this entry within its menu group.
        /// </summary>
        public override int Order => 2;

        public override string Group => VpnResources.MenuGroupSoltazoVpn;
    }
}
