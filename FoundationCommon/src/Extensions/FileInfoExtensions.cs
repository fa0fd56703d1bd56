using System;
using System.IO;
using System.IO.Abstractions;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Extension methods over files of an <see cref="IFileSystem"/>.
    /// </summary>
    public static class FileInfoExtensions
    {
        private const int BufferSize = 4096;

        /// <summary>
        /// Opens the file for asynchronous reading.
        /// </summary>
        public static Stream OpenAsyncRead([NotNull] this IFileInfo file, FileShare share)
        {
            Check.NotNull(file, nameof(file));

            return file.FileSystem.FileStream.New(file.FullName, FileMode.Open, FileAccess.Read, share, BufferSize, FileOptions.Asynchronous);
        }

        /// <summary>
        /// Creates (or empties) the file and opens it for asynchronous writing; others may read it meanwhile.
        /// </summary>
        public static Stream CreateAsyncWrite([NotNull] this IFileInfo file)
        {
            Check.NotNull(file, nameof(file));

            return file.FileSystem.FileStream.New(file.FullName, FileMode.Create, FileAccess.Write, FileShare.Read, BufferSize, FileOptions.Asynchronous);
        }

        /// <summary>
        /// Computes the hash of the file's contents with <paramref name="algorithm"/> and gives it as
        /// lower-case hexadecimal text. The algorithm is disposed afterwards.
        /// </summary>
        public static async Task<string?> ComputeHashStringAsync<THashAlgorithm>([NotNull] this IFileInfo file, [NotNull] THashAlgorithm algorithm, CancellationToken cancellationToken)
            where THashAlgorithm : HashAlgorithm
        {
            Check.NotNull(file, nameof(file));
            Check.NotNull(algorithm, nameof(algorithm));

            using (algorithm)
            using (var stream = file.OpenAsyncRead(FileShare.ReadWrite | FileShare.Delete))
            {
                var buffer = new byte[BufferSize];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
                    algorithm.TransformBlock(buffer, 0, read, null, 0);

                algorithm.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
                var hash = algorithm.Hash;
                return hash == null ? null : BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
