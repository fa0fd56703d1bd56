/*
 * Collects one service discovery request's API version and named string parameters, then turns
 * them into a ServiceDiscoveryParameters through GetParameters. The version starts at V1 until
 * SetApiVersion changes it.
 */
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common.Extensions;

namespace Foundation.ServiceDiscovery.Internal
{
    internal sealed class ServiceDiscoveryParametersBuilder : IServiceDiscoveryParametersBuilder
    {
        private readonly Dictionary<string, string> _parameters;
        private ServiceDiscoveryApiVersion _apiVersion;

        public ServiceDiscoveryParametersBuilder()
        {
            _apiVersion = ServiceDiscoveryApiVersion.V1;
            _parameters = new Dictionary<string, string>();
        }

        public void SetApiVersion(ServiceDiscoveryApiVersion apiVersion)
        {
            _apiVersion = apiVersion;
        }

        public void SetParameter([NotEmpty] string parameterName, [NotNull] string value)
        {
            Check.NotEmpty(parameterName, nameof(parameterName));
            Check.NotNull(value, nameof(value));

            // Indexer assignment rather than Add, so setting a name twice keeps the last value
            // instead of throwing.
            _parameters[parameterName] = value;
        }

        internal ServiceDiscoveryParameters GetParameters()
        {
            // The count is passed along with the dictionary when the read-only collection is
            // built.
            return new ServiceDiscoveryParameters(_apiVersion, _parameters.ToReadOnlyCollection(_parameters.Count));
        }
    }
}
