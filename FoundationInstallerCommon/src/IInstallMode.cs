/*
 * Reports whether the installer runs in install mode, and whether the run is a major upgrade.
 */
using System.Diagnostics.CodeAnalysis;

namespace Foundation.Installer.Common
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public interface IInstallMode
    {
        bool IsInstallMode { get; }

        bool IsMajorUpgrade { get; }
    }
}
