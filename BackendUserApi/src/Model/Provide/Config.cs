/*
 * Data contract for a versioned config payload, mapping the JSON keys version and data to two
 * strings.
 */
using System;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Provide
{
    [DataContract]
    public class Config
    {
        [DataMember(Name = "version")]
        public string Version { get; set; }

        [DataMember(Name = "data")]
        public string Data { get; set; }
    }
}
