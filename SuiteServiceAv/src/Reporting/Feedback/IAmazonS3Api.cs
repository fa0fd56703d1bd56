using System;
using System.Threading.Tasks;

namespace Suite.Service.Av.Reporting.Feedback
{
    /// <summary>
    /// Uploads a file to a pre-signed storage address.
    /// </summary>
    internal interface IAmazonS3Api
    {
        Task UploadFileAsync(string filePath, Uri url);
    }
}
