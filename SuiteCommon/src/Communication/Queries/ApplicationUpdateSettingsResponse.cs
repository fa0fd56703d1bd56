namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IResponse"/> from an <see cref="ApplicationUpdateSettingsQuery"/>.
    /// </summary>
    [DataContract]
    public sealed class ApplicationUpdateSettingsResponse : Response
    {
        /// <summary>
        /// If true, the application will update automatically, otherwise a notification will appear
        /// and the user will need to confirm the update via a button click.
        /// </summary>
        [DataMember]
        public bool AutoUpdateEnabled { get; init; }
    }
}
