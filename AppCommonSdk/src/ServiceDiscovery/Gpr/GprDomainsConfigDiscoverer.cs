using Foundation.ServiceDiscovery;
using Foundation.ServiceDiscovery.Configuration;

namespace App.Common.Sdk.ServiceDiscovery.Gpr
{
    /// <summary>
    /// A service configuration discoverer which discovers the GPR backend domains configuration.
    /// </summary>
    internal sealed class GprDomainsConfigDiscoverer : ServiceConfigurationDiscoverer<GprDomainsConfig>
    {
		#region ServiceConfigurationDiscoverer members
		/// <summary>
		/// Gets the default <see cref="GprDomainsConfig"/> value.
		/// </summary>
		public override GprDomainsConfig DefaultConfiguration => GprDomainsConfig.Default;

        /// <summary>
        /// Get the <see cref="SectionKeys.Gpr"/> instance.
        /// </summary>
        protected override SectionKey SectionKey => SectionKeys.Gpr;
		#endregion


		#region Constructors
		/// <summary>
		/// Initializes new instance of <see cref="GprDomainsConfigDiscoverer"/>.
		/// </summary>
		/// <param name="configurationDiscoverer">The configuration discoverer to discover configuration from.</param>
		/// <exception cref="ArgumentNullException"><paramref name="configurationDiscoverer"/> is <c>null</c>.</exception>
		public GprDomainsConfigDiscoverer(IConfigurationDiscoverer configurationDiscoverer) : base(configurationDiscoverer)
		{ }
        #endregion
    }
}
