/*
 * Reports the last update date and downloads an update asynchronously, cancellable by token,
 * returning its download status.
 */
using Calvotor.Aura.Communicator.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Calvotor.Aura.Communicator.Services
{
    public interface IUpdateService
    {
        DateTimeOffset GetLastUpdateDate();

        Task<UpdateDownloadStatus> DownloadUpdateAsync(CancellationToken token);
    }
}
