/*
 * Reports an error to App Center through an HTTP channel. The error becomes one log, fatal or
 * handled, which is sent first; then each attachment file is read and sent as one or more
 * attachment logs that carry that log's id. The caller's properties, plus an attachment summary,
 * are merged with provider properties only for the error log. The user id joins the device hash, a
 * custom user id and an identifier property. Files up to the size limit go as one log, and larger
 * files are read in limit-sized chunks, each named by its chunk number.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Data;
using Foundation.Common.Extensions;
using Foundation.Common.IO;
using Foundation.Common.Primitives;
using Foundation.Common.Threading;
using Foundation.Common.Web;
using Foundation.ErrorTracking.AppCenter.Model;
using Foundation.ErrorTracking.AppCenter.Serialization;
using Foundation.ErrorTracking.Dto;
using Microsoft.Extensions.Logging;

namespace Foundation.ErrorTracking.AppCenter
{
    internal sealed partial class AppCenterTracker : IErrorTracker
    {
        /// <summary>
        /// 7 * 1024 * 1024 = 7,340,032 bytes; the check is "&lt;=", so a file of exactly this size
        /// is still sent as a single log.
        /// </summary>
        private const Int32 MaxAttachmentSize = 7 * 1024 * 1024;

        private static readonly TimeSpan SendTimeout = TimeSpan.FromSeconds(10);

        private readonly ILogger _logger;
        private readonly IAppCenterHttpChannel _httpChannel;
        private readonly IPropertiesProvider _propertiesProvider;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IAppCenterUserInfoProvider _userInfoProvider;
        private readonly IDeviceHashProvider _deviceHashProvider;
        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// Registers the three log classes with the serializer under their Type strings, once,
        /// before any instance is created.
        /// </summary>
        static AppCenterTracker()
        {
            LogSerializer.AddLogType(ManagedErrorLog.Type, typeof(ManagedErrorLog));
            LogSerializer.AddLogType(HandledErrorLog.Type, typeof(HandledErrorLog));
            LogSerializer.AddLogType(ErrorAttachmentLog.Type, typeof(ErrorAttachmentLog));
        }

        public AppCenterTracker(
            ILogger<AppCenterTracker> logger,
            IAppCenterHttpChannel httpChannel,
            IPropertiesProvider propertiesProvider,
            IDeviceHashProvider deviceHashProvider,
            IDeviceInfoProvider deviceInfoProvider,
            IAppCenterUserInfoProvider userInfoProvider,
            IFileSystem fileSystem)
        {
            _logger = logger.NotNull(nameof(logger));
            _httpChannel = httpChannel.NotNull(nameof(httpChannel));
            _propertiesProvider = propertiesProvider.NotNull(nameof(propertiesProvider));
            _deviceHashProvider = deviceHashProvider.NotNull(nameof(deviceHashProvider));
            _deviceInfoProvider = deviceInfoProvider.NotNull(nameof(deviceInfoProvider));
            _userInfoProvider = userInfoProvider.NotNull(nameof(userInfoProvider));
            _fileSystem = fileSystem.NotNull(nameof(fileSystem));
        }

        /// <summary>
        /// Attachments are enumerated several times (count, sum, Any, summary, send loop), so the
        /// sequence has to yield the same files on each pass. Each log is awaited before the next
        /// send, so the error log is sent before its attachments, in file order.
        /// </summary>
        public async Task<Guid> TrackErrorAsync(
            ExceptionInfo exception,
            Boolean fatal,
            IEnumerable<IFileInfo> attachments,
            IReadOnlyDictionary<String, Object> properties)
        {
            exception.NotNull(nameof(exception));
            attachments.NotNull(nameof(attachments));
            properties.NotNull(nameof(properties));

            _logger.LogInformation(
                "Tracking error of type {Exception}: {Message} with attachments {AttachmentsCount} and size {TotalSize} bytes",
                exception.Type,
                exception.Message,
                attachments.Count(),
                attachments.Sum(x => x.Length));

            if (properties == null) {
                properties = new Dictionary<string, object>();
            }

            if (attachments.Any()) {
                // Adds one summary entry under LogProperties.Exception.Attachments;
                // ToImmutableDictionary throws if the caller's properties already hold that key.
                properties = properties.Concat(CalculateAttachmentProperties(attachments)).ToImmutableDictionary();
            }

            // CreateLogs merges provider properties only into its own parameter, so the attachment
            // logs below are built from these unmerged properties.
            var list = CreateLogs(exception.ToExceptionDto(), fatal, properties);
            await TrackInternalAsync(new[] { list }).ConfigureAwait(false);

            foreach (var attachment in attachments)
            await foreach (var log in CreateLogsWithAttachmentsAsync(list.Id, attachment, properties).ConfigureAwait(false)) {
                await TrackInternalAsync(new Log[] { log }).ConfigureAwait(fatal);
            }

            return list.Id;
        }

        /// <summary>
        /// Builds one text value with a line per file, e.g. "a.log=120" and "core.dmp=9000000",
        /// stored under a single key.
        /// </summary>
        private static IDictionary<String, Object> CalculateAttachmentProperties(IEnumerable<IFileInfo> attachments)
        {
            var result = new Dictionary<String, Object>();
            var builder = new StringBuilder();
            foreach (var attachment in attachments) {
                builder.AppendLine(String.Format("{0}={1}", attachment.Name, attachment.Length));
            }
            result.Add(LogProperties.Exception.Attachments, builder.ToString());
            return result;
        }

        /// <summary>
        /// Buffers the async sequence into a list so the synchronous overload can walk it.
        /// </summary>
        private static async Task<IDictionary<String, Object>> CalculateAttachmentPropertiesAsync(IAsyncEnumerable<IFileInfo> attachments)
        {
            var list = new List<IFileInfo>();
            await foreach (var attachment in attachments.ConfigureAwait(false)) {
                list.Add(attachment);
            }

            return CalculateAttachmentProperties(list);
        }

        /// <summary>
        /// A 7,340,032-byte file yields one log; a 7,340,033-byte file takes the chunk path.
        /// </summary>
        private async IAsyncEnumerable<ErrorAttachmentLog> CreateLogsWithAttachmentsAsync(
            Guid errorId, IFileInfo file, IReadOnlyDictionary<String, Object> properties)
        {
            if (file.Length <= MaxAttachmentSize) {
                yield return await CreateLogsWithSingleFileAsync(errorId, file, properties).ConfigureAwait(false);
                yield break;
            }

            await foreach (var log in CreateLogsWithChunksAsync(errorId, file, properties).ConfigureAwait(false)) {
                yield return log;
            }
        }

        /// <summary>
        /// Reads the whole file into a pooled stream presized to the file length; the Int32 cast
        /// holds because this path only sees files up to the limit.
        /// </summary>
        private async Task<ErrorAttachmentLog> CreateLogsWithSingleFileAsync(
            Guid errorId, IFileInfo file, IReadOnlyDictionary<String, Object> properties)
        {
            using var source = file.OpenAsyncRead(FileShare.Read);
            using var destination = MemoryStreamManager.GetStream((Int32)source.Length);
            await source.CopyToAsync(destination).ConfigureAwait(false);
            var attachment = ErrorAttachmentLog.AttachmentWithBinary(destination.ToArray(), file.Name, MediaType.OctetStream.MediaType);
            return CreateLogsWithCommonProperties(errorId, attachment, properties);
        }

        private async IAsyncEnumerable<ErrorAttachmentLog> CreateLogsWithChunksAsync(
            Guid errorId, IFileInfo file, IReadOnlyDictionary<String, Object> properties)
        {
            using var source = file.OpenAsyncRead(FileShare.Read);
            // One limit-sized rented buffer serves every read, so each chunk's span is overwritten
            // by the next read.
            using var buffer = DisposableBuffer.Rent<Byte>(MaxAttachmentSize);

            // Counts chunks rather than bytes; the pre-increment below numbers chunks from 1.
            var offset = 0;
            var memory = new Memory<Byte>(buffer.Buffer);
            while (true) {
                // A read may return fewer bytes than asked, so a chunk can be smaller than the
                // limit before the end of the file.
                var count = await source.ReadAsync(buffer.Buffer, 0, MaxAttachmentSize).ConfigureAwait(false);
                // A zero-byte read means end of file and ends the sequence.
                if (count == 0) {
                    yield break;
                }
                var attachment = ErrorAttachmentLog.AttachmentWithBinary(memory.Span.Slice(0, count),
                    GetChunkName(file, ++offset), MediaType.OctetStream.MediaType);
                yield return CreateLogsWithCommonProperties(errorId, attachment, properties);
            }
        }

        /// <summary>
        /// ChangeExtension swaps the file's last extension for the formatted number, so "core.dmp"
        /// becomes "core" plus chunk 1, 2, 3 as the extension, or gets one appended if it has none.
        /// </summary>
        private String GetChunkName(IFileInfo file, Int32 chunkNumber)
        {
            var chunkExtension = chunkNumber.ToString(InvariantNumberFormat, CultureInfo.InvariantCulture);
            return _fileSystem.Path.ChangeExtension(file.Name, chunkExtension);
        }

        /// <summary>
        /// Only the trace message differs by count: a single log reports its own class name,
        /// several report the serializer's attachment label with the first log's id. An empty list
        /// fails on list[0]; both callers pass one log.
        /// </summary>
        private Task TrackInternalAsync(IList<Log> list)
        {
            string logType, logId;
            if (list.Count == 1) {
                logType = list[0].GetType().Name;
                logId = list[0].Id.ToString();
            }
            else {
                logType = LogSerializer.Attachment;
                logId = list[0].Id.ToString();
            }
            // Sums only attachment sizes, so an error log traces 0 bytes.
            _logger.LogTrace("Sending {Type} {Id} ({TotalSize} bytes)...", logType, logId, list.Sum(x => x is ErrorAttachmentLog a ? a.Size : 0));
            return _httpChannel.SendLogsAsync(ChannelPriority.Default, list);
        }

        private Log CreateLogs(
            ExceptionDto exception,
            Boolean fatal,
            IReadOnlyDictionary<String, Object> properties)
        {
            // The cast needs Merge to return an ImmutableDictionary, else an InvalidCastException
            // is thrown.
            properties = (ImmutableDictionary<String, Object>)_propertiesProvider.GetProperties().Merge(properties);
            // Fatal errors become ManagedErrorLog with process name and launch time from the
            // merged properties; a missing or non-string name gives an empty string, and a missing
            // or non-DateTime launch time gives one second before now in UTC.
            if (fatal) {
                return new ManagedErrorLog {
                    Exception = exception,
                    Timestamp = DateTime.Now,
                    Device = _deviceInfoProvider.DeviceInfo,
                    UserId = GetUserId(properties),
                    Properties = properties,
                    Fatal = true,
                    ProcessName = properties.TryGetValue(LogProperties.StandardNames.ProcessName, out var processName) ? processName as String ?? String.Empty : String.Empty,
                    AppLaunchTimestamp = properties.TryGetValue(LogProperties.StandardNames.LaunchTimestamp, out var launchTimestamp) && launchTimestamp is DateTime timestamp ? timestamp : DateTime.UtcNow - TimeSpan.FromSeconds(1)
                };
            }
            else {
                return new HandledErrorLog {
                    Exception = exception,
                    Timestamp = DateTime.Now,
                    Device = _deviceInfoProvider.DeviceInfo,
                    UserId = GetUserId(properties),
                    Properties = properties
                };
            }
        }

        /// <summary>
        /// Ties the attachment to the error log through ErrorId and stamps time, device and user id
        /// like the error log.
        /// </summary>
        private ErrorAttachmentLog CreateLogsWithCommonProperties(Guid errorId, ErrorAttachmentLog attachment, IReadOnlyDictionary<String, Object> properties)
        {
            attachment.ErrorId = errorId;
            attachment.Timestamp = DateTime.Now;
            attachment.Device = _deviceInfoProvider.DeviceInfo;
            attachment.UserId = GetUserId(properties);
            return attachment;
        }

        /// <summary>
        /// Example: hash "h1", user "u7", identifier "x" gives "h1:u7:x"; an empty user gives
        /// "h1:x"; a non-string identifier is skipped, giving "h1:u7".
        /// </summary>
        private String GetUserId(IReadOnlyDictionary<String, Object> properties)
        {
            var customUserId = _userInfoProvider.UserId;
            var deviceHash = _deviceHashProvider.Value;

            var userId = deviceHash;
            if (!String.IsNullOrEmpty(customUserId)) {
                userId = userId + ":" + customUserId;
            }

            if (properties is not null &&
                properties.TryGetValue(StandardPropertyNames.AppCenterIdentifier, out var customIdentifier)) {
                if (customIdentifier is String identifier) {
                    userId = userId + ":" + identifier;
                }
            }

            return userId;
        }
    }
}
