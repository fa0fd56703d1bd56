namespace Foundation.Installer.Common.Tracking
{
    public interface ITrackingApiCallSource
    {
        /// <summary>
        /// The last segment of the reporting path, "api/report/{name}".
        /// </summary>
        string ApiCallName { get; }
    }
}
