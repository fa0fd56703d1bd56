namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IQuery"/> requesting your application update settings.
    /// </summary>
    [DataContract]
    public sealed class ApplicationUpdateSettingsQuery : Query
    {
        /// <summary>
        /// Constructs a new <see cref="ApplicationUpdateSettingsQuery"/>.
        /// </summary>
        public ApplicationUpdateSettingsQuery()
        {
        }
    }
}
