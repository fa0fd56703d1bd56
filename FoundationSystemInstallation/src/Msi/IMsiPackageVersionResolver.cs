namespace Foundation.SystemInstallation.Msi
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Reads the installed version of a detected MSI package.
    /// </summary>
    public interface IMsiPackageVersionResolver
    {
        /// <summary>
        /// Returns false when the version cannot be read or its products disagree on it.
        /// </summary>
        bool TryGetVersion(MsiPackage package, [MaybeNullWhen(false)] out Version version);
    }
}
