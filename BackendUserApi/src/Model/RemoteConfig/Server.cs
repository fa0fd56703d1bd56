/*
 * One server entry in a torrent section, carrying its addresses as the string list under ips.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal class Server
    {
        [DataMember(Name = "ips")]
        internal List<string> Ips { get; set; }

    }
}
