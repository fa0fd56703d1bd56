using System.Runtime.Serialization;

namespace Suite.Common.Account
{
    /// <summary>
    /// Represents additional (dependent) user profile data.
    /// </summary>
    [DataContract]
    public sealed record DependentUserProfile
    {
        /// <summary>
        /// Gets an empty dependent user profile object.
        /// </summary>
        public static readonly DependentUserProfile Empty = new();
        /// <summary>
        /// Gets the user id.
        /// </summary>
        [DataMember]
        public string UserId
        {
            // DataContractSerializer skips constructors and initializers, so a member missing from
            // the payload comes back null, not string.Empty.
            get;
            init;
        } = string.Empty;
        /// <summary>
        /// Gets the parent user id.
        /// </summary>
        [DataMember]
        public string ParentUserId
        {
            // An empty value is what Empty carries, so it reads as "no parent" when compared
            // against Empty.
            get;
            init;
        } = string.Empty;
        /// <summary>
        /// Gets the email associated with the user id.
        /// </summary>
        [DataMember]
        public string Email
        {
            get;
            init;
        } = string.Empty;
        /// <summary>
        /// Gets the profile status.
        /// </summary>
        [DataMember]
        public string State
        {
            get;
            init;
        } = string.Empty;
    }
}
