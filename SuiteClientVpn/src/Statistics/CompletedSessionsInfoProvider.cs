using System;
using Foundation.Rpc.Client;
using Foundation.Common.Reactive;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Collections;
using Foundation.Rpc;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Common.Vpn.Statistics;

namespace Suite.Client.Vpn.Statistics
{
	/// <summary>
	/// Implements the <see cref="ICompletedSessionsInfoProvider"/> interface.
	/// </summary>
	internal sealed class CompletedSessionsInfoProvider : ICompletedSessionsInfoProvider, IDisposable
	{
		/// <summary>
		/// The item containing all registered handlers and actions.
		/// </summary>
		private readonly DisposableBag disposables = new();

		/// <summary>
		/// Follows the service's callbacks from construction on; Dispose stops following them.
		/// </summary>
		public CompletedSessionsInfoProvider(ICallbackObservable callbackObservable)
		{
			Check.NotNull(callbackObservable, nameof(callbackObservable));

			disposables.Add(callbackObservable.GetObservable<CompletedSessionsInfoChangedCallback>().Subscribe(OnCompletedSessionsInfoChanged));
		}

		/// <summary>
		/// The collection of completed sessions.
		/// </summary>
		private readonly ObservableList<VpnSessionInfo> sessions = new();

		/// <summary>
		/// Gets the completed sessions.
		/// </summary>
		public IObservableReadOnlyCollection<VpnSessionInfo> Sessions => sessions;

		/// <summary>
		/// Handles completed VPN sessions.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnCompletedSessionsInfoChanged(CompletedSessionsInfoChangedCallback e)
		{
			// The whole list is replaced with the service's snapshot on every callback, not
			// merged, so sessions absent from it disappear.
			sessions.Reset(e.Sessions);
		}

		/// <summary>
		/// Releases all resources owned by this instance.
		/// </summary>
		public void Dispose()
		{
			disposables.Dispose();
		}
	}
}
