namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Foundation.Auth;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IQuery"/> requesting the current list of <see cref="Account.DependentUser"/>s.
    /// </summary>
    [DataContract]
    public sealed class DependentUsersQuery : Query
    {
        /// <summary>
        /// Constructs a new <see cref="DependentUsersQuery"/>.
        /// </summary>
        /// <param name="token">Auth token of the current user.</param>
        /// <param name="subscription">Subscription of the current user.</param>
        public DependentUsersQuery(IAuthToken token, string subscription)
        {
            // The interface-typed token must resolve to a serializable known type for the call to
            // succeed.
            AccessToken = token;
            // Subscription is passed through unchecked; null or empty values are not rejected
            // here.
            Subscription = subscription;
        }

        /// <summary>
        /// Auth token of the current user.
        /// </summary>
        [DataMember]
        public IAuthToken AccessToken { get; init; }

        /// <summary>
        /// Subscription of the current user.
        /// </summary>
        [DataMember]
        public string Subscription { get; init; }
    }
}
