/*
 * Carries a notification's title and subtitle as a data-contract class. The constructor starts
 * both as empty strings rather than null.
 */
using System.Runtime.Serialization;

namespace Foundation.Promotions
{
    [DataContract]
    public sealed class PromotionNotification
    {
        [DataMember]
        public string Title { get; init; }

        [DataMember]
        public string Subtitle { get; init; }

        public PromotionNotification()
        {
            Title = string.Empty;
            Subtitle = string.Empty;
        }
    }
}
