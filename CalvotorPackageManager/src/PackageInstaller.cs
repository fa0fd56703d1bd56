/*
 * Downloads a zip package over HTTP into memory, resuming after dropped connections, then replaces
 * the installer's target folder with the archive's contents. Download first asks GetDownloadSize
 * for the total length, sizes a MemoryStream to exactly that, and then calls DownloadInternal
 * repeatedly with a byte offset until the received count matches. DownloadInternal swallows some
 * connectivity failures and returns however many bytes it wrote, so Download can wait for internet
 * access and continue from there. Install is a separate entry point that wraps the subclass's
 * InstallInternal with logging.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Web;
using Foundation.Networking;
using NLog;
using FileSystem = System.IO.Abstractions.FileSystem;

namespace Calvotor.PackageManager
{
	public abstract class PackageInstaller : IPackageInstaller
	{
		private readonly INetworkConnectivityProvider _networkConnectivityProvider;
		private readonly string                       _name;
		private readonly string                       _targetPath;
		private readonly IFileSystem                  _fileSystem;
		private readonly ILogger                      _logger;

		static PackageInstaller()
		{
			// Runs once per process before any instance exists, and sets the protocol for every
			// ServicePointManager-based connection, not just this class's.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
		}

		protected PackageInstaller(string name, string targetPath, IFileSystem fileSystem, INetworkConnectivityProvider networkConnectivityProvider)
		{
			_name = Check.NotEmpty(name, nameof(name));
			// The raw target path is only validated; the stored path gets the installer name
			// appended below.
			Check.NotEmpty(targetPath, nameof(targetPath));
			_fileSystem = Check.NotNull(fileSystem, nameof(fileSystem));
			_networkConnectivityProvider = Check.NotNull(networkConnectivityProvider, nameof(networkConnectivityProvider));
			// Resolves to the FileSystem property, so it needs _fileSystem assigned on the line
			// above; for example, "C:\pkgs" and "tool" give "C:\pkgs\tool".
			_targetPath = FileSystem.Path.Combine(targetPath, name);
			// Named after the runtime type, so each subclass logs under its own name.
			_logger = LogManager.GetLogger(GetType().ToString());
		}

		public virtual Boolean ShouldStopFurtherUpdates => false;

		protected internal String Name => _name;

		protected String TargetPath => _targetPath;

		protected IFileSystem FileSystem => _fileSystem;

		protected ILogger Logger => _logger;

		protected abstract Task InstallInternal(Package package);

		public virtual Boolean ShouldInstall(Package package, Version installedVersion)
		{
			Check.NotNull(package, nameof(package));
			_logger.Trace(CultureInfo.InvariantCulture, "{0} - {1}: {2}, {3}: {4}, {5}: {6}", nameof(ShouldInstall), nameof(package.Name), package.Name, nameof(package.Version), package.Version, nameof(installedVersion), installedVersion);
			// Strictly greater: an equal version is not reinstalled.
			return package.Version > installedVersion;
		}

		internal async Task Download(Package package, IProgress<Double> progress, CancellationToken token)
		{
			Check.NotNull(package, nameof(package));
			Check.NotNull(progress, nameof(progress));
			Uri uri = Check.NotNull(package.Link, nameof(package.Link));
			_logger.Info(CultureInfo.InvariantCulture, "{0} - {1}: {2} v{3}", nameof(Download), Name, package.Name, package.Version);
			try
			{
				_logger.Info(CultureInfo.InvariantCulture, "{0} - {1}", nameof(Download), package.Link);
				using (HttpClient client = new HttpClientBuilder().Build())
				{
					// The HEAD length is treated as the whole file size for all later checks.
					Int64 remaining = await GetDownloadSize(client, uri, token).ConfigureAwait(false);
					_logger.Info(CultureInfo.InvariantCulture, "{0} - Filesize: {1}", nameof(Download), remaining);

					// The stream's Capacity doubles as the expected total that DownloadInternal
					// checks each response against.
					using (MemoryStream stream = new MemoryStream((Int32) remaining))
					{
						IProgress<Double> filteredProgress = progress.Filter(ProgressFilter.DecimalDouble);

						Int64 position = 0;
						while (true)
						{
							// Each pass asks for the bytes from position onward and returns what
							// it actually wrote, even after an interruption.
							position += await DownloadInternal(client, uri, stream, filteredProgress, position, token).ConfigureAwait(false);

							if (position == remaining)
							{
								break;
							}

							// A positive count that overshoots the HEAD size means the pieces
							// don't add up, so the data is rejected.
							if (position > remaining)
							{
								throw new PackageManagerException(String.Format("Wrote too much. Got {0} bytes but expected {1}", position, remaining));
							}

							// While connected, the next pass starts at once; otherwise it blocks
							// until connectivity returns or the token is cancelled.
							if (!_networkConnectivityProvider.IsConnectedToInternet)
							{
								await _networkConnectivityProvider.WaitForInternetConnection(token).ConfigureAwait(false);
							}
						}

						// Reported on the unfiltered progress so the final value gets through.
						progress.Report(100);

						_logger.Info(CultureInfo.InvariantCulture, "{0} - {1} - Download succeeded", nameof(Download), package.Link);

						// Writing left the position at the end; the archive must read from the
						// start.
						stream.Seek(0, SeekOrigin.Begin);

						// leaveOpen is true because the outer using owns and disposes the stream.
						using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read, true))
						{
							try
							{
								// Removes the old install recursively so no stale files remain; a
								// folder that doesn't exist yet is fine.
								_fileSystem.Directory.Delete(TargetPath, true);
							}
							catch (DirectoryNotFoundException)
							{
							}

							_logger.Info(CultureInfo.InvariantCulture, "{0} - {1} - Extracting files", nameof(Download), TargetPath);
							archive.ExtractToDirectory(TargetPath);
							_logger.Info(CultureInfo.InvariantCulture, "{0} - {1} - Extracting files - Done", nameof(Download), TargetPath);
							_logger.Info(CultureInfo.InvariantCulture, "{0} - {1}: {2} v{3} installed", nameof(Download), Name, package.Name, package.Version);
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation propagates without being logged as an error.
				throw;
			}
			catch (Exception ex)
			{
				_logger.Error(ex, CultureInfo.InvariantCulture, "{0} - {1} v{2}", nameof(Download), package.Name, package.Version);
				throw;
			}
		}

		private async Task<Int64> DownloadInternal(HttpClient client, Uri uri, MemoryStream stream, IProgress<Double> progress, Int64 offset, CancellationToken token)
		{
			Int64 read = 0;

			try
			{
				using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, uri))
				{
					// Open-ended range "bytes=offset-" requests everything from the resume point
					// to the end.
					request.Headers.Range = new RangeHeaderValue(offset, null);

					// Only headers are awaited, so the body is streamed in chunks rather than
					// buffered.
					using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
					{
						response.EnsureSuccessStatusCode();

						using (Stream input = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
						{
							if (response.Content.Headers.ContentLength is var actualRemaining
							    && actualRemaining == null)
							{
								throw new PackageManagerException("The ContentLength returned is null");
							}

							Int64 remaining = actualRemaining.GetValueOrDefault();

							// The server must send exactly the missing tail: with capacity 10000
							// and offset 4000 it must report 6000.
							if (remaining != stream.Capacity - offset)
							{
								throw new PackageManagerException(String.Format("Client reported a different length than the one requested. Reported {0} - Requested: {1}", remaining, stream.Capacity));
							}

							Byte[] buffer = new Byte[8192];

							// Later chunks are written at the resume point, so earlier bytes stay
							// in place.
							stream.Seek(offset, SeekOrigin.Begin);

							while (read < remaining)
							{
								// Each read is given a one-minute limit in addition to the token.
								Int32 chunk = await input.ReadAsync(buffer, 0, buffer.Length, TimeSpan.FromMinutes(1), token).ConfigureAwait(false);

								// An empty read ends this pass early; the short count makes
								// Download request the remainder.
								if (chunk == 0)
								{
									_logger.Error(nameof(FileStream.ReadAsync) + "() returned 0 - this should never happen");
									break;
								}

								await stream.WriteAsync(buffer, 0, chunk, token).ConfigureAwait(false);
								read += chunk;

								// Progress is a percentage of the whole file: position 5000 of
								// capacity 20000 reports 25.
								progress.Report((Double) stream.Position / stream.Capacity * 100);
							}
						}
					}
				}
			}
			catch (IOException ex) when (!_networkConnectivityProvider.IsConnected || !_networkConnectivityProvider.IsConnectedToInternet || ex.InnerException is SocketException)
			{
				// These handlers keep the partial count and return it so Download can resume;
				// other exceptions, including ones that fail these filters, propagate.
				_logger.Error(CultureInfo.InvariantCulture, "{0} - {1} - Disconnected - Resuming in progress", nameof(DownloadInternal), nameof(IOException));
			}
			catch (TimeoutException)
			{
				_logger.Error(CultureInfo.InvariantCulture, "{0} - {1} - Resuming in progress", nameof(DownloadInternal), nameof(TimeoutException));
			}
			catch (HttpRequestException) when (!_networkConnectivityProvider.IsConnected || !_networkConnectivityProvider.IsConnectedToInternet)
			{
				_logger.Error(CultureInfo.InvariantCulture, "{0} - {1} - Resuming in progress", nameof(DownloadInternal), nameof(HttpRequestException));
			}

			// Zero when the failure came before any bytes were written.
			return read;
		}

		private static async Task<Int64> GetDownloadSize(HttpMessageInvoker client, Uri uri, CancellationToken token)
		{
			using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, uri))
			using (HttpResponseMessage response = await client.SendAsync(request, token).ConfigureAwait(false))
			{
				response.EnsureSuccessStatusCode();

				// Without a length the in-memory buffer can't be sized, so the download can't
				// proceed.
				if (response.Content.Headers.ContentLength is var remaining
				    && remaining == null)
				{
					throw new PackageManagerException("The ContentLength returned is null");
				}

				return remaining.GetValueOrDefault();
			}
		}

		internal async Task Install(Package package)
		{
			// Install doesn't download or extract; it only runs the subclass step and logs before,
			// around and after it.
			_logger.Trace(CultureInfo.InvariantCulture, "{0} - {1}: {2} v{3}", nameof(Install), _name, package.Name, package.Version);

			try
			{
				_logger.Trace(CultureInfo.InvariantCulture, "{0} - {1}: {2} v{3}", nameof(Install), _name, package.Name, package.Version);
				await InstallInternal(package).ConfigureAwait(false);
				_logger.Trace(CultureInfo.InvariantCulture, "{0} - {1}: {2} v{3}", nameof(Install), _name, package.Name, package.Version);
			}
			catch (Exception e)
			{
				// The exception is logged at trace level and then rethrown unchanged to the
				// caller.
				_logger.Trace(CultureInfo.InvariantCulture, "Trouble installing {0} v{1}{2}{3}", package.Name, package.Version, Environment.NewLine, e);
				throw;
			}
		}
	}
}
