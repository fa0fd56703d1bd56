/*
 * Describes one product instance by its names, version and extra identity data; Release holds
 * revision values too large for the MSI revision field.
 */
using System;

namespace Foundation.Installer.Common
{
    public interface IProductInstance
    {
        string DisplayName { get; }

        string CanonicalName { get; }

        string AlternativeCanonicalName { get; }

        Version Version { get; }

        /// <summary>
        /// MSI revision more than 0xFFFF
        /// </summary>
        int Release { get; }

        string Tag { get; }

        string DeviceHash { get; }

        string HelpLink { get; }
    }
}
