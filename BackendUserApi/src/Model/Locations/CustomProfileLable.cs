/*
 * A data contract holding a custom profile's description, serialized under the member name
 * "description".
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Locations
{
    [DataContract]
    public class CustomProfileLable
    {
        /// <summary>
        ///     Custom profile description
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }
    }
}
