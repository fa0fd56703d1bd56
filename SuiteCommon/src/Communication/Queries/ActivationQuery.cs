namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IQuery"/> requesting the current <see cref="Account.ActivationState"/>.
    /// </summary>
    [DataContract]
    public sealed class ActivationQuery : Query
    {
        /// <summary>
        /// Constructs a new <see cref="ActivationQuery"/>.
        /// </summary>
        /// <param name="email">The email address being used to activate SecureAnywhere.</param>
        /// <param name="password">The password for the account being being used to activate SecureAnywhere.</param>
        public ActivationQuery(string email, string password = null)
        {
            // Email is stored as given; no null or format check is done here.
            Email = email;
            // Password defaults to null, so a query can be sent with only an email.
            Password = password;
        }

        /// <summary>
        /// Email of the account being used to activate SecureAnywhere.
        /// </summary>
        [DataMember]
        public string Email { get; init; }

        /// <summary>
        /// Password of the account being used to activate SecureAnywhere.
        /// </summary>
        [DataMember]
        public string Password { get; init; }
    }
}
