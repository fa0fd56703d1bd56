/*
 * Implements the auth API by forwarding every call unchanged to the SimpleFlowAuthApi chosen by
 * ResolveAuthApi, so callers depend only on IAuthApi. The feature manager is stored alongside that
 * service. The one call that reshapes its input is the refresh-token overload of
 * RefreshTokensAsync, which builds a SessionTokens value and reuses the other overload's path.
 */
using System.Security;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Sdk.Features;

namespace Foundation.AuraPlatform.Auth;

internal sealed class AuthApiDecorator : IAuthApi
{
    private readonly SimpleFlowAuthApi _simpleFlowAuthService;
    private readonly IFeatureManager _featureManager;

    public AuthApiDecorator(SimpleFlowAuthApi simpleFlowAuthService, IFeatureManager featureManager)
    {
        _simpleFlowAuthService = Check.NotNull(simpleFlowAuthService, nameof(simpleFlowAuthService));
        _featureManager = Check.NotNull(featureManager, nameof(featureManager));
    }

    /// <summary>
    /// Single point through which each public method obtains its target; it returns the injected
    /// simple-flow service on every call.
    /// </summary>
    private IAuthApi ResolveAuthApi()
    {
        return _simpleFlowAuthService;
    }
    
    public Task<IAccountInfo> SignInAsync(string userAlias, SecureString password)
    {
        return ResolveAuthApi().SignInAsync(userAlias, password);
    }

    public Task SignOutAsync(IAuthToken refreshToken)
    {
        return ResolveAuthApi().SignOutAsync(refreshToken);
    }

    public Task<IAccountInfo> RefreshTokensAsync(IAuthToken refreshToken)
    {
        // Copies SessionTokens.Invalid with only RefreshToken replaced, so the delegate receives
        // its SessionTokens overload and every other field keeps the Invalid value.
        return ResolveAuthApi().RefreshTokensAsync(SessionTokens.Invalid with { RefreshToken = refreshToken });
    }

    public Task<IDependentUser[]> DependentListAsync(IAuthToken accessToken, string parentUserId, string subscription)
    {
        return ResolveAuthApi().DependentListAsync(accessToken, parentUserId, subscription);
    }

    public Task<SessionTokens> DependentMasqueradeAsync(IAuthToken accessToken, string parentUserId,
        string dependentUserId)
    {
        return ResolveAuthApi().DependentMasqueradeAsync(accessToken, parentUserId, dependentUserId);
    }

    public Task<IFamilyMember[]> FamilyMemberListAsync(IAuthToken accessToken, string parentUserId)
    {
        return ResolveAuthApi().FamilyMemberListAsync(accessToken, parentUserId);
    }

    public Task<SessionTokens> FamilyMasqueradeAsync(IAuthToken accessToken, string parentUserId, string memberId)
    {
        return ResolveAuthApi().FamilyMasqueradeAsync(accessToken, parentUserId, memberId);
    }

    public Task<IAccountInfo> ConfirmEmailAsync(string userAlias)
    {
        return ResolveAuthApi().ConfirmEmailAsync(userAlias);
    }

    public Task<IAccountInfo> RefreshTokensAsync(SessionTokens sessionTokens)
    {
        return ResolveAuthApi().RefreshTokensAsync(sessionTokens);
    }
}
