/*
 * Provides one shared pass-through filter that returns the given file sequence unchanged, so every
 * gathered log file is kept.
 */
using System.Collections.Generic;
using System.IO.Abstractions;

namespace Foundation.Diagnostics.LogsGatherers.Filters
{
	public class DefaultLogFilesFilter : ILogFilesFilter
	{
		public static readonly DefaultLogFilesFilter Instance = new DefaultLogFilesFilter();

		public IEnumerable<IFileInfo> FilterResults(IEnumerable<IFileInfo> files)
		{
			return files;
		}
	}
}
