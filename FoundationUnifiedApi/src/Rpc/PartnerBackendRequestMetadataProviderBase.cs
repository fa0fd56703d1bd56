namespace Foundation.UnifiedApi.Rpc
{
    /// <summary>
    /// Base of the providers that put the partner backend's request id and session id into a
    /// response's metadata properties, under these names.
    /// </summary>
    public abstract class PartnerBackendRequestMetadataProviderBase
    {
        public const string PropertyIdMid = "id_mid";

        public const string PropertySessionId = "session_id";
    }
}
