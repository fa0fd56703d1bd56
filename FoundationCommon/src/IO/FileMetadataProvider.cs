using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Foundation.Annotations;
using Microsoft.Win32.SafeHandles;

namespace Foundation.Common.IO
{
    public sealed class FileMetadataProvider : IFileMetadataProvider
    {
        private const uint GENERIC_READ = 0x80000000;
        private const uint FILE_SHARE_READ = 0x1;
        private const uint OPEN_EXISTING = 3;

        /// <summary>
        /// The UTC time is wrapped as it is, so the offset of both times is always zero.
        /// </summary>
        public DateTimeOffset GetFileCreationTime(string path) => new DateTimeOffset(File.GetCreationTimeUtc(Check.NotEmpty(path, nameof(path))));

        public DateTimeOffset GetFileLastWriteTime(string path) => new DateTimeOffset(File.GetLastWriteTimeUtc(Check.NotEmpty(path, nameof(path))));

        public async Task<ZoneIdentifierMetadata?> GetFileZoneIdentifierMetadataAsync(string path)
        {
            Check.NotEmpty(path, nameof(path));

            string text;
            using (var stream = OpenZoneIdentifier(path))
            using (var reader = new StreamReader(stream))
            {
                text = await reader.ReadToEndAsync().ConfigureAwait(false);
            }

            int? zoneId = null;
            string? referrer = null;
            string? host = null;
            // Splitting on CR and LF alone and dropping empty entries means CRLF endings leave no
            // blank lines.
            foreach (var line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = line.IndexOf('=');
                // A value of -1 means the line has no '='. A value of 0 means the key is empty.
                // Both lines are skipped.
                if (separator <= 0)
                {
                    continue;
                }

                var key = line.Substring(0, separator).Trim();
                var value = line.Substring(separator + 1).Trim();
                // Other keys are ignored. If a key repeats, its last line wins.
                switch (key)
                {
                    case "ZoneId":
                        // An unparsable ZoneId sets it back to null, even after an earlier line
                        // set a number.
                        zoneId = int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var zone) ? zone : (int?)null;
                        break;
                    case "ReferrerUrl":
                        referrer = value;
                        break;
                    case "HostUrl":
                        host = value;
                        break;
                }
            }

            // A stream holding none of the three keys gives null rather than an empty object.
            return zoneId == null && referrer == null && host == null ? null : new ZoneIdentifierMetadata(zoneId, referrer, host);
        }

        /// <summary>
        /// The file system streams of .NET Framework do not open alternate data streams, so the
        /// stream is opened by the system and wrapped.
        /// </summary>
        private static Stream OpenZoneIdentifier(string path)
        {
            SafeFileHandle handle;
            try
            {
                // Opens only an existing stream, for reading. Others may read it meanwhile but not
                // write it.
                handle = CreateFile(path + ":Zone.Identifier", GENERIC_READ, FILE_SHARE_READ, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                throw new IOException("Alternate data streams cannot be read on this system.", e);
            }

            if (handle.IsInvalid)
            {
                // The last error is read before Dispose can make further system calls.
                var error = Marshal.GetLastWin32Error();
                handle.Dispose();
                throw new IOException($"'{path}' has no Zone.Identifier stream.", new Win32Exception(error));
            }

            // The FileStream takes over the handle. Disposing the stream closes it.
            return new FileStream(handle, FileAccess.Read);
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flags, IntPtr template);
    }
}
