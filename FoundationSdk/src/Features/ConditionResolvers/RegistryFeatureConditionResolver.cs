/*
 * Resolves a registry condition by opening the condition's registry key and reading its named
 * boolean value, yielding true only when that value exists and is true.
 */
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features.ConditionResolvers
{
    internal sealed class RegistryFeatureConditionResolver : IFeatureConditionResolver
    {
        private readonly IRegistryDataContainerFactory _registryDataContainerFactory;

        public RegistryFeatureConditionResolver(IRegistryDataContainerFactory registryDataContainerFactory)
        {
            Check.NotNull(registryDataContainerFactory, nameof(registryDataContainerFactory));

            _registryDataContainerFactory = registryDataContainerFactory;
        }

        public bool CanProcess(IFeatureCondition condition) =>
            condition is RegistryFeatureCondition;

        public bool Resolve(IFeatureCondition condition)
        {
            // Check.OfType validates the argument type up front.
            var registryCondition = Check.OfType<IFeatureCondition, RegistryFeatureCondition>(condition, nameof(condition));
            // A container is opened for each call and disposed when the using block ends.
            using (var container = _registryDataContainerFactory.Open(registryCondition.RegistryKey, true))
            {
                bool valueResult;
                // A failed read gives false, so a missing value counts as off; because &&
                // short-circuits, valueResult is only used when the read succeeded.
                return container.TryRead(registryCondition.Name, out valueResult) && valueResult;
            }
        }
    }
}
