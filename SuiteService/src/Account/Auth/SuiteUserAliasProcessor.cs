using System;
using Foundation.Annotations;
using Suite.Common;

namespace Suite.Service.Account.Auth
{
    /// <summary>
    /// Reads and writes user aliases of the form "environment:user"; an alias without an
    /// environment belongs to the default one.
    /// </summary>
    internal sealed class SuiteUserAliasProcessor : ISuiteUserAliasProcessor
    {
        private const char Separator = ':';

        public string ExtractEnvironment(ref string userAlias)
        {
            Check.NotNull(userAlias, nameof(userAlias));

            // The same split as at sign-in: empty parts are dropped, so ":user" has no environment.
            var aliasParts = userAlias.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries);

            if (aliasParts.Length > 1)
            {
                userAlias = aliasParts[1];

                return aliasParts[0];
            }

            return SuiteEnvironment.Default.Name;
        }

        public string GetFullUserAlias(string environment, string userAlias)
        {
            Check.NotNull(userAlias, nameof(userAlias));

            return string.IsNullOrEmpty(environment) || environment == SuiteEnvironment.Default.Name
                ? userAlias
                : environment + Separator + userAlias;
        }
    }
}
