/*
 * Lists a signed-in user's dependents, reads a dependent's profile, and obtains session tokens
 * that act as a dependent. Each operation first tries the auth API's family-member calls and falls
 * back to its dependent calls when NotFamilyMemberException is thrown. The returned bool is true
 * when the family path answered, and false on the fallback path or on a handled failure. All three
 * public methods take the parent's user id from the access token through the token details
 * provider. The profile lookup reuses MasqueradeAsync and passes the masqueraded access token to
 * dravofenApi, so the profile is read as the dependent.
 */
namespace Suite.Service.Account
{
	using System;
	using System.Globalization;
	using System.Linq;
	using System.Threading.Tasks;

	using Foundation;
	using Foundation.Annotations;
	using Foundation.Auth;
	using Foundation.AuraPlatform;
	using Suite.Common.Account;
	using Suite.Service.AuraPlatform.Profile;

	/// <summary>
	/// <see cref="IDependentUserService" /> default implementation
	/// </summary>
	internal sealed class DependentUserService : IDependentUserService
	{
		static readonly NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();
		readonly IAuthApi authApi;
		readonly IProfileApi dravofenApi;
		readonly IAuthTokenDetailsProvider tokenDetailsProvider;
		readonly IBillingApi billingApi;

		/// <summary>
		/// Initializes a new instance of the <see cref="DependentUserService" /> class
		/// </summary>
		/// <param name="authApi">Authentication API wrapper</param>
		/// <param name="dravofenApi">Identification API wrapper</param>
		/// <param name="tokenDetailsProvider">Token details wrapper</param>
		/// <param name="billingApi">Billing API wrapper</param>
		public DependentUserService(IAuthApi authApi, IProfileApi dravofenApi, IAuthTokenDetailsProvider tokenDetailsProvider, IBillingApi billingApi)
		{
			this.authApi = Check.NotNull(authApi, nameof(authApi));
			this.dravofenApi = Check.NotNull(dravofenApi, nameof(dravofenApi));
			this.tokenDetailsProvider = Check.NotNull(tokenDetailsProvider, nameof(tokenDetailsProvider));
			this.billingApi = Check.NotNull(billingApi, nameof(billingApi));
		}

		/// <inheritdoc cref="IDependentUserService" />
		public async Task<(DependentUser[], bool)> GetDependentUsersAsync(IAuthToken accessToken, string subscription)
		{
			// An invalid token returns before any API call, giving the same empty list and false
			// that a handled API failure gives below.
			if (AuthToken.Invalid.Equals(accessToken))
				return (Array.Empty<DependentUser>(), false);

			var parentUserId = this.tokenDetailsProvider.GetUserId(accessToken);
			try
			{
				var (users, isParent) = await this.GetDependentUsersCoreAsync(accessToken, parentUserId, subscription).ConfigureAwait(false);
				return (users, isParent);
			}
			catch (AuraApiException e)
			{
				// Only AuraApiException is logged and turned into the empty result; any other
				// exception reaches the caller.
				Log.Error(CultureInfo.InvariantCulture, $"{nameof(this.GetDependentUsersAsync)} Error: ", e);
			}
			return (Array.Empty<DependentUser>(), false);
		}

		/// <inheritdoc cref="IDependentUserService" />
		public async Task<(DependentUserProfile, bool)> GetDependentUserProfileAsync(IAuthToken accessToken, string dependentUserId)
		{
			if (AuthToken.Invalid.Equals(accessToken))
				return (DependentUserProfile.Empty, false);

			var parentUserId = this.tokenDetailsProvider.GetUserId(accessToken);
			try
			{
				// isParent reports which masquerade path succeeded, not whether the profile read
				// worked.
				var (masqueradedProfile, isParent) = await this.MasqueradeAsync(accessToken, dependentUserId).ConfigureAwait(false);
				var masqueradedAuth = masqueradedProfile.AccessToken;
				var dependentUserProfile = await this.dravofenApi.GetProfileAsync(masqueradedAuth).ConfigureAwait(false);
				// A null email or a missing address becomes an empty string, so the profile never
				// carries nulls for these two fields.
				var profile = new DependentUserProfile
				{
					UserId = dependentUserId,
					ParentUserId = parentUserId,
					Email = dependentUserProfile.Email ?? string.Empty,
					State = dependentUserProfile.Address?.State ?? string.Empty
				};
				return (profile, isParent);
			}
			catch (Exception e) when (e is AuraApiException or ProfileApiException)
			{
				// Either exception type, whether thrown by the masquerade or by the profile read,
				// yields DependentUserProfile.Empty and false.
				Log.Error(CultureInfo.InvariantCulture, $"{nameof(this.GetDependentUserProfileAsync)} Error:", e);
				return (DependentUserProfile.Empty, false);
			}
		}

		/// <inheritdoc cref="IDependentUserService" />
		public async Task<(SessionTokens, bool)> MasqueradeAsync(IAuthToken accessToken, string dependentUserId)
		{
			if (AuthToken.Invalid.Equals(accessToken))
				return (SessionTokens.Invalid, false);

			var parentUserId = this.tokenDetailsProvider.GetUserId(accessToken);

			try
			{
				// The family masquerade is tried first, and success is reported as true.
				var result = await this.authApi.FamilyMasqueradeAsync(accessToken, parentUserId, dependentUserId).ConfigureAwait(false);
				return (result, true);
			}
			catch (NotFamilyMemberException)
			{
				// Exceptions from this second call are not caught here and propagate to the
				// caller.
				var result = await this.authApi.DependentMasqueradeAsync(accessToken, parentUserId, dependentUserId).ConfigureAwait(false);
				return (result, false);
			}
		}

		async Task<(DependentUser[], bool)> GetDependentUsersCoreAsync(IAuthToken accessToken, string parentUserId, string subscription)
		{
			(DependentUser[], bool) result;
			try
			{
				IFamilyMember[] familyMembers = await this.authApi.FamilyMemberListAsync(accessToken, parentUserId).ConfigureAwait(false);
				// Only members whose Role is exactly "dependent" are kept, using a case-sensitive
				// ordinal comparison, and ParentUserId is set to the token's user id; for example,
				// roles "parent", "dependent", "dependent" yield two users.
				result = (familyMembers.Where(x => x.Role == "dependent").Select(x => new DependentUser
				{
					UserId = x.UserId,
					ParentUserId = parentUserId,
					FirstName = x.FirstName,
					LastName = x.LastName
				}).ToArray(), true);
			}
			catch (NotFamilyMemberException)
			{
				IDependentUser[] dependentUsers = await this.authApi.DependentListAsync(accessToken, parentUserId, subscription).ConfigureAwait(false);
				// On this path ParentUserId comes from each returned entry rather than the token,
				// no role filter applies, and subscription is used only here.
				result = (dependentUsers.Select(x => new DependentUser
				{
					UserId = x.UserId,
					ParentUserId = x.ParentUserId,
					FirstName = x.FirstName,
					LastName = x.LastName
				}).ToArray(), false);
			}
			return result;
		}
	}
}
