using System.Collections.Generic;

namespace Foundation.Common.Products
{
    /// <summary>
    /// Lists the products installed on the machine.
    /// </summary>
    public interface IInstalledProductsProvider
    {
        /// <summary>
        /// Enumerates the installed products; each enumeration reads the list again.
        /// </summary>
        IEnumerable<Product> EnumerateInstalledProducts();
    }
}
