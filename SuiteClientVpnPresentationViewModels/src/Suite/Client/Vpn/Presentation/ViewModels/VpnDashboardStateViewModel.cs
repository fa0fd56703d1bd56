/*
 * Gives a VPN dashboard item its state: whether the connection counts as active and whether an
 * error label should show. Connection state is kept in a cached flag, set from the current State
 * on initialization and again on each StateChanged event. Network security is read live from the
 * primary network information. Subscriptions bind IsSecure to IsError and ErrorMessage, and route
 * state events into HandleState.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Networking;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Vpn.Connection;

namespace Suite.Client.Vpn.Presentation.ViewModels;

internal sealed class VpnDashboardStateViewModel : ViewModel, IVpnDashboardStateViewModel
{
    [NotNull] private readonly IConnectionStateInfo connectionStateInfo;
    [NotNull] private readonly IPrimaryNetworkInformation networkInformation;
    /// <summary>
    /// Stays false until OnInitialize runs HandleState.
    /// </summary>
    private bool isActive;
    
    
    public VpnDashboardStateViewModel([NotNull] IConnectionStateInfo connectionStateInfo, [NotNull] IPrimaryNetworkInformation networkInformation)
    {
        Check.NotNull(connectionStateInfo, nameof(connectionStateInfo));
        Check.NotNull(networkInformation, nameof(networkInformation));

        this.connectionStateInfo = connectionStateInfo;
        this.networkInformation = networkInformation;
    }


    public bool IsError
    {
        // An error requires both an insecure network and an inactive connection. For example, an
        // insecure network with a Limited connection gives false.
        get { return !networkInformation.IsSecure && !isActive; }
    }

    public bool IsActive
    {
        get { return isActive;  }
    }

    public string ErrorMessage
    {
        get { return IsError ? ViewModelsResources.ErrorLabel : string.Empty; }
    }

    public int Priority
    {
        get { return 2; }
    }

    protected override void OnInitialize()
    {
        // Seeds the flag from the current state, so it is correct before any StateChanged event
        // arrives.
        HandleState(this.connectionStateInfo.State);
    }

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
        yield return Bind(() => networkInformation.IsSecure, () => IsError);
        yield return Bind(() => networkInformation.IsSecure, () => ErrorMessage);
            
        yield return EventBinding.Bind<ValueEventArgs<ConnectionState>>(h => connectionStateInfo.StateChanged += h, h => connectionStateInfo.StateChanged -= h, e => HandleState(e.Value));
    }


    private void HandleState(ConnectionState state)
    {

        // A Limited connection counts as active, as well as an Active one.
        this.isActive = state == ConnectionState.Active || state == ConnectionState.Limited;
        RaisePropertyChanged(nameof(IsActive));
        // IsError and ErrorMessage both derive from isActive, so they are raised along with
        // IsActive.
        RaisePropertyChanged(nameof(IsError));
        RaisePropertyChanged(nameof(ErrorMessage));
    }
}
