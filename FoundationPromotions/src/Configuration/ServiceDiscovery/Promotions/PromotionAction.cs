/*
 * Data contract for one promotion action read from serialized data. It holds a required id and
 * type and an optional URL, which only the constructor or deserialization can set.
 */
using System;
using System.Runtime.Serialization;

namespace Foundation.Promotions.Configuration.ServiceDiscovery.Promotions
{
    [DataContract]
    internal sealed class PromotionAction
    {
        public PromotionAction()
        {
            // Empty strings rather than null give a fresh instance non-null Id and Type.
            Id = string.Empty;
            Type = string.Empty;
        }

        [DataMember(Name = "id", IsRequired = true)]
        public string Id { get; private set; }

        [DataMember(Name = "type", IsRequired = true)]
        public string Type { get; private set; }

        [DataMember(Name = "url")]
        public Uri? BrowseToUrl { get; private set; }
    }
}
