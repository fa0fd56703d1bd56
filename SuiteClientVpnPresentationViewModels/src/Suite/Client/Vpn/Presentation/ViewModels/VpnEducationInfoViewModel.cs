/*
 * Shows the VPN education prompt only while the connection is disconnected and the main education
 * consent has not yet been recorded. The command records that consent in the historian and
 * re-raises IsActive. A subscription ties IsActive to connection state changes, so the flag is
 * refreshed from either source.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Consent;
using Suite.Client.Vpn.Connection;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    internal sealed class VpnEducationInfoViewModel : ViewModel, IVpnEducationInfoViewModel
    {
        private readonly ConnectionStateObservable _connectionStateObservable;
        private readonly IUserConsentHistorian _userConsentHistorian;
        private readonly IPresentationCommand _command; 

        public VpnEducationInfoViewModel(
            IUserConsentHistorian userConsentHistorian,
            ConnectionStateObservable connectionStateObservable)
        {
            userConsentHistorian.NotNull(nameof(userConsentHistorian));
            connectionStateObservable.NotNull(nameof(connectionStateObservable));

            _userConsentHistorian = userConsentHistorian;
            _connectionStateObservable = connectionStateObservable;
            
            _command = new DelegateCommand(AcquiredEducation);
        }

        /// <summary>
        /// Computed on every read rather than cached, and both conditions must hold; for example, a
        /// connected state with no recorded consent gives false.
        /// </summary>
        public bool IsActive => _connectionStateObservable.State == ConnectionState.Disconnected
                                && !_userConsentHistorian.HasAcquired(UserConsentIdentities.MainEducation);
        
        public IPresentationCommand Command => _command;

        private void AcquiredEducation()
        {
            _userConsentHistorian.Acquired(UserConsentIdentities.MainEducation);
            
            // The historian is not observed, so without this notification the prompt would stay
            // visible after being acknowledged.
            RaisePropertyChanged(nameof(IsActive));
        }

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(() =>_connectionStateObservable.State, () => IsActive);
        }
    }
}
