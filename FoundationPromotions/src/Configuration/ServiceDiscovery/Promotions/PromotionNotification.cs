/*
 * Data contract for a notification with a title and subtitle; no constructor sets them, so they
 * start null.
 */
using System.Runtime.Serialization;

namespace Foundation.Promotions.Configuration.ServiceDiscovery.Promotions
{
    [DataContract]
    internal sealed class PromotionNotification
    {
        [DataMember(Name = "title")] 
        public string Title { get; private set; }

        [DataMember(Name = "subtitle")] 
        public string Subtitle { get; private set; }
    }
}
