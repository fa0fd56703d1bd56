/*
 * Base for factories that claim promotion actions by a type string given to the constructor,
 * leaving command creation to subclasses.
 */
using System;

using Foundation.Annotations;
using Foundation.Promotions;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.Actions
{
    internal abstract class SpecificActionCommandFactory : ISpecificActionCommandFactory
    {
        private readonly string _ActionType;

        protected SpecificActionCommandFactory(string actionType)
        {
            // An empty type is rejected.
            Check.NotEmpty(actionType, nameof(actionType));
            _ActionType = actionType;
        }

        public abstract IPresentationCommand Create(PromotionAction promotionAction);

        public bool CanCreate(PromotionAction promotionAction)
        {
            Check.NotNull(promotionAction, nameof(promotionAction));
            // The match ignores case: a type of "promo" accepts an action whose Type is "PROMO".
            return _ActionType.Equals(promotionAction.Type, StringComparison.OrdinalIgnoreCase);
        }
    }
}
