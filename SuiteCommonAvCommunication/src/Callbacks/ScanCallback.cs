using Foundation.Common;
using Foundation.Rpc;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Suite.Common.Av.Communication.Callbacks
{
    /// <summary>
    /// Scan update callback containing the <see cref="ScanCallbackType"/>.
    /// Additionally the optional <see cref="Reason"/> and affected threats list.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ScanCallbackType))]
    [KnownType(typeof(List<Threat>))]
    [CallbackNoInvalidate]
    public sealed record ScanCallback : Callback
    {

        /// <summary>
        /// The type that has occured
        /// </summary>
        [DataMember]
        public ScanCallbackType Type { get; init; }

        /// <summary>
        /// Gets the scan type performed.
        /// </summary>
        [DataMember]
        public ScanType ScanType { get; init; }

        /// <summary>
        /// The optional reason in the form of a string. Can be <see cref="Reason.Empty"/>.
        /// </summary>
        [DataMember]
        public Reason Reason { get; init; } = Reason.Empty;

        /// <summary>
        /// Gets the threat items covered by this message
        /// </summary>
        [DataMember]
        public IList<Threat> Threats { get; init; } = new List<Threat>(0);
    }
}
