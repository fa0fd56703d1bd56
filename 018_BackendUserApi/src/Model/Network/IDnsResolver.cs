using System.Threading.Tasks;

// ReSharper disable ArrangeNamespaceBody

namespace Backend.UserApi.Model.Network
{
    /// <summary>
    /// Turns a host name into addresses so backend URLs can be pinned to an IP.
    /// </summary>
    public interface IDnsResolver
    {
        /// <summary>
        /// Resolve DNS address (https://sub.domain.tld/post) to IP address.
        /// </summary>
        Task<HostEntry> ResolveAsync(string hostNameOrAddress, bool noCache = false, int? timeout = default);

        /// <summary>
        /// Resolve DNS address (https://sub.domain.tld/post) to IP address.
        /// </summary>
        HostEntry Resolve(string hostNameOrAddress, bool noCache = false, int? timeout = default);

        /// <summary>
        /// Reads only the cache and does no lookup, so it works with no network.
        /// </summary>
        HostEntry FromCache(string hostNameOrAddress);

        /// <summary>
        /// Updates cache.
        /// </summary>
        void UpdateCache();
    }
}
