namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Account;
    using Foundation.Rpc;

    /// <summary>
    /// Represents the <see cref="IResponse"/> for the <see cref="EliteDeviceHashQuery"/>.
    /// </summary>
    [DataContract]
    public sealed class EliteDeviceHashResponse : Response
    {
        /// <summary>
        /// Constructs a new <see cref="EliteDeviceHashResponse"/>.
        /// </summary>
        public EliteDeviceHashResponse(string deviceHash)
        {
            // Stored as given; a null or empty hash is not rejected here.
            DeviceHash = deviceHash;
        }

        /// <summary>
        /// The device hash value.
        /// </summary>
        [DataMember]
        public string DeviceHash { get; init; }
    } 
}
