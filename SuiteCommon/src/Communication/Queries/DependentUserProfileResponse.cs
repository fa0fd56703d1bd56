namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;
    using Account;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IResponse"/> from an <see cref="DependentUserProfileQuery"/>.
    /// </summary>
    [DataContract]
    public sealed class DependentUserProfileResponse : Response
    {
        /// <summary>
        /// Constructs a new <see cref="DependentUserProfileResponse"/>.
        /// </summary>
        /// <param name="profile">User profile for the dependent user.</param>
        public DependentUserProfileResponse(DependentUserProfile profile)
        {
            // Profile is stored as given and may be null if the caller passes null.
            Profile = profile;
        }

        /// <summary>
        /// User profile for the dependent user.
        /// </summary>
        [DataMember]
        public DependentUserProfile Profile { get; init; }
    }
}
