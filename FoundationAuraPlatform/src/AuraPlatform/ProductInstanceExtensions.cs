using Foundation.Annotations;
using Foundation.Sdk;

namespace Foundation.AuraPlatform
{
    internal static class ProductInstanceExtensions
    {
        /// <summary>
        /// The product the platform is told the call comes from: the product's name.
        /// </summary>
        public static string GetProduct([NotNull] this IProductInstance productInstance)
        {
            Check.NotNull(productInstance, nameof(productInstance));

            return productInstance.ProductName;
        }
    }
}
