/*
 * Derives the VPN tray icon state from two inputs: the connection state, which sets Indicator
 * while a connection is being made or remade, and the primary network's IsSecure flag.
 * OnInitialize seeds Indicator from the current state. The subscriptions then keep Indicator
 * current from StateChanged events and tie the dependent properties to IsSecure. IsError and
 * ErrorMessage are computed on each read from these two inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Networking;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Vpn.Connection;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    internal sealed class VpnTrayStateViewModel : ViewModel, IVpnTrayStateViewModel
    {
        private readonly IConnectionStateInfo connectionStateInfo;
        private readonly IPrimaryNetworkInformation networkInformation;
        /// <summary>
        /// Caches the result for the last ConnectionState seen. It stays false until OnInitialize
        /// runs.
        /// </summary>
        private bool indicator;
        
        public VpnTrayStateViewModel(IConnectionStateInfo connectionStateInfo, IPrimaryNetworkInformation networkInformation)
        {
            Check.NotNull(connectionStateInfo, nameof(connectionStateInfo));
            Check.NotNull(networkInformation, nameof(networkInformation));

            this.connectionStateInfo = connectionStateInfo;
            this.networkInformation = networkInformation;
        }

        public bool IsError
        {
            get
            {
                // An insecure network counts as an error only when no connection is in progress.
                // For example, IsSecure false during Reconnecting gives Indicator true and IsError
                // false.
                return !networkInformation.IsSecure && !indicator;
            }
        }
        
        public string ErrorMessage
        {
            get
            {
                return IsError ? Resources.Resources.Error_VPNTrayIcon : null;
            }
        }
        
        public bool Indicator
        {
            get
            {
                return indicator;
            }
        }

        public int Priority
        {
            get
            {
                return 2;
            }
        }

        protected override void OnInitialize()
        {
            // StateChanged reports only later changes, so the current state is read once here to
            // start from the right value.
            this.OnStateChanged(connectionStateInfo.State);
        }

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return this.Bind(() => networkInformation.IsSecure, () => IsError);
            yield return this.Bind(() => networkInformation.IsSecure, () => ErrorMessage);
            yield return this.Bind(() => networkInformation.IsSecure, () => Indicator);
            
            yield return EventBinding.Bind<ValueEventArgs<ConnectionState>>(
                add: h => connectionStateInfo.StateChanged += h,
                remove: h => connectionStateInfo.StateChanged -= h,
                handler: e => this.OnStateChanged(e.Value));
        }

        private void OnStateChanged(ConnectionState state)
        {
            indicator = state == ConnectionState.Connecting || state == ConnectionState.Reconnecting;
            // All three properties are raised because IsError and ErrorMessage both read the
            // indicator field.
            RaisePropertyChanged(nameof(Indicator));
            RaisePropertyChanged(nameof(IsError));
            RaisePropertyChanged(nameof(ErrorMessage));
        }
    }
}
