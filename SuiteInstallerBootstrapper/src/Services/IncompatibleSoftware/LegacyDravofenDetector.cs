/*
 * Recognizes the legacy product by its KeyName rather than by a bundle property: a product matches
 * when its key name begins with the legacy code's GUID text.
 */
using Foundation.Common.Products;
using Suite.Identity;
using System;

namespace Suite.Installer.Bootstrapper.Services.IncompatibleSoftware
{
    internal sealed class LegacyDravofenDetector : ISoftwareDetector
    {
        private static readonly Guid _guid = Defs.LegacyDravofenCode;
        /// <summary>
        /// Guid.ToString() gives the lowercase hyphenated form, so the case-insensitive comparison
        /// below also accepts key names written in uppercase.
        /// </summary>
        private static readonly string _guidString = _guid.ToString();

        public static Guid Guid => _guid;

        public bool TryDetectSoftware(Product product, out SoftwareInfo softwareInfo)
        {
            if (product.KeyName.StartsWith(_guidString, StringComparison.OrdinalIgnoreCase))
            {
                var name = product.Properties.TryGetValue("DisplayName", out var value)
                    ? value.ToString()
                    : "Identity Guard";

                softwareInfo = new SoftwareInfo(_guid, name);
                return true;
            }

            softwareInfo = default;

            return false;
        }
    }
}
