/*
 * Extension helpers that look up network interfaces from an INetworkInterfaceCatalog by index, as
 * the current primary interface, or by predicate, and collect the addresses of interfaces that are
 * up. Each lookup takes the first catalog entry that passes its test. If the catalog yields
 * nothing, every Try method returns false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.NetworkInformation;
using Foundation;
using Foundation.Annotations;
using Foundation.Common.Networking;
using Foundation.Networking;

namespace Foundation.Networking
{
    /// <summary>
    ///     Provides helper methods for dealing with network interfaces
    /// </summary>
    public static class NetworkInterfaceCatalogExtensions
    {
        public static bool TryGetNetworkInterface(this INetworkInterfaceCatalog catalog,
            Foundation.Common.Networking.NetworkInterfaceIndex index, [NotNullWhen(true)] out NetworkInterface? networkInterface)
        {
            catalog.NotNull(nameof(catalog));

            // Only the first interface whose index matches is returned, and later duplicates are
            // ignored.
            networkInterface = catalog.GetAllNetworkInterfaces().FirstOrDefault(i => NetworkInterfaceExtensions.Match(i, index));
            return networkInterface != null;
        }

        public static bool HasPrimaryNetworkInterface(this INetworkInterfaceCatalog catalog)
        {
            // Uses the hardware-only variant, so a primary interface counts only if the lowest
            // interface in its stack is present, up and not loopback.
            return TryGetCurrentPrimaryNetworkInterface(catalog, out NetworkInterface _);
        }

        public static bool TryGetCurrentPrimaryNetworkInterface(this INetworkInterfaceCatalog catalog,
            [NotNullWhen(true)] out NetworkInterface? networkInterface)
        {
            return TryGetCurrentPrimaryNetworkInterface(catalog, true, out networkInterface);
        }

        public static bool TryGetCurrentPrimaryNetworkInterface(this INetworkInterfaceCatalog catalog, bool hardwareOnly,
            [NotNullWhen(true)] out NetworkInterface? networkInterface)
        {
            catalog.NotNull(nameof(catalog));

            // Cleared first so the out value is null on every false path, including the early
            // return below.
            networkInterface = null;

            if (!NetworkExtension.TryGetPrimaryNetworkInterfaceIndex(out var index))
            {
                return false;
            }

            if (hardwareOnly)
            {
                // The primary index is swapped for the lowest interface in its stack, so the
                // search below matches that interface rather than the one the primary index named.
                index = index.GetTheLowestInterfaceInStack();
            }

            networkInterface = catalog.GetAllNetworkInterfaces().FirstOrDefault(i =>
                NetworkInterfaceExtensions.Match(i, index) &&
                NetworkInterfaceExtensions.IsUp(i) && !NetworkInterfaceExtensions.IsLoopback(i));
            return networkInterface != null;
        }

        public static IEnumerable<UnicastIPAddressInformation> GetAllEnabledInterfaceIpAddresses(
            this INetworkInterfaceCatalog catalog)
        {
            catalog.NotNull(nameof(catalog));

            return catalog.GetAllNetworkInterfaces(i => NetworkInterfaceExtensions.IsUp(i))
                .SelectMany(i => NetworkInterfaceExtensions.GetIpAddresses(i));
        }

        public static IEnumerable<NetworkInterface> GetAllNetworkInterfaces(this INetworkInterfaceCatalog catalog,
            Predicate<NetworkInterface> match)
        {
            catalog.NotNull(nameof(catalog));
            match.NotNull(nameof(match));
            // The catalog is queried when this method runs, but the predicate is applied only as
            // the result is enumerated, once per interface on each enumeration.
            return catalog.GetAllNetworkInterfaces().Where(i => match(i));
        }
    }
}
