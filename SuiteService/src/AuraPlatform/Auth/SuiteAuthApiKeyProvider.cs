/*
 * Supplies the auth API key: a value set under the AuthApiKey quirk wins, and otherwise the key is
 * looked up in a static table by the current environment's name. The result is wrapped in an
 * already-completed task, so reading ApiKey does no asynchronous work. Because ApiKey is an
 * expression-bodied property, the quirk and, when needed, the environment are read again on every
 * access instead of being cached.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.AuraPlatform.Auth;
using Foundation.Common.Debugging;
using Suite.Common;
using static Foundation.Annotations.Check;

namespace Suite.Service.AuraPlatform.Auth {
    internal sealed class SuiteAuthApiKeyProvider : IAuthApiKeyProvider {
        /* - Private static data - */

        private static readonly Dictionary<string, string> ApiKeysLookup =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                [SuiteEnvironment.Test.Name] = "DEVELOPMENT_API_KEY_PLACEHOLDER",
                [SuiteEnvironment.Default.Name] = "PRODUCTION_API_KEY_PLACEHOLDER"
            };

        /* - Private Instance Data - */

        private readonly ISuiteEnvironmentProvider _environmentProvider;

        /* - Constructor(s) - */

        public SuiteAuthApiKeyProvider(ISuiteEnvironmentProvider environmentProvider) {
            // The provider is checked up front because GetDefaultApiKey dereferences it on every
            // fallback lookup.
            NotNull(environmentProvider, nameof(environmentProvider));
            _environmentProvider = environmentProvider;
        }

        /* - Public properties - */

        public Task<string> ApiKey => GetApiKeyAsync();

        /* - internal/private methods - */

        private Task<string> GetApiKeyAsync() {
            // Only a null quirk Value falls through to the per-environment default; the ??
            // operator does not treat an empty string as missing.
            return Task.FromResult(
                Quirks.Instance
                    .Get<string>(QuirkNames.AuthApiKey)
                    .Value ?? GetDefaultApiKey()
            );
        }

        private string GetDefaultApiKey() {
            var environment = _environmentProvider.Environment;
            // An environment name missing from the lookup throws KeyNotFoundException; matching
            // ignores case, so "default" and "Default" find the same key.
            return ApiKeysLookup[environment.Name];
        }
    }
}
