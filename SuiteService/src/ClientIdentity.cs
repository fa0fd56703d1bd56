/*
 * Holds a client's id as an immutable, data-contract-serializable record whose equality compares
 * the id by value.
 */
using System.Runtime.Serialization;
using Foundation.Annotations;

namespace Suite.Service
{
    [DataContract]
    public sealed record ClientIdentity
    {
        public static readonly ClientIdentity Unknown = new ClientIdentity(string.Empty);

        [DataMember]
        public string Id { get; }

        public ClientIdentity(string id)
        {
            Check.NotNull(id, nameof(id));

            Id = id;
        }

        /// <summary>
        /// Returns just the id, with no record type name, so formatting or logging an identity
        /// shows only its raw value.
        /// </summary>
        public override string ToString()
        {
            return Id;
        }
    }
}
