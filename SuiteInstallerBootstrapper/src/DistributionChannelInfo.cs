/*
 * Answers whether the product instance's distribution-channel tag equals the string "2", using an
 * IProductInstance that the constructor requires to be non-null.
 */
using Foundation.Annotations;
using Foundation.Installer.Common;

namespace Suite.Installer.Bootstrapper
{
    /// <summary>
    /// This type provides information about the current distribution channel.
    /// </summary>
    internal sealed class DistributionChannelInfo
    {
        private readonly IProductInstance _productInstance;

        public DistributionChannelInfo([NotNull] IProductInstance productInstance)
        {
            Check.NotNull(productInstance, nameof(productInstance));

            _productInstance = productInstance;
        }

        /// <summary>
        /// Tag is read on every access rather than stored, so the answer follows the tag's current
        /// value.
        /// </summary>
        public bool IsHalo => _productInstance.Tag == V2;

        private const string V2 = "2";
    }
}
