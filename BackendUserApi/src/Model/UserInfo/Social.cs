/*
 * Only FirebaseString is read from JSON; the typed Firebase property has no DataMember, so
 * deserialization leaves it unset.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.UserInfo
{
    [DataContract]
    public class Social
    {
        public Firebase Firebase { get; set; }
        [DataMember(Name = "firebase")]
        public string FirebaseString { get; set; }
    }
}
