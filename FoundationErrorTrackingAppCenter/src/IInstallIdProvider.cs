using System;

namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// The id of this installation, sent with every App Center request; the host registers it.
    /// </summary>
    public interface IInstallIdProvider
    {
        Guid InstallId { get; }
    }
}
