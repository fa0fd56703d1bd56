/*
 * Evaluates the logical operator conditions (negation, conjunction, disjunction) by handing each
 * operand to whichever resolver the catalog finds for it. Because operands are resolved through
 * the catalog, nested trees such as not(and(a, or(b, c))) recurse back into this class for the
 * inner operators and reach other resolvers for the leaf conditions.
 */
using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features.ConditionResolvers
{
    internal sealed class OperatorsFeatureConditionResolver : IFeatureConditionResolver
    {
        private readonly IFeatureConditionResolverCatalog _conditionResolverCatalog;

        public OperatorsFeatureConditionResolver(IFeatureConditionResolverCatalog conditionResolverCatalog)
        {
            Check.NotNull(conditionResolverCatalog, nameof(conditionResolverCatalog));

            _conditionResolverCatalog = conditionResolverCatalog;
        }

        public bool CanProcess(IFeatureCondition condition)
        {
            Check.NotNull(condition, nameof(condition));

            // Only these three operator types are accepted; any other condition is left to the
            // other resolvers in the catalog.
            return condition is NegationFeatureCondition ||
                   condition is ConjunctionFeatureCondition ||
                   condition is DisjunctionFeatureCondition;
        }

        public bool Resolve(IFeatureCondition condition)
        {
            Check.NotNull(condition, nameof(condition));

            switch (condition)
            {
                case NegationFeatureCondition negationCondition:
                    return ResolveCondition(negationCondition);

                case ConjunctionFeatureCondition conjunctionCondition:
                    return ResolveCondition(conjunctionCondition);

                case DisjunctionFeatureCondition disjunctionCondition:
                    return ResolveCondition(disjunctionCondition);

                // Reached only when Resolve is called with a type CanProcess would reject, so
                // callers must check CanProcess first.
                default:
                    throw new InvalidOperationException($"The condition provided is not a {nameof(NegationFeatureCondition)}, " +
                                                        $"{nameof(ConjunctionFeatureCondition)}, " +
                                                        $"{nameof(DisjunctionFeatureCondition)}. It was a {condition.GetType()}");
            }
        }

        /// <summary>
        /// Select is lazy and All stops at the first false, so operands after a false one are never
        /// resolved; for operands [false, X], X is not evaluated. An empty operand list yields
        /// true.
        /// </summary>
        private bool ResolveCondition(ConjunctionFeatureCondition conjunctionCondition) =>
            conjunctionCondition.Operands
                .Select(operand => _conditionResolverCatalog.FindResolverFor(operand).Resolve(operand))
                .All(resolved => resolved);

        /// <summary>
        /// Any stops at the first true, so later operands are skipped; an empty operand list yields
        /// false.
        /// </summary>
        private bool ResolveCondition(DisjunctionFeatureCondition disjunctionCondition) =>
            disjunctionCondition.Operands
                .Select(operand => _conditionResolverCatalog.FindResolverFor(operand).Resolve(operand))
                .Any(resolved => resolved);

        private bool ResolveCondition(NegationFeatureCondition negationCondition) =>
            !_conditionResolverCatalog.FindResolverFor(negationCondition.Operand).Resolve(negationCondition.Operand);
    }
}
