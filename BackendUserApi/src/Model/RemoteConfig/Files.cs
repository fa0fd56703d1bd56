/*
 * Maps short JSON keys to hash strings: cnl to the client network list hash and bpl to the bypass
 * list hash, plus a test value.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal class Files
    {
        [DataMember(Name = "test")]
        internal string Test { get; set; }
        
        [DataMember(Name = "cnl")]
        internal string ClientNetworkListHash { get; set; }

        [DataMember(Name = "bpl")]
        internal string ByPassListHash { get; set; }
    }
}
