using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Client.Consent;

namespace Suite.Client.Vpn.Presentation
{
    /// <summary>
    /// Names of the VPN tray entries; the tray appender keys its buttons by them.
    /// </summary>
    internal static class TrayButtonNames
    {
        /// <summary>
        /// The tray appender uses these values as dictionary keys, so they must stay distinct. A
        /// duplicate would silently overwrite a factory and make two buttons share one
        /// registration.
        /// </summary>
        public const string VpnConnect = "VpnConnect";

        public const string VpnDisconnect = "VpnDisconnect";

        public const string Separator = "VpnSeparator";
    }

    /// <summary>
    /// Classes of VPN toasts, used as their tracking placement and notification group.
    /// </summary>
    internal static class ToastClasses
    {
        public const string Notification = "VpnNotification";

        /// <summary>
        /// Same string as TrayButtonNames.VpnConnect. The two sets are separate, so the matching
        /// values do not link them.
        /// </summary>
        public const string VpnConnect = "VpnConnect";
    }

    /// <summary>
    /// Tracking keys of the VPN screens.
    /// </summary>
    internal static class TrackingKeys
    {
        /// <summary>
        /// Values follow Vpn.&lt;screen&gt;.&lt;action&gt;. For example, "Vpn.Details" is the
        /// screen and "Vpn.Details.Connect" an action on it. Changing a string changes the key
        /// recorded for that action.
        /// </summary>
        public static readonly TrackingKey ToggleConnect = new TrackingKey("Vpn.Menu.ToggleConnect");

        public static readonly TrackingKey OpenDetailsFromDashboardCard = new TrackingKey("Vpn.DashboardCard.OpenDetails");

        public static readonly TrackingKey ConnectionChangedFromCard = new TrackingKey("Vpn.DashboardCard.Connect");

        public static readonly TrackingKey DisconnectionChangedFromCard = new TrackingKey("Vpn.DashboardCard.Disconnect");

        public static readonly TrackingKey VpnDetails = new TrackingKey("Vpn.Details");

        public static readonly TrackingKey ConnectionChangedFromDetails = new TrackingKey("Vpn.Details.Connect");

        public static readonly TrackingKey DisconnectionChangedFromDetails = new TrackingKey("Vpn.Details.Disconnect");

        public static readonly TrackingKey ShutdownDialog = new TrackingKey("Vpn.ShutdownDialog");

        public static readonly TrackingKey ShutdownFromDialog = new TrackingKey("Vpn.ShutdownDialog.Shutdown");

        public static readonly TrackingKey CancelShutdownFromDialog = new TrackingKey("Vpn.ShutdownDialog.Cancel");

        public static readonly TrackingKey VpnLocationsSelection = new TrackingKey("Vpn.Locations");

        public static readonly TrackingKey ChangeLocationConnectionFromList = new TrackingKey("Vpn.Locations.Connect");

        public static readonly TrackingKey UsaSecureVpnDetails = new TrackingKey("Vpn.Details.LearnMore");
    }

    /// <summary>
    /// Kept apart from TrackingKeys, but its value follows the same Vpn.&lt;screen&gt;.&lt;item&gt;
    /// form.
    /// </summary>
    internal static class TrackingKeyConstant
    {
        public static readonly TrackingKey AdvancedSecureWirelessNetworks = new TrackingKey("Vpn.Settings.SecureWirelessNetworks");
    }

    internal static class SuiteClientVpnPresentationResources
    {
        public static string MenuAdvanced => "Advanced";

        public static string SecureWirelessNetworksToggleCaption => "Secure Wi-Fi networks";

        public static string SecureWirelessNetworksToggleDescriptor => "Connect the VPN when this device joins an unsecured wireless network.";
    }

    internal static class ViewModelsResources
    {
        public static string ErrorLabel => "VPN is off";
    }

    /// <summary>
    /// The connection's status line and the connect button's tooltip.
    /// </summary>
    internal static class ConnectionStatusMessages
    {
        public static string StatusDisconnected => "Not connected";

        public static string StatusConnecting => "Connecting";

        public static string StatusConnected => "Connected";

        public static string StatusDisconnecting => "Disconnecting";

        public static string ToolTipConnect => "Connect";

        public static string ToolTipDisconnect => "Disconnect";

        public static string ToolTipBusy => "Please wait";
    }

    internal static class Strings
    {
        public static string UsaSecureVpnDetailsTitle => "About the secure VPN";

        public static string UsaSecureVpnDetailsContents => "The VPN encrypts this device's traffic and routes it through the chosen location.";
    }

    internal static class VpnResources
    {
        public static string MenuGroupSoltazoVpn => "VPN";

        public static string ClientVpnOnboarding3Item1Title => "Private browsing";

        public static string ClientVpnOnboarding3Item1Description => "Connect the VPN to keep your traffic private.";

        public static string ClientVpnShortOnboardingIcon => "VpnOnboardingIcon";
    }

    /// <summary>
    /// Consents the VPN screens collect.
    /// </summary>
    public static class UserConsentIdentities
    {
        /// <summary>
        /// The user has seen the VPN education tip.
        /// </summary>
        public static readonly UserConsentIdentity MainEducation = UserConsentIdentity.Create("Vpn.MainEducation");
    }
}
