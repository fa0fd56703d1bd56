using System;
using Foundation.Annotations;

namespace Suite.Diagnostics
{
	/// <summary>
	/// The tool's command line. "fullMode=false" (the installer's) limits the tool to sending or
	/// saving a report; no such argument (the client's About screen) gives the full tool. "0 file" or
	/// "1 file" (the diagnostics launcher's) asks for the error or crash saved in the file to be sent
	/// with a report, without a window.
	/// </summary>
	internal sealed class RunOptions : IRunOptions
	{
		private const string FullModeArgument = "fullMode=";

		public RunOptions(string[] args)
		{
			Check.NotNull(args, nameof(args));

			FullMode = true;
			foreach (var arg in args)
			{
				if (arg.StartsWith(FullModeArgument, StringComparison.OrdinalIgnoreCase)
					&& bool.TryParse(arg.Substring(FullModeArgument.Length), out var fullMode))
				{
					FullMode = fullMode;
				}
			}

			if (args.Length == 2 && (args[0] == "0" || args[0] == "1"))
			{
				IsCrash = args[0] == "1";
				ExceptionFile = args[1];
			}
		}

		public bool FullMode { get; }

		/// <summary>
		/// The JSON file holding the exception to report, or null when the tool opens its window.
		/// </summary>
		public string? ExceptionFile { get; }

		public bool IsCrash { get; }
	}
}
