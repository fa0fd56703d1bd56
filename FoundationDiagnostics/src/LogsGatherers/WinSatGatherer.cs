/*
 * Copies WinSAT XML result files from the Windows DataStore folder into the diagnostics backup
 * directory and yields an entry for each file that exists at its destination. Source files are
 * first grouped by their name with the underscore-separated digit runs removed. Only the file
 * whose name sorts last in each group is copied. Copy failures are logged as warnings and do not
 * stop the enumeration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using System.Runtime.CompilerServices;

namespace Foundation.Diagnostics.LogsGatherers
{
	internal sealed class WinSatGatherer : LogFilesGathererBase
	{
		private static readonly ILogger Logger;
		private static readonly Regex TrailingDigitsRegex;
		private readonly string _winSatLogsPath;

		public WinSatGatherer(IFileSystem fileSystem)
			: base(fileSystem)
		{
			_winSatLogsPath = fileSystem.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Performance", "WinSAT", "DataStore");
		}

		protected override async IAsyncEnumerable<FileGathererEntry> CollectAsyncCore(Backup.IDiagnosticsBackup backup, [EnumeratorCancellation] CancellationToken token)
		{
			// This gives the async iterator an await, since all of the work below is synchronous.
			await Task.CompletedTask;

			foreach (var file in EnumerateFilesIgnoringDirectoryExceptions(_winSatLogsPath, "*.xml"))
			{
				var destinationFileName = FileSystem.Path.Combine(backup.Directory.FullName, file.Name);
				var destFile = FileSystem.FileInfo.FromFileName(destinationFileName);
				try
				{
					// If the copy throws, for example because the destination already exists, only
					// a warning is logged. The existence check below still decides whether an
					// entry is yielded.
					file.CopyTo(destinationFileName);
				}
				catch (Exception ex)
				{
					Logger.Warn(ex);
				}

				if (destFile.Exists)
				{
					yield return new FileGathererEntry(destFile, string.Empty);
				}
			}
		}

		private static string CleanupDataStoreFilename(IFileInfo file)
		{
			var match = TrailingDigitsRegex.Match(file.Name);
			// A name that the pattern does not match becomes its own grouping key.
			return match == null || !match.Success ? file.Name : match.Groups["name"].Value;
		}

		private IEnumerable<IFileInfo> EnumerateFilesIgnoringDirectoryExceptions(string path, string searchPattern)
		{
			var directory = FileSystem.DirectoryInfo.FromDirectoryName(path);
			if (!directory.Exists)
				yield break;

			var items = directory.EnumerateFiles(searchPattern, SearchOption.TopDirectoryOnly)
				.GroupBy(file => CleanupDataStoreFilename(file))
				.Select(group => group.OrderByDescending(file => file.Name).First());

			foreach (var file in items)
			{
				if (!file.Exists)
					continue;

				yield return file;
			}
		}

		static WinSatGatherer()
		{
			Logger = LogManager.GetCurrentClassLogger();
			// The "name" group captures the text before the three underscore-led digit runs, and
			// the "extension" group captures the rest.
			TrailingDigitsRegex = new Regex(@"(?<name>\S+)_\d*_\d*_\d*(?<extension>.\S+)", RegexOptions.Compiled);
		}
	}
}
