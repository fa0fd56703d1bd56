/*
 * Torrent routing data: a list of Section objects, each holding servers, read from the sections
 * key.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal class Torrent
    {
        [DataMember(Name = "sections")]
        internal List<Section> Sections { get; set; }
    }
}
