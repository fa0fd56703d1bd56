/*
 * Declares the menu button that opens the VPN workflow, built on the shared
 * MenuWorkflowButtonViewModel base. The constructor forwards the injected workflow factory,
 * workflow manager, navigation notifications and consent historian unchanged. It adds only three
 * fixed strings, a position value and a group name.
 */
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Client.Vpn.Presentation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Suite.Client.Consent;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    internal sealed class VpnMenuButtonViewModel :
        MenuWorkflowButtonViewModel<IVpnWorkflow>,
        IVpnMenuButtonViewModel
    {
        /// <summary>
        /// The two icon keys and the "VPN" text are fixed literals handed to the base constructor;
        /// what the base does with them is decided there.
        /// </summary>
        public VpnMenuButtonViewModel(IFactory<IVpnWorkflow> workflowFactory, IWorkflowManager workflowManager, IRegionNavigationNotifications navigationNotifications, IUserConsentHistorian userConsentHistorian)
            : base(workflowFactory, workflowManager, navigationNotifications, userConsentHistorian, "Menu_Vpn_Icon", "Menu_Vpn_ActiveIcon", "VPN")
        {
        }

        /// <summary>
        /// Fixed value 2; where this puts the button depends on the code that reads Order.
        /// </summary>
        public override int Order => 2;

        public override string Group => VpnResources.MenuGroupSoltazoVpn;
    }
}
