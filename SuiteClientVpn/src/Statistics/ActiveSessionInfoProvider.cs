using System;
using Foundation.Rpc.Client;
using Foundation.Common.Reactive;
using Foundation.Annotations;
using System.Diagnostics.CodeAnalysis;
using Foundation.Common;
using Foundation.Rpc;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Common.Vpn.Statistics;

namespace Suite.Client.Vpn.Statistics
{
	/// <summary>
	/// Implements the <see cref="IActiveSessionInfoProvider"/> interface.
	/// </summary>
	internal sealed class ActiveSessionInfoProvider : NotifyPropertyChanged, IActiveSessionInfoProvider, IDisposable
	{
		/// <summary>
		/// The item containing all registered handlers and actions.
		/// </summary>
		private readonly DisposableBag disposables = new();

		/// <summary>
		/// Follows the service's callbacks from construction on; Dispose stops following them.
		/// </summary>
		public ActiveSessionInfoProvider(ICallbackObservable callbackObservable)
		{
			Check.NotNull(callbackObservable, nameof(callbackObservable));

			disposables.Add(callbackObservable.GetObservable<ActiveSessionInfoCallback>().Subscribe(OnActiveSessionInfo));
		}
		
		/// <summary>
		/// The session info.
		/// </summary>
		private VpnSessionInfo? sessionInfo;

		/// <summary>
		/// Gets the session information.
		/// </summary>
		public VpnSessionInfo? SessionInfo
		{
			get => sessionInfo;
			// SetProperty raises a property change notification only when the reference differs
			// from the stored one.
			private set => SetProperty(ref sessionInfo, value);
		}

		/// <summary>
		/// Handles active session information.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnActiveSessionInfo(ActiveSessionInfoCallback e)
		{
			// A callback can carry null, which clears the active session.
			SessionInfo = e.SessionInfo;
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
