/*
 * Data contract for one promotion button: a required action_id and an optional text. Both use
 * init, so they are fixed after object initialization or deserialization.
 */
using System.Runtime.Serialization;

using JetBrains.Annotations;

namespace Foundation.Promotions.Configuration.ServiceDiscovery.Promotions
{
    [DataContract]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    internal sealed class PromotionButton
    {
        public PromotionButton()
        {
            ActionId = string.Empty;
            Text = string.Empty;
        }

        [DataMember(Name = "action_id", IsRequired = true)]
        public string ActionId { get; init; }

        [DataMember(Name = "text")]
        public string Text { get; init; }
    }
}
