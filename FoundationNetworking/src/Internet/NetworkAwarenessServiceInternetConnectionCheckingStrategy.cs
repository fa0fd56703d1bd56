using System;
using System.Globalization;
using System.Runtime.InteropServices;
using NETWORKLIST;
using NLog;

namespace Foundation.Networking.Internet {
	/// <summary>
	///     Implementation of <see cref="IInternetConnectionCheckingStrategy"/> and <see cref="IDisposable"/> using native
	///     Windows' Network Awareness service.
	/// </summary>
	internal sealed class NetworkAwarenessServiceInternetConnectionCheckingStrategy : IInternetConnectionCheckingStrategy, IDisposable {
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The COM object is created on first use, so a Dispose call before any check releases
		/// nothing.
		/// </summary>
		private readonly Lazy<NetworkListManager> networkListManager = new Lazy<NetworkListManager>(() => new NetworkListManager());

		/// <inheritdoc/>
		public bool IsConnectedToInternet {
			get {
				// Makes up to three attempts. Each caught exception is logged and retried, and
				// false is returned only after all three fail.
				for (var i = 0; i < 3; i++) {
					try {
						return networkListManager.Value.IsConnectedToInternet;
					} catch (COMException e) {
						Logger.Error(e);
					} catch (UnauthorizedAccessException e) {
						Logger.Error(e);
					} catch (DllNotFoundException e) {
						// No network awareness service (Mono off Windows): the fallback probe answers.
						Logger.Warn(e);
					} catch (InvalidCastException e) {
						Logger.Error(e, CultureInfo.InvariantCulture, "Checking internet connectivity is failed (try {0})", i);
					}
				}

				return false;
			}
		}

		/// <inheritdoc/>
		public void Dispose() {
			// Releases the COM object only if it was created, because reading Value here would
			// otherwise create an object just to release it.
			if (networkListManager.IsValueCreated)
				Marshal.ReleaseComObject(networkListManager.Value);
		}
	}
}
