/*
 * Pairs promotion content with an identifier, Windows version bounds, an architecture string, a
 * blocker flag and an integer interval. Every property is serialized as a data member.
 */
using Foundation.Composition;
using System;
using System.Runtime.Serialization;

namespace Foundation.Promotions
{
    [DataContract]
    public record UpdateWall
    {
        [DataMember]
        public string Id { get; init; }

        [DataMember]
        public PromotionContent Content { get; init; }

        [DataMember]
        public bool IsBlocker { get; init; }

        [DataMember]
        public Version MinWindowsVersion { get; init; }

        [DataMember]
        public Version MaxWindowsVersion { get; init; }

        [DataMember]
        public string Architecture { get; init; }

        [DataMember]
        public int AbstinenceInterval { get; init; }

        /// <summary>
        /// Only Id, Content and Architecture get defaults here. Both Version bounds stay null,
        /// IsBlocker stays false and AbstinenceInterval stays zero unless an initializer sets them.
        /// </summary>
        public UpdateWall()
        {
            Id = string.Empty;
            Content = new PromotionContent();
            Architecture = string.Empty;
        }
    }
}
