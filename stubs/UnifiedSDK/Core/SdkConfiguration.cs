// Stand-in for the VPN SDK's configuration (UnifiedSDK.Core): what SdkProvider.Initialize takes.
using System;
using System.Collections.Generic;

namespace UnifiedSDK.Core
{
    /// <summary>
    /// Where the SDK's backend is and who the client is.
    /// </summary>
    public sealed class SdkConfiguration
    {
        /// <summary>The backend's base address, from the caller's settings.</summary>
        public Uri BackendAddress { get; set; }

        /// <summary>Reserve backend addresses tried after the base address.</summary>
        public IEnumerable<Uri> ReserveBackendAddresses { get; set; } = Array.Empty<Uri>();

        public string CarrierId { get; set; }

        public string DeviceId { get; set; }
    }
}
