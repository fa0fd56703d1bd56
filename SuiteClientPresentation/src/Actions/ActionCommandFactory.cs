/*
 * Turns a promotion action into a presentation command by asking the injected specific factories,
 * in enumeration order, whether they can handle it and delegating to the first that can. An action
 * that no factory claims still gets a command, from a private fallback factory whose command does
 * nothing.
 */
using System.Collections.Generic;
using System.Linq;

using Foundation.Annotations;
using Foundation.Promotions;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.Actions
{
    internal sealed class ActionCommandFactory : IActionCommandFactory
    {
        private readonly IEnumerable<ISpecificActionCommandFactory> _CommandFactories;
        private readonly ISpecificActionCommandFactory _UnknownCommandFactory;

        public ActionCommandFactory(IEnumerable<ISpecificActionCommandFactory> commandFactories)
        {
            Check.NotNull(commandFactories, nameof(commandFactories));
            _CommandFactories = commandFactories;
            // Fallback used only when no injected factory matches.
            _UnknownCommandFactory = new UnknownActionCommandFactory();
        }

        public IPresentationCommand Create(PromotionAction promotionAction)
        {
            Check.NotNull(promotionAction, nameof(promotionAction));
            // The first match wins, so if two factories accept one action type, the one listed
            // earlier decides.
            return (_CommandFactories.FirstOrDefault(factory => factory.CanCreate(promotionAction))
                ?? _UnknownCommandFactory).Create(promotionAction);
        }

        private sealed class UnknownActionCommandFactory : ISpecificActionCommandFactory
        {
            public bool CanCreate(PromotionAction e)
            {
                // Never consulted, since the fallback is used without a match test; calling this
                // throws.
                throw new System.NotSupportedException();
            }

            public IPresentationCommand Create(PromotionAction e)
            {
                // The command does nothing when run.
                return new DelegateCommand(() => { });
            }
        }
    }
}
