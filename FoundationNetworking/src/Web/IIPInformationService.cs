using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Networking.Web
{
    /// <summary>
    /// Looks up the public address of this machine; a failed lookup throws
    /// <see cref="IPInformationException"/>.
    /// </summary>
    public interface IIPInformationService
    {
        Task<IIPInformation> GetIPInformationAsync(CancellationToken cancellationToken);
    }
}
