namespace Foundation.AuraPlatform.Billing;

using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.AuraPlatform.Auth.Dto;
using Foundation.AuraPlatform.Billing.Dto;
using Foundation.Auth;
using Foundation.Common.Web;

/// <summary>
/// The billing service's client. Every call carries the user's access token in X-Auth-Token; a
/// refused token becomes a <see cref="SessionTokensException"/>, like the sign-in calls.
/// </summary>
internal sealed class BillingApi : AuraApiBase, IBillingApi
{
    private readonly IBillingApiUrlsSource _urlsSource;
    private readonly IAuthTokenDetailsProvider _tokenDetailsProvider;

    public BillingApi(IAuraPlatformHttpMessageHandlerFactory httpMessageHandlerFactory,
                      IBillingApiUrlsSource urlsSource,
                      IAuthTokenDetailsProvider tokenDetailsProvider)
        : base(httpMessageHandlerFactory)
    {
        _urlsSource = Check.NotNull(urlsSource, nameof(urlsSource));
        _tokenDetailsProvider = Check.NotNull(tokenDetailsProvider, nameof(tokenDetailsProvider));
    }

    public async Task<ISubscription[]> SubscriptionListAsync(IAuthToken accessToken)
    {
        Check.NotNull(accessToken, nameof(accessToken));

        var uri = await _urlsSource.GetSubscriptionListUrlAsync().ConfigureAwait(false);
        // The body names the user by the id read from the access token, not by anything the caller
        // passes.
        var request = new SubscriptionRequest(_tokenDetailsProvider.GetUserId(accessToken));

        return ToSubscriptions(await SendAsync<SubscriptionResponse[]>(uri, accessToken, request).ConfigureAwait(false));
    }

    public async Task<IPlan> GetPlanAsync(IAuthToken accessToken, ISubscription subscription)
    {
        Check.NotNull(accessToken, nameof(accessToken));
        // Only a Subscription built here carries Category and PlanCode. Any other ISubscription
        // makes OfType throw.
        var billingSubscription = Check.OfType<ISubscription, Subscription>(subscription, nameof(subscription));

        var uri = await _urlsSource.GetPlanUrlAsync().ConfigureAwait(false);
        var request = new PlanRequest(billingSubscription.Category, billingSubscription.PlanCode);
        var response = await SendAsync<PlanResponse>(uri, accessToken, request).ConfigureAwait(false);

        return new Plan(response.Title);
    }

    /// <summary>
    /// Unlike the other calls, the user id comes from the caller and is not checked, nor is the
    /// subscription.
    /// </summary>
    public async Task<ISubscription[]> DependentListAsync(IAuthToken accessToken, string parentUserId, string subscription)
    {
        Check.NotNull(accessToken, nameof(accessToken));

        var uri = await _urlsSource.GetDependentListUrlAsync().ConfigureAwait(false);
        var request = new DependentListRequest(parentUserId, subscription);

        return ToSubscriptions(await SendAsync<SubscriptionResponse[]>(uri, accessToken, request).ConfigureAwait(false));
    }

    private static ISubscription[] ToSubscriptions(SubscriptionResponse[] responses)
    {
        // An empty array gives an empty result. A null array never reaches here, because SendAsync
        // throws on it.
        return responses.Select(x => (ISubscription)new Subscription
        {
            UserId = x.UserId,
            Name = x.Name,
            Category = x.Category,
            PlanCode = x.PlanCode,
            Status = x.Status,
            TermStart = x.TermStart,
            TermEnd = x.TermEnd,
            TermRenews = x.TermRenews,
        }).ToArray();
    }

    /// <summary>
    /// Every billing call is a POST with a JSON body and the token in X-Auth-Token.
    /// </summary>
    private async Task<T> SendAsync<T>(Uri uri, IAuthToken accessToken, object request)
    {
        using var requestMessage = new HttpRequestMessageBuilder(HttpMethod.Post, uri)
                                   .WithAuthorizationHeader("X-Auth-Token", accessToken.ToString())
                                   .WithJsonContent(request)
                                   .Build();
        // Only a 401 becomes a SessionTokensException. Every other failure leaves here unchanged.
        try
        {
            // A null body, such as a literal JSON null, counts as a failed call, not an empty
            // result.
            return await SendRequestResultAsJsonObjectAsync<T>(requestMessage).ConfigureAwait(false)
                   ?? throw new AuraApiException("Unknown response.");
        }
        catch (AuraApiResponseException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized)
        {
            throw new SessionTokensException(ex.Message);
        }
    }
}
