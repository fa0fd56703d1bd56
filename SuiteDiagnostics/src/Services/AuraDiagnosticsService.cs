/*
 * Wraps app diagnostics collection and error tracking so that a collected report can be sent as an
 * error, a crash or a user report, or copied to disk. Callers first obtain an AppDiagnosticsReport
 * from CollectAsync and then pass it to the other methods. Each send attaches the report's file
 * and a data dictionary keyed by the report's CollectId, so tracked events can be matched to the
 * collected files. A user report also carries a freshly generated hash, which is returned to the
 * caller.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Diagnostics.AppDiagnostics;
using Foundation.ErrorTracking;
using Foundation.ErrorTracking.Dto;

namespace Suite.Diagnostics.Services
{
	internal class AuraDiagnosticsService : IAuraDiagnosticsService
	{
		private readonly IAppDiagnosticsService _appDiagnosticsService;
		private readonly IErrorTracker _errorTracker;
		private readonly IHashGenerator _hashGenerator;
		private readonly IFileSystem _fileSystem;

		public AuraDiagnosticsService(
			IAppDiagnosticsService appDiagnosticsService,
			IErrorTracker errorTracker,
			IHashGenerator hashGenerator,
			IFileSystem fileSystem)
		{
			_appDiagnosticsService = appDiagnosticsService.NotNull(nameof(appDiagnosticsService));
			_errorTracker = errorTracker.NotNull(nameof(errorTracker));
			_hashGenerator = hashGenerator.NotNull(nameof(hashGenerator));
			_fileSystem = fileSystem.NotNull(nameof(fileSystem));
		}

		/// <summary>
		/// Delegates straight to the app diagnostics service and adds nothing of its own.
		/// </summary>
		public Task<AppDiagnosticsReport> CollectAsync(CancellationToken cancellationToken)
		{
			return _appDiagnosticsService.CollectAsync(cancellationToken);
		}

		public Task SendErrorAsync(ExceptionInfo exception, AppDiagnosticsReport report)
		{
			var errorData = CreateErrorData(report);
			// The report file goes along as the single attachment, so the file behind
			// report.FileInfo must still exist when this runs.
			return _errorTracker.TrackErrorAsync(exception, new[] { report.FileInfo }, errorData);
		}

		public Task SendCrashAsync(ExceptionInfo exception, AppDiagnosticsReport report)
		{
			var errorData = CreateErrorData(report);
			return _errorTracker.TrackCrashAsync(
				exception,
				new[] { report.FileInfo },
				errorData);
		}

		public Task SaveAsync(string path, AppDiagnosticsReport report)
		{
			// Runs the blocking copy on the thread pool. The last argument lets it overwrite an
			// existing file at path.
			return Task.Run(() => _fileSystem.File.Copy(report.FileInfo.FullName, path, true));
		}

		public async Task<string> SendUserReport(string description, AppDiagnosticsReport report)
		{
			var errorData = CreateErrorData(report);
			// A new hash is made on each call, so two user reports sent with the same description
			// still get different identifiers.
			var hash = _hashGenerator.GenerateHash(4);
			errorData.Add("UniqueSyslogId", hash);

			// The description is wrapped in a DiagnosticReportException so a user report travels
			// the same TrackErrorAsync path as a real error.
			await _errorTracker
				.TrackErrorAsync(new DiagnosticReportException(description).ToExceptionInfo(), new[] { report.FileInfo }, errorData)
				.ConfigureAwait(false);
			// Returned only after tracking completes. A failed send throws here, so no hash is
			// handed out for a report that was never sent.
			return hash;
		}

		private static Dictionary<string, object> CreateErrorData(AppDiagnosticsReport report)
		{
			return new Dictionary<string, object> { { "CollectId", report.CollectId } };
		}
	}
}
