/*
 * Reports quarantined files as false positives. Each quarantine item is expanded into one upload
 * entry per threat hash. Upload URLs are requested for all hashes, each quarantined file is
 * uploaded to its URL, and one tracking event is recorded per entry. Failures from the file
 * system, the antivirus API or the S3 upload are rethrown as FeedbackReportException. Events are
 * tracked only after every upload has finished without an exception.
 */
using Foundation.Annotations;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Foundation.AuraPlatform.Antivirus;
using Foundation.AuraPlatform.Antivirus.Dto;
using Foundation.Common.Data;
using Calvotor.Abstractions.Quarantine;
using Suite.Common.Av;
using Foundation.Tracking;
using Calvotor.Abstractions;
using Foundation.Common.IO;

namespace Suite.Service.Av.Reporting.Feedback
{
    internal class FeedbackReportingService : IFeedbackReportingService
    {
        private readonly IAntivirusApi _antivirusApi;

        private readonly IAmazonS3Api _amazonApi;

        private readonly IFileSystem _fileSystem;

        private readonly IMetaEventTracker _eventTracker;

        private readonly IValueProvider<Foundation.Auth.IAuthToken> _authToken;

        public FeedbackReportingService(IAntivirusApi antivirusApi, IAmazonS3Api amazonApi, IFileSystem fileSystem, IMetaEventTracker eventTracker, IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(antivirusApi, nameof(antivirusApi));
            Check.NotNull(amazonApi, nameof(amazonApi));
            Check.NotNull(fileSystem, nameof(fileSystem));
            Check.NotNull(eventTracker, nameof(eventTracker));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

            _antivirusApi = antivirusApi;
            _amazonApi = amazonApi;
            _fileSystem = fileSystem;
            _eventTracker = eventTracker;
            // The provider is resolved once here, but its Value is read on each URL request, so
            // the current token is used at call time.
            _authToken = valueProviderCatalog.Get<Foundation.Auth.IAuthToken>(Resources.ValueProviderKeys.AuthToken);
        }

        /// <summary>
        /// With no items, or items that have no threats, the antivirus API is still called with an
        /// empty request list, and nothing is uploaded or tracked.
        /// </summary>
        public async Task ReportFalsePositiveAsync(IEnumerable<QuarantineItem> items, string userNote)
        {
            var filesInfo = ConvertToFileInfo(items);

            var urls = await GetUploadFileUrlsAsync(filesInfo)
                .ConfigureAwait(false);

            await UploadFilesToS3Async(filesInfo, urls)
                .ConfigureAwait(false);

            TrackFalsePositiveEvents(filesInfo, userNote);
        }

        private IEnumerable<UploadFileInfo> ConvertToFileInfo(IEnumerable<QuarantineItem> items)
        {
            // ToArray makes the file-size lookups run exactly once, so the three later passes
            // reuse the same entries. It also means a file-read failure throws here, before any
            // network call.
            return items
                .SelectMany(ConvertToFileInfo)
                .ToArray();
        }

        private async Task<IReadOnlyDictionary<string, Uri>> GetUploadFileUrlsAsync(IEnumerable<UploadFileInfo> filesInfo)
        {
            try
            {
                // This projection is lazy and is enumerated only when the API call consumes it.
                var uploadFilesUrlRequests = filesInfo.Select(x => new UploadFileUrlRequest
                {
                    FileHash = x.Hash,
                    FileSize = x.Size
                });
                
                var urls = await _antivirusApi
                    .GetUploadFilesUrlsAsync(_authToken.Value, uploadFilesUrlRequests)
                    .ConfigureAwait(false);

                return urls;
            }
            catch (AntivirusApiResponseException x) when (x.StatusCode == (System.Net.HttpStatusCode)422)
            {
                throw new FeedbackReportException(Resources.SR.FeedbackReportExceptionMessage, x)
                {
                    Reason = FeedbackReportExceptionReason.FileSizeLimitExceeded
                };
            }
            catch (AntivirusApiException x)
            {
                throw new FeedbackReportException(Resources.SR.FeedbackReportExceptionMessage, x);
            }
        }

        private async Task UploadFilesToS3Async(IEnumerable<UploadFileInfo> filesInfo, IReadOnlyDictionary<string, Uri> urls)
        {
            try
            {
                foreach (var fileInfo in filesInfo)
                {
                    // The indexer requires the returned dictionary to hold every requested hash,
                    // otherwise it throws KeyNotFoundException. Uploads run one after another, and
                    // the first S3 failure stops the remaining ones.
                    var url = urls[fileInfo.Hash];

                    await _amazonApi
                        .UploadFileAsync(fileInfo.QuarantinedPath, url)
                        .ConfigureAwait(false);
                }
            }
            catch (AmazonS3ApiException x)
            {
                throw new FeedbackReportException(Resources.SR.FeedbackReportExceptionMessage, x);
            }
        }

        private void TrackFalsePositiveEvents(IEnumerable<UploadFileInfo> filesInfo, string userNote)
        {
            foreach (var fileInfo in filesInfo)
            {
                // FilePath carries the trimmed original name, and FileName keeps only its last
                // path segment.
                var @event = new FalsePositiveEvent
                {
                    FileHash = fileInfo.Hash,
                    FilePath = fileInfo.OriginalName,
                    FileName = Path.GetFileName(fileInfo.OriginalName),
                    UserNote = userNote
                };

                _eventTracker.Track(@event);
            }
        }

        /// <summary>
        /// For example, an item with two threats yields two entries that share QuarantinedPath and
        /// size but differ in hash, so the same file is uploaded twice, once per hash URL.
        /// </summary>
        private IEnumerable<UploadFileInfo> ConvertToFileInfo(QuarantineItem quarantineItem)
        {
            try
            {
                // The size is taken from the quarantined copy, not the original file.
                var fileInfo = _fileSystem.FileInfo.FromFileName(quarantineItem.QuarantinedPath);

                return quarantineItem.Threats
                    .Select(x => new UploadFileInfo(
                            LongPathHelper.TrimWin32LongPath(quarantineItem.File.Name),
                            quarantineItem.QuarantinedPath,
                            x.Hash,
                            fileInfo.Length))
                    .ToArray();
            }
            catch (Exception x) when (x is IOException || x is UnauthorizedAccessException)
            {
                throw new FeedbackReportException(Resources.SR.FeedbackReportExceptionMessage, x);
            }
        }
    }
}
