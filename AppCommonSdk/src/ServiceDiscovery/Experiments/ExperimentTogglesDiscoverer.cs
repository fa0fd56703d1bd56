using Foundation.ServiceDiscovery;
using Foundation.ServiceDiscovery.Configuration;

namespace App.Common.Sdk.ServiceDiscovery.Experiments
{
	/// <summary>
	/// A service discoverer for <see cref="ExperimentsToggles"/> discovery from some configuration source.
	/// </summary>
	internal sealed class ExperimentTogglesDiscoverer : ServiceConfigurationDiscoverer<ExperimentsToggles>
    {
        #region Constructors
        /// <summary>
        /// Initializes new instance of <see cref="ExperimentTogglesDiscoverer"/>.
        /// </summary>
        /// <param name="configurationDiscoverer">The configuration discoverer to discover configuration from.</param>
        /// <exception cref="ArgumentNullException"><paramref name="configurationDiscoverer"/> is <c>null</c>.</exception>
        public ExperimentTogglesDiscoverer(IConfigurationDiscoverer configurationDiscoverer) : base(configurationDiscoverer)
        { }
        #endregion


        #region ServiceConfigurationDiscoverer members
        /// <summary>
        /// Gets the default configuration value. Shouldn't be <c>null</c>.
        /// </summary>
        public override ExperimentsToggles DefaultConfiguration => new();

        /// <summary>
        /// Gets the section key that is used to get the correct configuration.
        /// </summary>
        protected override SectionKey SectionKey => SectionKeys.Experiments;
        #endregion
    }
}
