/*
 * Holds a promotion's title, subtitle, description, footer, actions and notifications as an
 * init-only data-contract record. Its constructor replaces null defaults with empty values.
 */
using Foundation.Composition;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Foundation.Promotions
{
    [DataContract]
    public sealed record PromotionContent
    {
        [DataMember]
        public string Title { get; init; }

        [DataMember]
        public string Subtitle { get; init; }

        [DataMember]
        public string Description { get; init; }

        [DataMember]
        public string Footer { get; init; }

        [DataMember]
        public ICollection<PromotionAction> Actions { get; init; }

        [DataMember]
        public ICollection<PromotionNotification> Notifications { get; init; }

        /// <summary>
        /// Strings start empty and both lists start as shared empty arrays. These arrays are
        /// fixed-size, so calling Add on them throws; to supply items, assign a new collection in
        /// an initializer.
        /// </summary>
        public PromotionContent()
        {
            Title = string.Empty;
            Subtitle = string.Empty;
            Description = string.Empty;
            Footer = string.Empty;
            Actions = Array.Empty<PromotionAction>();
            Notifications = Array.Empty<PromotionNotification>();
        }
    }
}
