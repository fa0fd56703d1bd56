/*
 * Launches TotalCleaner from the install location found in the registry, elevated through the
 * injected process manager. A missing location or a process that fails to start is logged and the
 * method returns quietly, while any exception thrown on the way is rethrown as an
 * InvalidOperationException.
 */
using Foundation.Annotations;
using Foundation.Common.Process;
using NLog;
using Suite.Client.Helpers;
using System;

namespace Suite.Client.Launchers;

/// <inheritdoc cref="ITotalCleanerLauncherService" />
internal sealed partial class TotalCleanerLauncherService : ITotalCleanerLauncherService
{
	#region Methods

	public bool IsTotalCleanerInstalled()
	{
		return RegistryHelper.IsProgramInstalled(TotalCleanerName);
	}

	public void StartTotalCleaner()
	{
		try
		{
			var totalCleanerInfoLocation = RegistryHelper.GetInstallLocation(TotalCleanerName);
			// A null or empty location means there is no usable install entry, so nothing is
			// started.
			if (string.IsNullOrEmpty(totalCleanerInfoLocation))
			{
				_logger.Error($"totalCleaner registry value not found.");
				return;
			}
			// The "runas" verb only takes effect when UseShellExecute is true.
			var processStartInfo = new System.Diagnostics.ProcessStartInfo(System.IO.Path.Combine(totalCleanerInfoLocation, TotalCleanerExe))
			{
				UseShellExecute = true,
				Verb = "runas"
			};
			// Disposing the Process object releases only the handle; the launched program keeps
			// running.
			using (var process = _processManager.Start(processStartInfo))
				if (process == null)
				{
					_logger.Error($"Unable to start TotalCleaner");
					return;
				}
		}
		catch (Exception error)
		{
			// The caught exception's text is formatted into the resource message.
			throw new InvalidOperationException(string.Format(Properties.Resources.TotalCleanerFailedToStartFormat, error));
		}
	}
	#endregion Methods

	#region Construction

	/// <summary>
	/// Initializes a new instance of the <see cref="TotalCleanerLauncherService"/> class.
	/// </summary>
	/// <param name="processManager">The process manager that will be used to start new processes.</param>
	/// <exception cref="ArgumentNullException"><paramref name="processManager"/> can not be <see langword="null"/>.​</exception>
	public TotalCleanerLauncherService(IProcessManager processManager)
	{
		Check.NotNull(processManager, nameof(processManager));

		_processManager = processManager;
	}
	#endregion Construction

	#region Fields

	private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

	private readonly IProcessManager _processManager;
	#endregion Fields
}
