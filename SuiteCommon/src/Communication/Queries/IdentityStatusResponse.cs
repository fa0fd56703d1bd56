namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;
    using Account;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IResponse"/> from an <see cref="IdentityStatusQuery"/>.
    /// </summary>
    [DataContract]
    public class IdentityStatusResponse : Response
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityStatusResponse" /> class.
        /// </summary>
        /// <param name="status">Current <see cref="IdentityStatus"/> for the current user.</param>
        public IdentityStatusResponse(IdentityStatus status)
        {
            // Status is stored as given.
            this.Status = status;
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        [DataMember]
        public IdentityStatus Status { get; set; }
    }
}
