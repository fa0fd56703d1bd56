using Foundation.Annotations;
using NLog;

namespace Foundation.Networking.Internet {
	/// <summary>
	///     Implementation of <see cref="IInternetConnectionCheckingStrategy" /> which falls to a specified strategy when
	///     the base strategy is failed.
	/// </summary>
	internal sealed class FallbackInternetConnectionCheckingStrategy : IInternetConnectionCheckingStrategy {
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		#region Fields

		private readonly IInternetConnectionCheckingStrategy baseStrategy;
		private readonly IInternetConnectionCheckingStrategy fallbackStrategy;

		#endregion

		/// <summary>
		///     Initializes a new instance of the <see cref="FallbackInternetConnectionCheckingStrategy" /> class.
		/// </summary>
		/// <param name="baseStrategy">The base strategy.</param>
		/// <param name="fallbackStrategy">The fallback strategy.</param>
		public FallbackInternetConnectionCheckingStrategy([NotNull] IInternetConnectionCheckingStrategy baseStrategy,
		                                                  [NotNull] DnsProbeInternetConnectionCheckingStrategy fallbackStrategy) {
			this.baseStrategy = Check.NotNull(baseStrategy, nameof(baseStrategy));
			this.fallbackStrategy = Check.NotNull(fallbackStrategy, nameof(fallbackStrategy));
		}

		#region IInternetConnectionCheckingStrategy implementations

		/// <inheritdoc />
		public bool IsConnectedToInternet {
			get {
				// The fallback is queried only when the base strategy reports false, because ||
				// short-circuits. A true result from the base skips the DNS probe and its delay of
				// up to 500 ms.
				bool result = baseStrategy.IsConnectedToInternet || fallbackStrategy.IsConnectedToInternet;
				Logger.Trace(@"{0}: {1}", nameof(IsConnectedToInternet), result);
				return result;
			}
		}

		#endregion
	}
}
