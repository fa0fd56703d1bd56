/*
 * Top of the chain Route, Torrent, Section, Server and ip list, read from the torrent key.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal class Route
    {
        [DataMember(Name = "torrent")]
        internal Torrent Torrent { get; set; }
    }
}
