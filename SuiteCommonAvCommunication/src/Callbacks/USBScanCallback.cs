using Foundation.Rpc;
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
