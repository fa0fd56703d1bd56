using Foundation.Common;
using Foundation.Rpc;
using System.Runtime.Serialization;

namespace Suite.Common.Av.Communication.Callbacks
{
    /// <summary>
    /// In theory, core may not give a specific state after the failed state has been reached and reported
    /// – or we are not interested about the state after that failure.
    /// </summary>
    [DataContract]
    [CallbackNoInvalidate]
    public sealed record AvUpdateFailedCallback : Callback
    {
        /// <summary>
        /// Carries why the update failed. Because the member is required, every creator must set
        /// it; the Empty default applies only when that check is bypassed.
        /// </summary>
        [DataMember]
        public required Reason Reason { get; init; } = Reason.Empty;
    }
}
