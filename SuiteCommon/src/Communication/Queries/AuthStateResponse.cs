namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;
    using Account;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IResponse"/> from an <see cref="AuthStateQuery"/>.
    /// </summary>
    [DataContract]
    public sealed class AuthStateResponse : Response
    {
        /// <summary>
        /// Constructs a new <see cref="AuthStateResponse"/>.
        /// </summary>
        /// <param name="authState">Current <see cref="Account.AuthState"/> for the current user.</param>
        public AuthStateResponse(AuthState authState)
        {
            // AuthState is stored unchanged; null handling is left to the receiver.
            AuthState = authState;
        }

        /// <summary>
        /// Current <see cref="Account.AuthState"/> for the current user.
        /// </summary>
        [DataMember]
        public AuthState AuthState { get; init; }
    }
}
