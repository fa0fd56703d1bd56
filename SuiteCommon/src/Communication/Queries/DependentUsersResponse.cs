namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;
    using Account;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IResponse"/> from an <see cref="DependentUsersQuery"/>.
    /// </summary>
    [DataContract]
    public sealed class DependentUsersResponse : Response
    {
        /// <summary>
        /// Constructs a new <see cref="DependentUsersResponse"/>.
        /// </summary>
        /// <param name="users">All <see cref="DependentUser"/>s associated with the current account.</param>
        /// <param name="isFusion">A boolean value indicating if the account used to generate the users is a Fusion account.</param>
        public DependentUsersResponse(DependentUser[] users, bool isFusion)
        {
            // The array is stored by reference, not copied; an empty array and null are distinct
            // on the wire.
            Users = users;
            // IsFusion describes the account that produced the list, not any single user.
            IsFusion = isFusion;
        }

        /// <summary>
        /// All <see cref="DependentUser"/>s associated with the current account.
        /// </summary>
        [DataMember]
        public DependentUser[] Users { get; init; }

        /// <summary>
        /// A boolean value indicating if the account used to generate the users is a Fusion account.
        /// </summary>
        [DataMember]
        public bool IsFusion { get; init; }
    }
}
