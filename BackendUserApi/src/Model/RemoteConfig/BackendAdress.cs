/*
 * Wraps one backend url from the backend_urls list of the remote configuration.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal class BackendAdress
    {
        [DataMember(Name = "url")]
        internal string BackendAddress { get; set; }
    }
}
