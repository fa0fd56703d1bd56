using Foundation.Common;
using Foundation.Promotions.Configuration.ServiceDiscovery.Promotions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Foundation.Promotions.Configuration
{
    /// <summary>
    /// Internal contract with no access modifier. Note that two types named PromotionContent are in
    /// scope, so the input collections are fully qualified as ServiceDiscovery.Promotions types
    /// while the return type resolves through the using directives.
    /// </summary>
    interface IPromotionContentConfiguration
    {
        /// <summary>
        /// Takes in a collection of CDMS promotion content and converts the localized items
        /// associated with those promotion content items into a single <see cref="PromotionContent"/>
        /// </summary>
        Task<PromotionContent> GetLocalizedPromotionContentAsync(
            IReadOnlyCollection<ServiceDiscovery.Promotions.PromotionContent> cdmsPromotionContents,
            IReadOnlyCollection<ServiceDiscovery.Promotions.PromotionAction> cdmsActions,
            IReadOnlyCollection<ServiceDiscovery.Promotions.PromotionNotification> cdmsNotifications);
    }
}
