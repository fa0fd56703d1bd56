namespace Foundation.AuraPlatform.Auth;

/// <summary>
/// Gives the API key the sign-in service expects in the X-API-KEY header.
/// </summary>
public interface IAuthApiKeyProvider
{
    Task<string> ApiKey { get; }
}
