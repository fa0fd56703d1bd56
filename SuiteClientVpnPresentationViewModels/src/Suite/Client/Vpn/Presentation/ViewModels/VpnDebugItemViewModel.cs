/*
 * Shows the user's current IP address as text for a debug item. CurrentIpAddress is read from the
 * shared IP info observable, and a subscription ties changes of IPInformation to CurrentIpAddress.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Networking;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels;

internal sealed class VpnDebugItemViewModel : ViewModel, IVpnDebugItemViewModel
{
    [NotNull] private readonly UserIPInfoObservable ipInfoObservable;


    public VpnDebugItemViewModel([NotNull] UserIPInfoObservable ipInfoObservable)
    {
        Check.NotNull(ipInfoObservable, nameof(ipInfoObservable));

        this.ipInfoObservable = ipInfoObservable;
    }

    /// <summary>
    /// Nothing is cached: the address is formatted again on every read.
    /// </summary>
    public string CurrentIpAddress => ipInfoObservable.IPInformation.Address.ToString();

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
        yield return Bind(() => ipInfoObservable.IPInformation, () => CurrentIpAddress);
    }
}
