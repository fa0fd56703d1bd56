using Foundation.Sdk;

namespace Suite.Common
{
    /// <summary>
    /// Left unsealed so the product instance can inherit it. The canonical name is constant, which
    /// keeps data folder names stable.
    /// </summary>
    public class SuiteStaticProductInfo : IStaticProductInfo
    {
        #region Implementation of IStaticProductInfo

        /// <summary>
        ///     Gets the name of the product.
        /// </summary>
        /// <value>The name of the product.</value>
        public string PrimaryCanonicalName => "Suite";

        /// <summary>
        ///     Gets the carrier the product is known by at the partner VPN backend; no part names
        ///     another, so it is the canonical name in lower case.
        /// </summary>
        public string PartnerApiCarrierID => "suite";

        #endregion
    }
}
