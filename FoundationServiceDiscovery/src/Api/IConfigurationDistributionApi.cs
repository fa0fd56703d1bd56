/*
 * Declares the cancellable asynchronous contract for querying sections using service discovery
 * parameters and a query.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.ServiceDiscovery.Api
{
    public interface IConfigurationDistributionApi
    {
        Task<QuerySectionsResponse> QuerySectionsAsync(ServiceDiscoveryParameters parameters, ServiceDiscoveryQuery query, CancellationToken cancellationToken);
    }
}
