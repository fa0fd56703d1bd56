using System.Collections.Generic;

namespace Suite.Installer.Bootstrapper.Services
{
    internal interface IBrinotiaProductsInstalledChecker
    {
        /// <summary>
        /// The names of the maker's other products installed here.
        /// </summary>
        IReadOnlyCollection<string> GetInstalledBrinotiaProducts();
    }
}
