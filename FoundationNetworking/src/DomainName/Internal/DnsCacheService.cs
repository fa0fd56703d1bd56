using Foundation.Common.Networking;

namespace Foundation.Networking.DomainName.Internal {
	/// <summary>
	///     Implementation of <see cref="IDnsCacheService" /> which is based on <see cref="DnsCache" />.
	/// </summary>
	internal sealed class DnsCacheService : IDnsCacheService {
		#region IDnsCacheService implementations

		/// <inheritdoc />
		public void ClearCache() => DnsCache.Clear();

		#endregion
	}
}
