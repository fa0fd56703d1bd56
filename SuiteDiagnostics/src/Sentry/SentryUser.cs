/*
 * Supplies the user identity for Sentry error reports by forwarding the user id and email from the
 * injected user info provider on each read, so every read returns the provider's current values.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.ErrorTracking;
using Foundation.ErrorTracking.Sentry;

namespace Suite.Diagnostics.Sentry
{
    [SuppressMessage(RuleCategories.AsynchronousUsageRules, "VSTHRD200:Async method name must end with 'Async'", Justification = "Required interface implementation")]
    [Export(typeof(ISentryUser))]
    internal class SentryUser : ISentryUser
    {
        private readonly IUserInfoProvider _userInfoProvider;

        [ImportingConstructor]
        public SentryUser(IUserInfoProvider userInfoProvider)
        {
            Check.NotNull(userInfoProvider, nameof(userInfoProvider));

            _userInfoProvider = userInfoProvider;
        }

        public string UserId => _userInfoProvider.UserId;

        public string Email => _userInfoProvider.UserEmail;
    }
}
