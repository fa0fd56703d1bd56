using Foundation.Annotations;
using Foundation.Common.Data;

namespace Foundation.Backend.Elite
{
    /// <summary>
    /// Keeps the account backend's token in the value under TokenValueId, or in memory when the
    /// catalog has no such value.
    /// </summary>
    internal sealed class ApiClientAuthorizationTokenCache : IApiClientAuthorizationTokenCache
    {
        public const string TokenValueId = "UnifiedApi.AuthorizationToken";

        public ApiClientAuthorizationTokenCache([NotNull] IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

            AuthorizationToken = valueProviderCatalog.TryGet<string>(TokenValueId, out var provider) && provider.TryGetValuable(out var valuable)
                ? valuable
                : Valuable.Create<string>(null);
        }

        public IValuable<string> AuthorizationToken { get; }

        public void Reset()
        {
            AuthorizationToken.Value = null;
        }
    }
}
