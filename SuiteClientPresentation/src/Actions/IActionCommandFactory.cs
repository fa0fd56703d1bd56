/*
 * Turns a PromotionAction into an IPresentationCommand. ISpecificActionCommandFactory pairs a
 * CanCreate check with Create for the same action, while IActionCommandFactory offers Create
 * alone.
 */
using Foundation.Promotions;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.Actions
{
    public interface ISpecificActionCommandFactory
    {
        bool CanCreate(PromotionAction promotionAction);

        IPresentationCommand Create(PromotionAction promotionAction);
    }

    public interface IActionCommandFactory
    {
        IPresentationCommand Create(PromotionAction promotionAction);
    }
}
