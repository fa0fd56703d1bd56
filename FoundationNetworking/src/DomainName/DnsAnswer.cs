using System.Net;
using Foundation.Annotations;

namespace Foundation.Networking.DomainName {
	/// <summary>
	///     Contains an IP address which is paired with the domain name.
	/// </summary>
	public sealed class DnsAnswer {
		#region Fields

		private readonly string domain;
		private readonly IPAddress address;

		#endregion

		/// <summary>
		///     Initializes a new instance of the <see cref="DnsAnswer" /> class.
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="address">The address.</param>
		public DnsAnswer([NotNull] string domain, [NotNull] IPAddress address) {
			Check.NotNull(domain, nameof(domain));
			Check.NotNull(address, nameof(address));
			this.domain = domain;
			this.address = address;
		}

		#region Public members

		#region Properties

		/// <summary>
		///     Gets the domain name.
		/// </summary>
		public string Domain => domain;

		/// <summary>
		///     Gets the IP address.
		/// </summary>
		public IPAddress Address => address;

		#endregion

		#endregion
	}
}
