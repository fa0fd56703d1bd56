/*
 * Holds the list of Server entries read from the servers key, exposed under the name Sections.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal class Section
    {
        [DataMember(Name = "servers")]
        internal List<Server> Sections { get; set; }

    }
}
