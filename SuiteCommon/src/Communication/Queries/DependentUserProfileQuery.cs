namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Foundation.Auth;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IQuery"/> requesting the current <see cref="Account.DependentUserProfile"/>.
    /// </summary>
    [DataContract]
    public sealed class DependentUserProfileQuery : Query
    {
        /// <summary>
        /// Constructs a new <see cref="DependentUserProfileQuery"/>.
        /// </summary>
        /// <param name="token">Auth token of the current user.</param>
        /// <param name="dependentUserId">Id of the dependent user.</param>
        public DependentUserProfileQuery(IAuthToken token, string dependentUserId)
        {
            // The token is a data member typed as an interface, so its concrete type must be known
            // to the serializer on both sides.
            AccessToken = token;
            // Neither argument is checked, so null or empty ids reach the service unchanged.
            DependentUserId = dependentUserId;
        }

        /// <summary>
        /// Auth token of the current user.
        /// </summary>
        [DataMember]
        public IAuthToken AccessToken { get; init; }

        /// <summary>
        /// Id of the dependent user.
        /// </summary>
        [DataMember]
        public string DependentUserId { get; init; }
    }
}
