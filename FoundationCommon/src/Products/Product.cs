using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Common.Products
{
    /// <summary>
    /// A product registered as installed (an entry of the system's uninstall list).
    /// </summary>
    public sealed class Product
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Product"/> class.
        /// </summary>
        /// <param name="keyName">The name of the entry's registry key (often the product code).</param>
        /// <param name="properties">The values of the entry, by name.</param>
        public Product([NotNull] string keyName, [NotNull] IReadOnlyDictionary<string, object> properties)
        {
            Check.NotNull(keyName, nameof(keyName));
            Check.NotNull(properties, nameof(properties));

            KeyName = keyName;
            Properties = properties;
        }

        /// <summary>
        /// Gets the name of the entry's registry key.
        /// </summary>
        public string KeyName { get; }

        /// <summary>
        /// Gets the values of the entry (such as DisplayName or BundleUpgradeCode), by name.
        /// </summary>
        public IReadOnlyDictionary<string, object> Properties { get; }
    }
}
