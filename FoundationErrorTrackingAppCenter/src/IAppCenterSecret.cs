using System;

namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// The application key that every App Center request carries.
    /// </summary>
    public interface IAppCenterSecret
    {
        Guid AppSecret { get; }
    }
}
