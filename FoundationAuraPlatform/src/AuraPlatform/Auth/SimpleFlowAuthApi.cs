/*
 * AuthApi subclass that hands its three dependencies straight to the base constructor and
 * overrides only sign-in.
 */
using System;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;

namespace Foundation.AuraPlatform.Auth
{
    using Foundation.Auth;

    internal sealed class SimpleFlowAuthApi : AuthApi
    {
        public SimpleFlowAuthApi(IAuraPlatformHttpMessageHandlerFactory httpMessageHandlerFactory,
                                 IAuthApiKeyProvider apiKeyProvider,
                                 IAuthApiUrlsSource urlsSource)
            : base(httpMessageHandlerFactory, apiKeyProvider, urlsSource)
        {
        }

        /// <summary>
        /// Ignores userAlias and password and makes no HTTP call. It returns a new, default
        /// AccountInfo produced on a thread-pool task.
        /// </summary>
        public async override Task<IAccountInfo> SignInAsync(string userAlias, SecureString password) => await Task.Run(() => new AccountInfo()).ConfigureAwait(false);
    }
}
