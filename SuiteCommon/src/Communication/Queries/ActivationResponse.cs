namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;
    using Account;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IResponse"/> from an <see cref="ActivationQuery"/>.
    /// </summary>
    [DataContract]
    public sealed class ActivationResponse : Response
    {
        /// <summary>
        /// Constructs a new <see cref="ActivationResponse"/>.
        /// </summary>
        /// <param name="result">Result of the activation attempt.</param>
        public ActivationResponse(ActivationResult result)
        {
            // Result is serialized as a data member, so the result type must itself be
            // serializable by the DataContract serializer.
            Result = result;
        }

        /// <summary>
        /// Result of the activation attempt.
        /// </summary>
        [DataMember]
        public ActivationResult Result { get; init; }
    }
}
