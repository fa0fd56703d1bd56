/*
 * Blocks a normal application exit while the VPN is up. Initialize registers this instance with a
 * plugin register of shutdown approvers. When an approval is requested with exit code zero and the
 * connection state is Connected or Reconnecting, the approver brings the main window forward
 * through the UI thread scheduler and returns the result of a modal shutdown dialog. Any other
 * exit code or connection state is approved at once. Dispose releases the handle that Register
 * returned, so Initialize has to run before approvals can reach this instance.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Rpc.Client;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Shutdown;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.Window;
using Suite.Client.Vpn.Connection;
using Suite.Client.Vpn.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.Shutdown
{
    internal sealed class VpnApplicationShutdownApprover :
        IContainerScopeService,
        IApplicationShutdownApprover,
        IDisposable
    {
        private readonly IUIThreadScheduler m_mainThreadScheduler;
        private readonly IPluginRegister<IApplicationShutdownApprover> m_pluginRegister;
        private readonly IConnectionStateInfo m_connectionStateInfo;
        private readonly IDialogService m_dialogService;
        private readonly IMainWindowControls m_mainWindowControls;
        private readonly IFactory<IShutdownDialogViewModel> m_shutdownDialogViewModelFactory;
        /// <summary>
        /// Holds the registration handle added in Initialize so that Dispose can release it.
        /// </summary>
        private readonly DisposableBag m_bag = new DisposableBag(1);

        public VpnApplicationShutdownApprover(
            IPluginRegister<IApplicationShutdownApprover> pluginRegister,
            IConnectionStateInfo connectionStateInfo,
            IMainWindowControls mainWindowControls,
            IDialogService dialogService,
            IFactory<IShutdownDialogViewModel> shutdownDialogViewModelFactory,
            IUIThreadScheduler mainThreadScheduler,
            IServiceCommunication serviceCommunication)
        {
            Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
            Check.NotNull(pluginRegister, nameof(pluginRegister));
            Check.NotNull(dialogService, nameof(dialogService));
            Check.NotNull(shutdownDialogViewModelFactory, nameof(shutdownDialogViewModelFactory));
            Check.NotNull(connectionStateInfo, nameof(connectionStateInfo));
            Check.NotNull(mainWindowControls, nameof(mainWindowControls));
            Check.NotNull(dialogService, nameof(dialogService));
            Check.NotNull(serviceCommunication, nameof(serviceCommunication));

            m_mainThreadScheduler = mainThreadScheduler;
            m_pluginRegister = pluginRegister;
            m_dialogService = dialogService;
            m_shutdownDialogViewModelFactory = shutdownDialogViewModelFactory;
            m_connectionStateInfo = connectionStateInfo;
            m_mainWindowControls = mainWindowControls;
            m_dialogService = dialogService;
        }

        public void Initialize()
        {
            // Registration is kept out of the constructor, so the approver only joins the register
            // once the container calls Initialize.
            m_bag.Add(m_pluginRegister.Register(this));
        }

        public void Dispose()
        {
            m_bag.Dispose();
        }

        public bool ApproveShutdown(int exitCode)
        {
            // Only a clean exit is questioned. A non-zero code, for example 1, skips the check and
            // falls through to approve.
            if (exitCode == 0)
            {
                var state = m_connectionStateInfo.State;
                // Reconnecting counts as connected, so a tunnel that is being re-established also
                // triggers the confirmation.
                bool isConnected = 
                    state == ConnectionState.Connected || 
                    state == ConnectionState.Reconnecting;
                if (isConnected)
                {
                    // The window is restored and activated before the dialog opens, so the prompt
                    // does not appear while the main window is hidden.
                    m_mainThreadScheduler.Invoke(() => m_mainWindowControls.ShowSafeAndActivate());
                    var viewModel = m_shutdownDialogViewModelFactory.Create();
                    // The dialog result is the decision itself: false keeps the application
                    // running.
                    return m_dialogService.ShowDialog(viewModel);
                }
            }
            // Reached for non-zero exit codes and for every connection state other than Connected
            // or Reconnecting.
            return true;
        }
    }
}
