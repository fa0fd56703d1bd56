/*
 * Answers channel and brand conditions by comparing the condition's value with the product
 * instance supplied at construction, read again on every call.
 */
using System;
using Foundation.Annotations;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features.ConditionResolvers
{
    internal sealed class ProductInstanceFeatureConditionResolver : IFeatureConditionResolver
    {
        private readonly IProductInstance _productInstance;

        public ProductInstanceFeatureConditionResolver(IProductInstance productInstance)
        {
            Check.NotNull(productInstance, nameof(productInstance));

            _productInstance = productInstance;
        }

        public bool CanProcess(IFeatureCondition condition) =>
            condition is ChannelFeatureCondition || condition is BrandFeatureCondition;

        public bool Resolve(IFeatureCondition condition)
        {
            Check.NotNull(condition, nameof(condition));

            switch (condition)
            {
                case ChannelFeatureCondition channelCondition:
                    // Compared against the Value of the instance's Channel, not against Channel
                    // itself.
                    return channelCondition.Channel == _productInstance.Channel.Value;

                case BrandFeatureCondition brandCondition:
                    return brandCondition.Brand == _productInstance.Brand;

                // Thrown for any type other than the two accepted by CanProcess, so callers must
                // check CanProcess before calling Resolve.
                default:
                    throw new InvalidOperationException($"The condition provided is not a " +
                                                        $"{nameof(ChannelFeatureCondition)} nor a " +
                                                        $"{nameof(BrandFeatureCondition)}. It was a {condition.GetType()}");
            }
        }
    }
}
