using System.Runtime.Serialization;

namespace Suite.Common.Account
{
    /// <summary>
    /// Represents a dependent user.
    /// </summary>
    [DataContract]
    public sealed record DependentUser
    {
        /// <summary>
        /// An empty user.
        /// </summary>
        public static readonly DependentUser Empty = new DependentUser();

        /// <summary>
        /// Gets user ID.
        /// </summary>
        [DataMember]
        public string UserId { get; init; }

        /// <summary>
        /// Gets parent user ID.
        /// </summary>
        [DataMember]
        public string ParentUserId { get; init; }

        /// <summary>
        /// Gets first name.
        /// </summary>
        [DataMember]
        public string FirstName { get; init; }

        /// <summary>
        /// Gets last name.
        /// </summary>
        [DataMember]
        public string LastName { get; init; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DependentUser"/> class.
        /// </summary>
        public DependentUser()
        {
            // Every string starts empty instead of null, so Empty and any newly built user compare
            // equal by value, and a deserialized instance missing a member keeps that member as
            // null only if the serializer skips this constructor.
            UserId = string.Empty;
            ParentUserId = string.Empty;
            FirstName = string.Empty;  
            LastName = string.Empty;  
        }
    }
}
