using System;
using System.Threading.Tasks;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Gives the reporting address on a primary domain, and on a backup domain for retries.
    /// </summary>
    public interface ITrackingDomainsProvider
    {
        Task<Uri> GetPrimaryDomainAsync();

        Task<Uri> GetBackupDomainAsync();
    }
}
