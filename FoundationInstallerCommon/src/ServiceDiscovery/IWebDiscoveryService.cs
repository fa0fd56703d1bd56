using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Foundation.Installer.Common.ServiceDiscovery
{
    public interface IWebDiscoveryService
    {
        /// <summary>
        /// The discovery response holding every requested section under "sections".
        /// </summary>
        Task<JObject> RequestSections(params string[] sections);
    }
}
