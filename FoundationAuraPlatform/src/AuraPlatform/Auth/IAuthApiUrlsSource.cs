namespace Foundation.AuraPlatform.Auth;

/// <summary>
/// Gives the address of each call of the sign-in service; each is asked for per call, so a change
/// of configuration applies to the next one.
/// </summary>
public interface IAuthApiUrlsSource
{
    Task<Uri> GetSignInUrlAsync();

    Task<Uri> GetBeginSignInUrlAsync();

    Task<Uri> GetContinueSignInUrlAsync();

    Task<Uri> GetSignOutUrlAsync();

    Task<Uri> GetRefreshTokensUrlAsync();

    Task<Uri> GetDependentListUrlAsync();

    Task<Uri> GetDependentMasqueradeUrlAsync();

    Task<Uri> GetFamilyMemberListUrlAsync();

    Task<Uri> GetFamilyMasqueradeUrlAsync();
}
