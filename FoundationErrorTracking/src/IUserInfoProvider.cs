namespace Foundation.ErrorTracking
{
    /// <summary>
    /// The user an error report is sent for.
    /// </summary>
    public interface IUserInfoProvider
    {
        string? UserId { get; }

        string? UserEmail { get; }

        bool IsAdmin { get; }
    }
}
