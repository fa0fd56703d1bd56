namespace Suite.Client.Vpn.Connection
{
    /// <summary>
    /// Specifies the failure reason to connect to VPN service.
    /// </summary>
    public enum ConnectionFailure
    {
        /// <summary>
        /// No information.
        /// </summary>
        Unknown,
        /// <summary>
        /// Some other application is using the VPN networking device.
        /// </summary>
        AdapterBusy,
        /// <summary>
        /// VPN Adapter is disabled.
        /// </summary>
        AdapterDisabled,
        /// <summary>
        /// The VPN networking device was removed.
        /// </summary>
        AdapterRemoved,
        /// <summary>
        /// Hardware disabled.
        /// </summary>
        HardwareDisabled,
        /// <summary>
        /// The VPN networking device driver is not installed or there is another error with the device.
        /// </summary>
        AdapterError,
        /// <summary>
        /// An IP address collision has been detected.
        /// </summary>
        IPCollision,
        /// <summary>
        /// Connecting was canceled.
        /// </summary>
        Canceled,
        /// <summary>
        /// VPN Failure.
        /// </summary>
        VpnFailure,
        /// <summary>
        /// VPN Service is not available.
        /// </summary>
        ServiceUnavailable,

        // Failures of the VPN account's certificate or token, as the presentation tells them apart.
        CertificateOrToken,
        CertificateExpired,
        CertificateIllegible,
        CertificateRevoked,
        CertificateReplaced,
        CertificateNotConfirmed,
        CertificateQuotaExceeded,
        CertificateMigration,

        /// <summary>
        /// The VPN core was turned off on purpose; nothing is shown for it.
        /// </summary>
        DeactivatedVpnCore,
    }
}
