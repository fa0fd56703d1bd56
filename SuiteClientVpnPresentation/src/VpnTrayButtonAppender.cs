/*
 * Keeps the tray's VPN buttons in step with the connection state and the network's security by
 * registering and unregistering button factories with a plugin register. Initialize subscribes to
 * state changes, binds ShowButtons to the network's IsSecure value and calls ShowButtons once.
 * From then on each trigger reruns ShowButtons, which decides for the current state which buttons
 * to add and which to remove. Registration handles are kept in a dictionary keyed by button name
 * and locked on itself, so a button is registered at most once and is removed by disposing its
 * handle. Dispose detaches both triggers and then disposes every remaining registration.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Networking;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Vpn.Presentation.ViewModels;
using Suite.Client.Vpn.Connection;
using Suite.Client.Vpn.Presentation.ViewModels.Tray;

namespace Suite.Client.Vpn.Presentation
{
    [AsComponent]
    [AsContainerScopeService]
    internal sealed class VpnTrayButtonAppender : IContainerScopeService, IDisposable
    {
        public VpnTrayButtonAppender([NotNull] IConnectionStateInfo connectionStateInfo,
                                     [NotNull] IPrimaryNetworkInformation networkInformation,
                                     [NotNull] IPluginRegister<IFactory<ITrayButtonViewModel>> trayButtonRegister,
                                     [NotNull] IFactory<IVpnConnectTrayButtonViewModel>        connectButtonFactory,
                                     [NotNull] IFactory<IVpnDisconnectTrayButtonViewModel>     disconnectButtonFactory,
                                     [NotNull] IFactory<IVpnSeparatorTrayViewModel>            separatorButtonFactory)
        {
            Check.NotNull(connectionStateInfo, nameof(connectionStateInfo));
            Check.NotNull(networkInformation, nameof(networkInformation));
            Check.NotNull(trayButtonRegister, nameof(trayButtonRegister));
            Check.NotNull(connectButtonFactory, nameof(connectButtonFactory));
            Check.NotNull(disconnectButtonFactory, nameof(disconnectButtonFactory));
            Check.NotNull(separatorButtonFactory, nameof(separatorButtonFactory));

            _connectionStateInfo = connectionStateInfo;
            _networkInformation  = networkInformation;
            _trayButtonRegister  = trayButtonRegister;

            _locked = new Dictionary<String, IDisposable>();

            // These three names are the only ones AddButton can look up; any other name would make
            // the indexer throw.
            _availableButtons = new Dictionary<String, IFactory<ITrayButtonViewModel>>
                                {
                                    [TrayButtonNames.VpnConnect]    = connectButtonFactory,
                                    [TrayButtonNames.VpnDisconnect] = disconnectButtonFactory,
                                    [TrayButtonNames.Separator]     = separatorButtonFactory
                                };

            // Holds only the handle returned by the IsSecure binding, so Dispose can end it.
            _whenRemoving = new List<IDisposable>(1);
        }

        public void Dispose()
        {
            // Both triggers are detached before the registrations are disposed so that state
            // changes no longer reach ShowButtons during teardown.
            _connectionStateInfo.StateChanged -= OnStateChanged;

            _whenRemoving.DisposeAll();

            lock (_locked)
            {
                foreach (var pair in _locked)
                {
                    pair.Value.Dispose();
                }

                _locked.Clear();
            }
        }

        public void Initialize()
        {
            // ShowButtons is called directly after both triggers are wired so the buttons match
            // the current state without waiting for a change.
            _connectionStateInfo.StateChanged += OnStateChanged;

            _whenRemoving.Add(_networkInformation
                             .Bind(v => v.IsSecure, ShowButtons));

            ShowButtons();
        }

        private void OnStateChanged(Object sender, ValueEventArgs<ConnectionState> e)
        {
            ShowButtons();
        }

        private void ShowButtons()
        {
            // The nested locks in MarkAsRemoving and AddButton re-enter this lock on the same
            // thread, so one whole update is applied without interleaving with another trigger's
            // update.
            lock (_locked)
            {
                // For example, Disconnected on an insecure network registers Connect and
                // Separator. A later switch to Connected removes Connect, adds Disconnect and
                // leaves the existing Separator registration in place.
                switch (_connectionStateInfo.State)
                {
                    case ConnectionState.Disconnected:
                    {
                        MarkAsRemoving(TrayButtonNames.VpnDisconnect);

                        if (_networkInformation.IsSecure)
                        {
                            MarkAsRemoving(TrayButtonNames.VpnConnect);
                            MarkAsRemoving(TrayButtonNames.Separator);
                        }
                        else
                        {
                            AddButton(TrayButtonNames.VpnConnect);
                            AddButton(TrayButtonNames.Separator);
                        }

                        return;
                    }

                    case ConnectionState.Connected:
                    {
                        MarkAsRemoving(TrayButtonNames.VpnConnect);
                        AddButton(TrayButtonNames.VpnDisconnect);
                        AddButton(TrayButtonNames.Separator);
                        return;
                    }

                    // Any state other than Disconnected or Connected shows none of the three
                    // buttons.
                    default:
                    {
                        MarkAsRemoving(TrayButtonNames.VpnConnect);
                        MarkAsRemoving(TrayButtonNames.VpnDisconnect);
                        MarkAsRemoving(TrayButtonNames.Separator);
                        return;
                    }
                }
            }
        }

        private void MarkAsRemoving(String buttonName)
        {
            lock (_locked)
            {
                // The entry is removed before its handle is disposed. Names that are not
                // registered are ignored, so removing the same button again does nothing.
                if (_locked.TryGetValue(buttonName, out var d))
                {
                    _locked.Remove(buttonName);
                    d.Dispose();
                }
            }
        }

        private void AddButton(String buttonName)
        {
            lock (_locked)
            {
                // Names already present are skipped, so a button is registered at most once even
                // when several updates in a row ask for it.
                if (!_locked.ContainsKey(buttonName))
                {
                    _locked.Add(buttonName, _trayButtonRegister.Register(_availableButtons[buttonName]));
                }
            }
        }

        private readonly IConnectionStateInfo _connectionStateInfo;

        private readonly IPrimaryNetworkInformation _networkInformation;

        private readonly IPluginRegister<IFactory<ITrayButtonViewModel>> _trayButtonRegister;

        /// <summary>
        /// Maps each currently registered button name to the handle returned by Register. A key is
        /// present exactly while that button is registered.
        /// </summary>
        private readonly Dictionary<String, IDisposable> _locked;

        private readonly Dictionary<String, IFactory<ITrayButtonViewModel>> _availableButtons;

        private readonly List<IDisposable> _whenRemoving;
    }
}
