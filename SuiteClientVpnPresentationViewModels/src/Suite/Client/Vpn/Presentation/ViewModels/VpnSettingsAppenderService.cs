/*
 * Adds the secure wireless networks toggle to the settings toggle plugins for the lifetime of the
 * container scope. Initialize registers the factory and keeps the IDisposable that Register
 * returns. Dispose disposes every kept handle, which ends the registration. Dispose only has an
 * effect after Initialize.
 */
using System;
using System.Collections.Generic;
using Foundation.Common.Extensions;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    internal sealed class VpnSettingsAppenderService : IContainerScopeService, IDisposable
    {
        private readonly IPluginRegister<IFactory<ISettingsToggleViewModel>> mSettingsTogglePluginRegister;
        private readonly IFactory<SecureWirelessNetworksSettingsToggleViewModel> mWiFiToggleFactory;
        private readonly List<IDisposable> mWiFiToggleSubscriptions;

        public VpnSettingsAppenderService(IPluginRegister<IFactory<ISettingsToggleViewModel>> settingsTogglePluginRegister, IFactory<SecureWirelessNetworksSettingsToggleViewModel> wifiToggleFactory)
        {
            mSettingsTogglePluginRegister = settingsTogglePluginRegister;
            mWiFiToggleFactory = wifiToggleFactory;
            // Initial capacity 1 matches the single registration made in Initialize. Calling
            // Initialize again would add another registration and another handle.
            mWiFiToggleSubscriptions = new List<IDisposable>(1);
        }

        public void Initialize()
        {
            mWiFiToggleSubscriptions.Add(mSettingsTogglePluginRegister.Register(mWiFiToggleFactory));
        }

        public void Dispose()
        {
            mWiFiToggleSubscriptions.DisposeAll();
        }
    }
}
