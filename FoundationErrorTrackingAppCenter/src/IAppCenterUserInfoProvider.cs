namespace Foundation.ErrorTracking.AppCenter
{
    public interface IAppCenterUserInfoProvider
    {
        /// <summary>
        /// The custom user id added to the App Center user id; null or empty when there is none.
        /// </summary>
        string? UserId { get; }
    }
}
