/*
 * Internal data contract for a subscriber's bundle: id, name and integer limits on devices and
 * sessions, read from devices_limit and sessions_limit. Subscriber reaches it through its bundle
 * member.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.UserInfo
{
    [DataContract]
    internal class Bundle
    {
        [DataMember(Name = "id")]
        internal string Id { get; set; }

        [DataMember(Name = "name")]
        internal string Name { get; set; }
        
        [DataMember(Name = "devices_limit")]
        internal int DeviceLimit { get; set; }
        
        [DataMember(Name = "sessions_limit")]
        internal int SessionLimit { get; set; }
    }
}
