using System.Threading.Tasks;
using Foundation.Rpc;
using System.Net.Http;
using System.Security;

namespace Foundation.Auth
{ 
    public interface IBillingApi
    {
        /// <summary>
        /// Return the list of subscriptions that apply to the given access token.
        /// </summary>
        Task<ISubscription[]> SubscriptionListAsync(IAuthToken accessToken);


        /// <summary>
        /// Needs both the access token and a subscription, typically one returned by
        /// SubscriptionListAsync.
        /// </summary>
        Task<IPlan> GetPlanAsync(IAuthToken accessToken, ISubscription subscription);

        /// <summary>
        /// Retrieves a list of dependent subscriptions for the given parent.
        /// </summary>
        /// <param name="parentUserId">identifier for the parent user (uid)</param>
        Task<ISubscription[]> DependentListAsync(IAuthToken accessToken, string parentUserId, string subscription);
    }

}
