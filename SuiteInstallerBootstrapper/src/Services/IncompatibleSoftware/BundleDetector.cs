/*
 * Base for detectors that recognize an installed bundle by matching its BundleUpgradeCode property
 * against a subclass-supplied code, reporting the product's own DisplayName when present and the
 * subclass default otherwise.
 */
using Foundation.Common.Products;
using System;

namespace Suite.Installer.Bootstrapper.Services.IncompatibleSoftware
{
    internal abstract class BundleDetector : ISoftwareDetector
    {
        protected abstract Guid UpgradeCode { get; }
        protected abstract string DisplayName { get; }

        public bool TryDetectSoftware(Product product, out SoftwareInfo softwareInfo)
        {
            if (product.Properties.TryGetValue("BundleUpgradeCode", out var value))
            {
                // The property may hold one code or an array of them; a single value is wrapped in
                // a one-element array so both go through the same loop.
                var guids = value as string[] ?? new[] { value.ToString() };
                foreach (var guidString in guids)
                {
                    var guid = new Guid(guidString);
                    if (guid == UpgradeCode)
                    {
                        var name = product.Properties.TryGetValue("DisplayName", out value)
                            ? value.ToString()
                            : DisplayName;
                        softwareInfo = new SoftwareInfo(guid, name);
                        return true;
                    }
                }
            }

            softwareInfo = default;

            return false;
        }
    }
}
