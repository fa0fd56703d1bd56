namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Foundation.Rpc;

    /// <summary>
    /// Represents the status query the identity services.
    /// </summary>
    [DataContract]
    public class IdentityStatusQuery : Query
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityStatusQuery" /> class.
        /// </summary>
        public IdentityStatusQuery()
        {
            this.FirstName = string.Empty;
            this.LastName = string.Empty;
            this.Email = string.Empty;
            this.IsEnroll = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityStatusQuery" /> class.
        /// </summary>
        /// <param name="firstName">First name.</param>
        /// <param name="lastName">Last name.</param>
        /// <param name="email">Email.</param>
        public IdentityStatusQuery(string firstName, string lastName, string email)
        {
            // These empty assignments are overwritten just below, so they have no effect on the
            // final values.
            this.FirstName = string.Empty;
            this.LastName = string.Empty;
            this.Email = string.Empty;
            // Incoming names and email are not checked and may be null even though the defaults
            // are empty.
            this.FirstName = firstName;
            this.LastName = lastName;
            this.Email = email;
            // Supplying the user's details marks the query as an enrollment request, so only this
            // constructor sets IsEnroll to true.
            this.IsEnroll = true;
        }

        /// <summary>
        /// Gets the first name.
        /// </summary>
        /// <value>The first name.</value>
        [DataMember]
        public string FirstName { get; private set; }

        /// <summary>
        /// Gets the last name.
        /// </summary>
        /// <value>The last name.</value>
        [DataMember]
        public string LastName { get; private set; }

        /// <summary>
        /// Gets the email.
        /// </summary>
        /// <value>The email.</value>
        [DataMember]
        public string Email { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is enroll.
        /// </summary>
        /// <value>The is enroll.</value>
        [DataMember]
        public bool IsEnroll { get; private set; }
    }
}
