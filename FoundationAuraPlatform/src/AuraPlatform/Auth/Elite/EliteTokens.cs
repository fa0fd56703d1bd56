/*
 * Mutable holder for three token strings, EliteToken, JWT and JWTRefresh, with plain get and set
 * accessors and no validation.
 */
namespace Foundation.AuraPlatform.Auth.Elite;

/// <summary>
/// Holds the Elite platform tokens obtained during authentication.
/// </summary>
public class EliteTokens
{
    private string _eliteToken;
    private string _jwt;
    private string _jwtRefresh;

    /// <summary>
    /// Each field starts as string.Empty, so a getter read before any set returns empty text, not
    /// null.
    /// </summary>
    public EliteTokens()
    {
        _eliteToken   = string.Empty;
        _jwt          = string.Empty;
        _jwtRefresh   = string.Empty;
    }

    public string EliteToken
    {
        get => _eliteToken;
        set => _eliteToken = value;
    }

    public string JWT
    {
        get => _jwt;
        set => _jwt = value;
    }

    public string JWTRefresh
    {
        get => _jwtRefresh;
        set => _jwtRefresh = value;
    }
}
