namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;
    using Account;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IResponse"/> from an <see cref="EliteStatusQuery"/>.
    /// </summary>
    [DataContract]
    public sealed class EliteStatusResponse : Response
    {
        /// <summary>
        /// Constructs a new <see cref="EliteStatusResponse"/>.
        /// </summary>
        /// <param name="eliteStatus">Current <see cref="Account.EliteStatusInfo"/> for the current user.</param>
        public EliteStatusResponse(EliteStatusInfo eliteStatus)
        {
            // Stored unchanged; the status type must be DataContract-serializable.
            EliteStatus = eliteStatus;
        }

        /// <summary>
        /// Current <see cref="EliteStatus"/> for the current user.
        /// </summary>
        [DataMember]
        public EliteStatusInfo EliteStatus { get; init; }
    }
}
