using Calvotor.Abstractions.Update;
using Foundation.Common;
using Foundation.Rpc;
using System.Runtime.Serialization;

namespace Suite.Common.Av.Communication.Callbacks
{
    /// <summary>
    /// When <see cref="EngineUpdateState"/> is <see cref="EngineUpdateState.Updating"/>, this callback gets invoked by core basically every percent progress update.
    /// </summary>
    [DataContract]
    public sealed record AvUpdateCallback : Callback
    {
        /// <summary>
        /// If this contains <see cref="EngineUpdateState.Updating"/>, it should mean 
        /// any of the updating information found from this callback is valid.
        /// <para>Also, <see cref="EngineUpdateState.FailedRetryLater"/> and <see cref="EngineUpdateState.Failed"/>
        /// should indicate that this callback is invalid.</para>
        /// <para>Other than 
        /// <list type="bullet">
        ///  <item>if <see cref="EngineUpdateState.ExpiredRestart"/>, Av should be reinitialized</item>
        ///  <item>if <see cref="EngineUpdateState.Updated"/> or <see cref="EngineUpdateState.UpToDate"/>, Av continues running (or starting) with no restart required.</item>
        /// </list>
        /// </para>
        /// </summary>
        [DataMember]
        public required EngineUpdateState UpdateState { get; init; }

        /// <summary>
        /// Reflects roughly how much a product update has been completed in this current start-scanning SESSION.
        /// <para>This progress is the single source of truth for how near we are to finish updating process.</para>
        /// </summary>
        [DataMember]
        public required Percentage Progress { get; init; }
    }
}
