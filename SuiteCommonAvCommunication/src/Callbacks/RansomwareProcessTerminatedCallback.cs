using Foundation.Rpc;
using System.Runtime.Serialization;

namespace Suite.Common.Av.Communication.Callbacks
{
    /// <summary>
    /// Callback for notifying active application that a ransomware process has been terminated.
    /// No invalidation since a user may restart suite and gather the threat log details.
    /// </summary>
    [CallbackNoInvalidate]
    [DataContract]
    public record RansomwareProcessTerminatedCallback : Callback
    {
        /// <summary>
        /// The executable path of the process that was terminated.
        /// </summary>
        [DataMember]
        public string ExecutablePath { get; init; } = string.Empty;
    }
}
