using System;
using System.Threading.Tasks;

namespace Foundation.Networking.Internet
{
    public interface IInternetAvailabilityChecker
    {
        /// <summary>
        /// Completes with false when the check has not succeeded within the timeout.
        /// </summary>
        Task<bool> CheckInternetConnectionAsync(TimeSpan timeout);
    }
}
