namespace Foundation.Networking.DomainName
{
    public interface IDnsCacheService
    {
        /// <summary>
        /// Drops the system's cached name resolutions.
        /// </summary>
        void ClearCache();
    }
}
