using System;
using System.Threading.Tasks;

namespace Foundation.Common.IO
{
    /// <summary>
    /// Facts about a file beyond its content.
    /// </summary>
    public interface IFileMetadataProvider
    {
        DateTimeOffset GetFileCreationTime(string path);

        DateTimeOffset GetFileLastWriteTime(string path);

        /// <summary>
        /// Where the file was downloaded from, as the browser noted it in the file's
        /// Zone.Identifier stream; null when the stream holds nothing.
        /// </summary>
        /// <exception cref="System.IO.IOException">The file has no such stream.</exception>
        Task<ZoneIdentifierMetadata?> GetFileZoneIdentifierMetadataAsync(string path);
    }
}
