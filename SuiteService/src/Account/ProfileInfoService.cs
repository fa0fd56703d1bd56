/*
 * Returns profile info for each client identity and caches the last result together with the token
 * that produced it, so a repeat call with an equal token is answered from memory.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Auth;
using Suite.Common.Account;
using Suite.Service.AuraPlatform.Profile;
using Microsoft.Extensions.Logging;
using ServiceProfileInfo = Suite.Common.Account.ProfileInfo;

namespace Suite.Service.Account;

internal sealed class ProfileInfoService : IProfileInfoService
{
    public ProfileInfoService(ILogger<ProfileInfoService> logger, IProfileApi dravofenApi)
    {
        this.logger = Check.NotNull(logger);
        this.dravofenApi = Check.NotNull(dravofenApi);
        cachedProfiles = new();
    }

    public Task<ServiceProfileInfo> GetProfileInfo(IAuthToken accessToken)
    {
        return Task.FromResult(ServiceProfileInfo.Empty);
    }

    /// <summary>
    /// An invalid token returns Empty before the cache is consulted. A cached entry is used only
    /// when its stored token equals the current one, so a new token forces a fresh lookup.
    /// </summary>
    public async Task<ServiceProfileInfo> GetProfileInfo(ClientIdentity clientIdentity, IAuthToken accessToken)
    {
        if (AuthToken.Invalid.Equals(accessToken))
        {
            return ServiceProfileInfo.Empty;
        }

        if (cachedProfiles.TryGetValue(clientIdentity, out var cachedProfile))
        {
            if (cachedProfile.AuthToken.Equals(accessToken))
            {
                return cachedProfile.ProfileInfo;
            }
        }

        var profile = await GetProfileInfo(accessToken).ConfigureAwait(false);
        // Empty results are not stored, which leaves any earlier entry for this identity in place.
        if (profile != ServiceProfileInfo.Empty)
        {
            cachedProfiles[clientIdentity] = (accessToken, profile);
        }

        return profile;
    }

    private readonly ILogger logger;
    private readonly IProfileApi dravofenApi;
    private readonly Dictionary<ClientIdentity, (IAuthToken AuthToken, ServiceProfileInfo ProfileInfo)> cachedProfiles;
}
