using System;
using System.Threading.Tasks;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// Gives the address of the update server's package list.
    /// </summary>
    public interface IPackageUrlsSource
    {
        Task<Uri> GetConfigUrlAsync();
    }
}
