namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Account;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IQuery"/> requesting the Device Hash.
    /// </summary>
    [DataContract]
    public sealed class EliteDeviceHashQuery : Query
    {
        /// <summary>
        /// Constructs a new <see cref="EliteDeviceHashQuery"/>.
        /// </summary>
        public EliteDeviceHashQuery()
        {
        }
    } 
}
