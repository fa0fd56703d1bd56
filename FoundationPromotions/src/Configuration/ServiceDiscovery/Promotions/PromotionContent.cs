/*
 * Data contract for one block of promotion text, optionally tagged with a language code. It holds
 * title, subtitle, description and footer strings and a read-only collection of buttons.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Foundation.Promotions.Configuration.ServiceDiscovery.Promotions
{
    [DataContract]
    internal sealed class PromotionContent
    {
        [DataMember(Name = "language_code")]
        public string? LanguageCode { get; private set; }

        [DataMember(Name = "title")]
        public string? Title { get; private set; }

        [DataMember(Name = "subtitle")]
        public string? Subtitle { get; private set; }

        [DataMember(Name = "description")]
        public string? Description { get; private set; }

        [DataMember(Name = "footer")]
        public string? Footer { get; private set; }

        [DataMember(Name = "actions")]
        public IReadOnlyCollection<PromotionButton> Actions { get; private set; }

        public PromotionContent()
        {
            // Array.Empty gives a shared zero-length collection, so Actions reads as empty rather
            // than null on a newly constructed instance.
            Actions = Array.Empty<PromotionButton>();
        }
    }
}
