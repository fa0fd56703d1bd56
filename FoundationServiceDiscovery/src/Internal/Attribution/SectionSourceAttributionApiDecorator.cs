/*
 * Wraps the web configuration distribution API. It tags every section in each query response as
 * coming from the web API, then returns the same response object. The tags are written into the
 * sections in place, and the response is not copied.
 */
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.ServiceDiscovery.Internal.Attribution
{
    internal sealed class SectionSourceAttributionApiDecorator : Foundation.ServiceDiscovery.Internal.Web.IConfigurationDistributionApi
    {
        private readonly Foundation.ServiceDiscovery.Internal.Web.IConfigurationDistributionApi apiDecorator;

        public SectionSourceAttributionApiDecorator(
            Foundation.ServiceDiscovery.Internal.Web.IConfigurationDistributionApi configurationDistributionApi)
        {
            Check.NotNull(configurationDistributionApi, nameof(configurationDistributionApi));
            this.apiDecorator = configurationDistributionApi;
        }

        public async Task<QuerySectionsResponse> QuerySectionsAsync(ServiceDiscoveryParameters parameters, Foundation.ServiceDiscovery.Internal.Web.ServiceDiscoveryQuery query, CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) resumes on any thread, so nothing after the await depends on
            // the caller's synchronization context.
            var response = await this.apiDecorator.QuerySectionsAsync(parameters, query, cancellationToken).ConfigureAwait(false);
            foreach (var section in response.Sections)
            {
                // Every returned section, whatever its content, is tagged with the
                // WebConfigurationDistributionApi type name as its source.
                section.CustomData.SetSource(nameof(Internal.Web.WebConfigurationDistributionApi));
            }

            return response;
        }
    }
}
