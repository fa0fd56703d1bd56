using System;
using System.ComponentModel.Composition;
using SharedAttribute = System.Composition.SharedAttribute;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Common.Threading;
using NLog;

namespace Foundation.SystemInstallation.Msi {
	/// <summary>
	///     Provides state of MSI service
	/// </summary>
	[Export(typeof(IMsiServiceStateProvider)), Shared]
	public sealed class MsiServiceStateProvider : IMsiServiceStateProvider {
		private static readonly ILogger _log = LogManager.GetCurrentClassLogger();

		/// <summary>
		///     Returns <c>true</c> if MSI service is free and ready to accept installation packages. Returns <c>false</c> if
		///     timeout has been elapsed.
		/// </summary>
		/// <param name="timeout">Maximum amount of time to wait for free MSI service</param>
		/// <returns><c>true</c> if MSI service is free, <c>false</c> if timeout has been elapsed</returns>
		public bool WaitServiceFree(TimeSpan timeout) {
			// A zero-timeout check first, so an already free service returns at once without
			// logging.
			if (!MsiHelper.GetInstallerServiceFree(TimeSpan.Zero))
				if (timeout != TimeSpan.Zero) {
					_log.Info("Waiting for MSI service is free for {timeout}", timeout);
					if (!MsiHelper.GetInstallerServiceFree(timeout)) {
						_log.Warn("MSI service isn't free");
						return false;
					}
				} else
					_log.Warn("MSI service isn't free. No timeout is specified so returning");
			return true;
		}

		/// <summary>
		///     Returns <c>true</c> if MSI service is free and ready to accept installation packages. Returns <c>false</c> if
		///     timeout has been elapsed.
		/// </summary>
		/// <param name="timeout">Maximum amount of time to wait for free MSI service</param>
		/// <param name="token">External cancellation token</param>
		/// <returns><c>true</c> if MSI service is free, <c>false</c> if timeout has been elapsed</returns>
		public async Task<bool> WaitServiceFreeAsync(TimeSpan timeout, CancellationToken token) {
			if (!MsiHelper.GetInstallerServiceFree(TimeSpan.Zero))
				if (timeout != TimeSpan.Zero) {
					_log.Info("Waiting for MSI service is free for {timeout}", timeout);
					// Races the blocking wait on a pool thread against cancellation. The first
					// result wins and the other delegate gets its local token cancelled.
					// CancellationToken.None keeps the race itself from being cancelled from
					// outside.
					if (!await TaskServices.WhenAnyCancelRest(new Func<CancellationToken, Task<bool>>[] {
																  localToken =>
																	  Task.Run(() => MsiHelper.GetInstallerServiceFree(timeout), localToken),
																  async localToken => {
																	  // Completes when either the caller's token or the
																	  // race's local token is cancelled. Caller
																	  // cancellation therefore yields false instead of
																	  // throwing.
																	  await TaskServices.WhenCancelled(token, localToken)
																						.ConfigureAwait(false);
																	  return false;
																  }
											  },
											  CancellationToken.None)
								  .ConfigureAwait(false)) {
						_log.Warn("MSI service isn't free");
						return false;
					}
				} else
					_log.Warn("MSI service isn't free. No timeout is specified so returning");
			return true;
		}
	}
}
