using Foundation.Common;

namespace Suite.Common.Account
{
    /// <summary>
    /// <see cref="IAccountService"/> state changed data.
    /// </summary>
    public sealed class AuthStateChangedData
    {
        /// <summary>
        /// Gets auth state.
        /// </summary>
        public AuthState AuthState { get; }

        /// <summary>
        /// Gets reason.
        /// </summary>
        public Reason Reason { get; }

        /// <summary>
        /// Both values are stored as given and never change afterwards; the class is sealed and has
        /// no setters.
        /// </summary>
        public AuthStateChangedData(AuthState authState, Reason reason)
        {
            AuthState = authState;
            Reason = reason;
        }
    }
}
