using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.ErrorTracking.AppCenter.Model;

namespace Foundation.ErrorTracking.AppCenter
{
    internal interface IAppCenterHttpChannel
    {
        /// <summary>
        /// Posts the serialized content as it is.
        /// </summary>
        Task SendAsync(string content);

        /// <summary>
        /// Sends the logs as one log container.
        /// </summary>
        Task SendLogsAsync(ChannelPriority priority, IList<Log> logs);
    }
}
