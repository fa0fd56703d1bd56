using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common.Extensions;
using Microsoft.Win32;
using NLog;

namespace Foundation.Networking.Internet {
	/// <summary>
	///     Implementation of <see cref="IInternetConnectionCheckingStrategy"/> and <see cref="IInternetAvailabilityChecker"/>
	///     which based on DNS probing.
	/// </summary>
	internal sealed class DnsProbeInternetConnectionCheckingStrategy : IInternetConnectionCheckingStrategy,
	                                                                   IInternetAvailabilityChecker {
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		#region Fields

		private readonly IPAddress answerAwaitedContent;
		private readonly string dnsAwaitedHost;

		#endregion

		/// <summary>
		///     Initializes a new instance of the <see cref="DnsProbeInternetConnectionCheckingStrategy"/> class. 
		///     The values of <see cref="dnsAwaitedHost"/> and <see cref="answerAwaitedContent"/> are taken from the Windows registry.
		/// </summary>
		public DnsProbeInternetConnectionCheckingStrategy() {
			// Both registry values must be present and the content must parse as an IP address;
			// otherwise the built-in probe host and address are used together, so host and
			// expected address always come from the same source.
			if (ReadNlaConfig(out var dnsProbeHost, out var dnsProbeContent) &&
			    IPAddress.TryParse(dnsProbeContent, out var probeContent)) {
				dnsAwaitedHost = dnsProbeHost;
				answerAwaitedContent = probeContent;
				Logger.Debug("Initialized with {0} {1}.", dnsAwaitedHost, answerAwaitedContent);
			}
			else {
				dnsAwaitedHost = @"dns.msftncsi.com";
				answerAwaitedContent = IPAddress.Parse(@"131.107.255.255");
				Logger.Debug("Nlaex settings not found. Using the default ones.");
			}
		}

		#region IInternetConnectionCheckingStrategy implementations

		/// <inheritdoc />
		public bool IsConnectedToInternet {
			get {
				// Blocks the caller until the probe finishes or 500 ms pass, whichever comes
				// first, so a slow or hanging DNS lookup reads as not connected.
				var result = CheckInternetConnectionAsync(TimeSpan.FromMilliseconds(500)).GetAwaiter().GetResult();
				Logger.Trace(@"{0}: {1}", nameof(IsConnectedToInternet), result);
				return result;
			}
		}

		#endregion

		#region IInternetAvailabilityChecker implementations

		/// <inheritdoc />
		public async Task<bool> CheckInternetConnectionAsync(TimeSpan timeout) {
			using var cts = new CancellationTokenSource();
			// The delay task always yields false, so a timeout looks the same as a failed probe.
			// The probe task is not cancelled and may keep running after a timeout.
			var task = await Task.WhenAny(PerformDnsProbing(), WaitSomeTime(timeout, cts.Token)).ConfigureAwait(false);
			try {
				return await task.ConfigureAwait(false);
			} finally {
				// Cancels the delay once the probe has won, so the timer does not stay pending
				// until the full timeout has passed.
				cts.Cancel();
			}
		}

		#endregion

		/// <summary>
		/// Cancellation is swallowed, so this task never faults and the awaited WhenAny result
		/// stays false.
		/// </summary>
		private static async Task<bool> WaitSomeTime(TimeSpan timeout, CancellationToken token) {
			try {
				await Task.Delay(timeout, token).ConfigureAwait(false);
			}
			catch (TaskCanceledException) {
				// Nothing to do.
			}

			return false;
		}

		/// <summary>
		///     Reads NLA-ef settings from the Windows registry.
		/// </summary>
		/// <param name="dnsProbeHost">
		///     When this method returns, contains the value which is associated with <c>"ActiveWebProbeHost"</c> value. This
		///     parameter is passed uninitialized.
		/// </param>
		/// <param name="dnsProbeContent">
		///     When this method returns, contains the value which is associated with <c>"ActiveWebProbeContent"</c> value.
		///     This parameter is passed uninitialized.
		/// </param>
		/// <returns>
		///     <c>true</c> If the value of <see cref="dnsProbeHost" /> and <see cref="dnsProbeContent" /> were read successfully.
		///     If any of those values fails to get read then the method returns <c>false</c>.
		/// </returns>
		private static bool ReadNlaConfig([MaybeNullWhen(false)] out string dnsProbeHost,
		                                  [MaybeNullWhen(false)] out string dnsProbeContent) {
			Logger.Trace(@"Reading NLed configs.");
			try {
				using var networkListKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\NetworkList\NlaSvc");
				if (networkListKey != null) {
					dnsProbeHost = networkListKey.GetValue(@"ActiveWebProbeHost") as string;
					dnsProbeContent = networkListKey.GetValue(@"ActiveWebProbeContent") as string;
					// An empty string counts the same as a missing value, so the defaults are
					// used.
					return !dnsProbeHost.IsNullOrEmpty() && !dnsProbeContent.IsNullOrEmpty();
				}
			} catch (Exception e) when (e is SecurityException || e is IOException || e is UnauthorizedAccessException) {
				Logger.Warn(e);
			}

			// Reached when the key is missing or one of the caught exceptions occurs; other
			// exception types propagate to the constructor.
			Logger.Warn(@"Reading NlaSvc configs has been failed.");
			dnsProbeHost = dnsProbeContent = null;
			return false;
		}

		/// <summary>
		///     Check if internet is connected using DNS probing.
		///     One of the addresses resolved for <see cref="dnsAwaitedHost"/> must be <see cref="answerAwaitedContent"/>.
		/// </summary>
		/// <returns><c>true</c> if internet is connected; otherwise <c>false</c>.</returns>
		private async Task<bool> PerformDnsProbing() {
			try {
				var host = await Dns.GetHostEntryAsync(dnsAwaitedHost).ConfigureAwait(false);
				// Every resolved address is compared. An empty address list contains no match,
				// so the result is false.
				return host.AddressList.Any(address => answerAwaitedContent.Equals(address));
			} catch (SocketException) {
				return false;
			}
		}
	}
}
