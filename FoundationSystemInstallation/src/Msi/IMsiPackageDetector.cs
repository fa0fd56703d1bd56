namespace Foundation.SystemInstallation.Msi
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Finds the installed MSI package of a product by its upgrade code.
    /// </summary>
    public interface IMsiPackageDetector
    {
        /// <summary>
        /// Returns false when no product of that upgrade code is installed.
        /// </summary>
        bool TryGetMsiPackage(Guid productId, [MaybeNullWhen(false)] out MsiPackage msiPackage);
    }
}
