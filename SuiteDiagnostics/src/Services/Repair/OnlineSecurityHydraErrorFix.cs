/*
 * Runs hPcmService.exe with the /p argument through the process manager and logs its output, its
 * error text and its exit code, then reports success with a reboot required. If the process cannot
 * be started, it logs an error and returns false with no reboot. After any run that starts, CanFix
 * becomes false and raises a property change, so each instance offers the fix only once. The exit
 * code does not affect the result.
 */
namespace Suite.Diagnostics.Services.Repair
{
	using System;
	using System.Diagnostics;
	using Foundation.Annotations;
	using Foundation.Common;
	using Foundation.Common.Process;
	using NLog;

	internal class OnlineSecurityHydraErrorFix : NotifyPropertyChanged, IOnlineSecurityFix
	{
		private const string ServiceFileName = "hPcmService.exe";
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
		private readonly IProcessManager processManager;
		private bool canFix = true;

		public OnlineSecurityHydraErrorFix(IProcessManager processManager)
		{
			Check.NotNull(processManager, nameof(processManager));

			this.processManager = processManager;
		}

		public bool CanFix
		{
			get => canFix;
			private set => SetProperty(ref canFix, value);
		}

		public bool Fix(out bool rebootRequired)
		{
			// The shell is disabled because redirecting the output streams requires
			// UseShellExecute to be false.
			var needRun = new ProcessStartInfo(ServiceFileName, "/p")
			{
				CreateNoWindow = true,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			
			using(var process = processManager.Start(needRun))
			{
				if(process == null)
				{
					Logger.Error(System.Globalization.CultureInfo.InvariantCulture, "Fix is disabled becouse could not start process {0}", ServiceFileName);

					rebootRequired = false;
					return false;
				}

				// Both streams are drained while the child runs, so a full pipe buffer cannot
				// keep the child from exiting.
				var errTask = process.StandardError.ReadToEndAsync();

				var stringOut = process.StandardOutput.ReadToEnd();

				var stringErr = errTask.Result;

				// -1 means wait with no timeout. Both streams have reached their end here, so this
				// waits for the process to finish and for ExitCode to be available.
				process.WaitForExit(-1);

				if(!string.IsNullOrEmpty(stringOut))
				{
					Logger.Info("{0} out string:{1}{2}", ServiceFileName, Environment.NewLine, stringOut);
				}

				if(!string.IsNullOrEmpty(stringErr))
				{
					Logger.Error("{0} error string:{1}{2}", ServiceFileName, Environment.NewLine, stringErr);
				}

				// A nonzero exit code only raises the log level to Error; the method still returns
				// true below.
				var logLevel = process.ExitCode == 0 ? LogLevel.Info : LogLevel.Error;
				Logger.Log(logLevel, "{0} exitCode: [{1}]", ServiceFileName, process.ExitCode);

				CanFix = false;

				rebootRequired = true;
				return true;
			}	
		}
	}
}
