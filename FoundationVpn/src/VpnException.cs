using System;
using Foundation.Common.Networking;

namespace Foundation.Vpn
{
    [Serializable]
    public class VpnException : Exception
    {
        /// <summary>
        /// ConnectCoreAsync throws this for a protocol name it does not know.
        /// </summary>
        public VpnException(string message)
            : base(message)
        {
        }

        public VpnException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The tunnel's network adapter is missing or not usable.
    /// </summary>
    [Serializable]
    public class VpnAdapterException : VpnException
    {
        public VpnAdapterException(NetworkAdapterStatus adapterStatus, string message)
            : base(message)
        {
            AdapterStatus = adapterStatus;
        }

        public VpnAdapterException(NetworkAdapterStatus adapterStatus, string message, Exception innerException)
            : base(message, innerException)
        {
            AdapterStatus = adapterStatus;
        }

        /// <summary>
        /// Carries the adapter status with the error, so callers can act on it without reading the
        /// message.
        /// </summary>
        public NetworkAdapterStatus AdapterStatus { get; }
    }

    /// <summary>
    /// A protocol's configuration is missing or not valid.
    /// </summary>
    [Serializable]
    public class VpnConfigurationException : VpnException
    {
        public VpnConfigurationException(string message)
            : base(message)
        {
        }
    }
}
