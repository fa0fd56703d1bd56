/*
 * Sends a collection of whitelist elements to callback receivers as a serializable record; the
 * collection starts as an empty array unless one is supplied.
 */
using Foundation.Rpc;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Suite.Common.Av.Communication.Callbacks
{
    [DataContract]
    public sealed record WhitelistCallback : Callback
    {
        /// <summary>
        /// The whitelist elements
        /// </summary>
        [DataMember]
        public ICollection<WhitelistElement> Whitelist { get; init; } = Array.Empty<WhitelistElement>();
    }
}
