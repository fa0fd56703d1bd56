using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// Gives the package list the update server offers.
    /// </summary>
    internal interface IPackageListProvider
    {
        Task<IReadOnlyCollection<Package>> QueryPackageList(CancellationToken cancellationToken);
    }
}
