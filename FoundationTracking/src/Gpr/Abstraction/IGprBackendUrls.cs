using System;
using System.Threading.Tasks;

namespace Foundation.Tracking.Gpr.Abstraction
{
    /// <summary>
    /// Where the GPR event records are reported to.
    /// </summary>
    public interface IGprBackendUrls
    {
        Task<Uri> GetReportUrlAsync();

        /// <summary>
        /// Moves on to the next backend address, after the current one failed.
        /// </summary>
        void Cycle();
    }
}
