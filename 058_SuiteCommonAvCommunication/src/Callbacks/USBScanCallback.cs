using Foundation.Rpc;
using Suite.Common.Av.Packages.USBScanner;
using System.Runtime.Serialization;

namespace Suite.Common.Av.Communication.Callbacks
{
    /// <summary>
    /// Represents an usb detection callback
    /// </summary>
    [DataContract]
    public sealed record USBScanCallback : Callback
    {
        /// <summary>
        /// The USB detection logs
        /// </summary>
        [DataMember]
        public USBScanElements Items { get; init; }
    }
}
