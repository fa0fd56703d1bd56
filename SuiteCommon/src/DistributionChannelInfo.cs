using Foundation.Annotations;
using Foundation.Sdk;

namespace Suite.Common
{
    /// <summary>
    /// The distribution channel of this installation, read from the product's channel: "2" is
    /// Halo, any other channel the default one.
    /// </summary>
    internal sealed class DistributionChannelInfo : IDistributionChannelInfo
    {
        private const string HaloChannel = "2";

        private readonly IProductInstance _productInstance;

        public DistributionChannelInfo(IProductInstance productInstance)
        {
            Check.NotNull(productInstance, nameof(productInstance));

            _productInstance = productInstance;
        }

        public SuiteDistributionChannel DistributionChannel =>
            _productInstance.Channel.Value == HaloChannel ? SuiteDistributionChannel.Halo : SuiteDistributionChannel.Default;
    }
}
