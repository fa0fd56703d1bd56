using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using Foundation.Annotations;
using Foundation.Common.Security;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Foundation.FileSystem.Storage
{
    /// <summary>
    /// Keeps the items as JSON in the file at <see cref="FilePath"/>, protected with
    /// <see cref="ObjectProtector"/> when <see cref="Encrypted"/>. A save writes a new file beside
    /// the old one and then replaces it, so a failed save leaves the last one readable.
    /// </summary>
    public abstract class StorageBase<T> : IStorage<T>
    {
        private readonly ILogger _logger;
        private readonly IFileSystem _fileSystem;
        private readonly object _sync = new object();

        protected StorageBase(ILogger logger, IFileSystem fileSystem)
        {
            _logger = Check.NotNull(logger, nameof(logger));
            _fileSystem = Check.NotNull(fileSystem, nameof(fileSystem));
        }

        protected abstract bool Encrypted { get; }

        protected abstract string FilePath { get; }

        public IReadOnlyCollection<T> Load()
        {
            // FilePath is read once, so the file opened and the path in the log message are always
            // the same.
            var path = FilePath;
            lock (_sync)
            {
                try
                {
                    if (!_fileSystem.File.Exists(path))
                    {
                        return Array.Empty<T>();
                    }

                    using var file = _fileSystem.File.OpenRead(path);
                    // Unencrypted, content is the same stream as file. Disposing it a second time
                    // has no further effect.
                    using var content = Encrypted ? ObjectProtector.CreateExposingStream(file) : file;
                    using var reader = new JsonTextReader(new StreamReader(content));
                    // A file holding the JSON null deserializes to null. It is mapped to an empty
                    // array, so Load never returns null.
                    return JsonSerializer.CreateDefault().Deserialize<T[]>(reader) ?? Array.Empty<T>();
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException || e is System.Security.Cryptography.CryptographicException)
                {
                    _logger.LogError(e, "The items in {path} cannot be read", path);
                    return Array.Empty<T>();
                }
            }
        }

        public void Save(Func<IReadOnlyCollection<T>> itemsProvider)
        {
            Check.NotNull(itemsProvider, nameof(itemsProvider));

            var path = FilePath;
            // The provider runs before the lock is taken. The items saved are the ones it gives at
            // this moment, and it never runs while _sync is held.
            var items = itemsProvider();
            lock (_sync)
            {
                var temporaryPath = path + ".tmp";
                try
                {
                    var folder = _fileSystem.Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        _fileSystem.Directory.CreateDirectory(folder);
                    }

                    // The inner block closes the temporary file before it is moved, because an
                    // open file cannot be moved.
                    using (var file = _fileSystem.File.Create(temporaryPath))
                    {
                        // Unencrypted, the writer goes through NonClosingStream. Disposing the
                        // writer then flushes the JSON, and closing file is left to the enclosing
                        // using.
                        using var content = Encrypted ? ObjectProtector.CreateProtectingStream(file) : new NonClosingStream(file);
                        using var writer = new StreamWriter(content);
                        JsonSerializer.CreateDefault().Serialize(writer, items);
                    }

                    // File.Move throws when the destination exists, so the old file is deleted
                    // first.
                    if (_fileSystem.File.Exists(path))
                    {
                        _fileSystem.File.Delete(path);
                    }

                    _fileSystem.File.Move(temporaryPath, path);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException || e is System.Security.Cryptography.CryptographicException)
                {
                    _logger.LogError(e, "The items cannot be saved to {path}", path);
                }
            }
        }

        /// <summary>
        /// Leaves the file open when the writer over it is closed.
        /// </summary>
        private sealed class NonClosingStream : Stream
        {
            private readonly Stream _inner;

            public NonClosingStream(Stream inner) => _inner = inner;

            public override bool CanRead => false;

            public override bool CanSeek => false;

            public override bool CanWrite => true;

            public override long Length => _inner.Length;

            public override long Position
            {
                get => _inner.Position;
                set => throw new NotSupportedException();
            }

            public override void Flush() => _inner.Flush();

            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();

            public override void Write(byte[] buffer, int offset, int count) => _inner.Write(buffer, offset, count);
        }
    }
}
