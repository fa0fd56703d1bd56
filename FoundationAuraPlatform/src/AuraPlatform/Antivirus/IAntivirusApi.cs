using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Auth;
using Foundation.AuraPlatform.Antivirus.Dto;
using Foundation.Common.Web;

namespace Foundation.AuraPlatform.Antivirus
{
    /// <summary>
    /// The platform's cloud file check.
    /// </summary>
    public interface IAntivirusApi
    {
        /// <summary>
        /// Asks for the verdict of each file by its hash; the result is keyed by MD5 hash.
        /// </summary>
        Task<IReadOnlyDictionary<string, OnlineScanResponse>> OnlineScanAsync(IAuthToken accessToken, IEnumerable<OnlineScanRequest> requests, CancellationToken cancellationToken);

        /// <summary>
        /// Asks for the address each file is to be uploaded to, keyed by the file's hash.
        /// </summary>
        Task<IReadOnlyDictionary<string, Uri>> GetUploadFilesUrlsAsync(IAuthToken accessToken, IEnumerable<UploadFileUrlRequest> files);
    }

    /// <summary>
    /// Gives the addresses of the cloud file check.
    /// </summary>
    public interface IAntivirusApiUrlsSource
    {
        Task<Uri> GetCacheScanUrlAsync();

        Task<Uri> GetUploadFileUrlAsync();
    }

    /// <summary>
    /// Creates the message handlers the cloud file check client sends through.
    /// </summary>
    public interface IAntivirusHttpMessageHandlerFactory : IHttpMessageHandlerFactory
    {
    }
}
