/*
 * Resolves a quirk condition to the boolean quirk stored under its key, looked up in the global
 * Quirks instance or in one of its named sections.
 */
using Foundation.Annotations;
using Foundation.Common.Debugging;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features.ConditionResolvers
{
    internal sealed class QuirkFeatureConditionResolver : IFeatureConditionResolver
    {
        public bool CanProcess(IFeatureCondition condition) =>
            condition is QuirkFeatureCondition;

        public bool Resolve(IFeatureCondition condition)
        {
            var quirkCondition = Check.OfType<IFeatureCondition, QuirkFeatureCondition>(condition, nameof(condition));
            // A null or empty section name reads from the root quirks; any other name selects that
            // section.
            var container = string.IsNullOrEmpty(quirkCondition.SectionName)
                ? Quirks.Instance
                : Quirks.Instance[quirkCondition.SectionName];

            return container
                .Get<bool>(quirkCondition.Key)
                .Value;
        }
    }
}
