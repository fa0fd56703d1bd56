using System;
using System.Runtime.Serialization;

namespace Foundation.Promotions
{
    /// <summary>
    /// A button of a promotion: what it does (its type and link) and the text it shows.
    /// </summary>
    [DataContract]
    public sealed class PromotionAction
    {
        [DataMember]
        public string Id { get; init; }

        [DataMember]
        public string Type { get; init; }

        [DataMember]
        public string Text { get; init; }

        [DataMember]
        public Uri? BrowseToUrl { get; init; }

        /// <summary>
        /// These defaults are not applied on deserialization, because DataContractSerializer skips
        /// constructors.
        /// </summary>
        public PromotionAction()
        {
            Id = string.Empty;
            Type = string.Empty;
            Text = string.Empty;
        }
    }
}
