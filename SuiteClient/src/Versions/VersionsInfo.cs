/*
 * Exposes the latest engine details as an observable collection: each AvEngineInfoCallback
 * replaces the whole list with its Details. A root action runs on communication invalidation and
 * waits for the next such callback. The callback subscription and the registration are both held
 * in one bag that Dispose releases.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Collections;
using Foundation.Common.Reactive;
using Foundation.Rpc.Client;
using Suite.Client.Communication;
using Suite.Common.Communication;
using Suite.Common.Communication.Callbacks;
using System;
using System.Threading.Tasks;

namespace Suite.Client.Versions {
	sealed class VersionsInfo : NotifyPropertyChanged, IVersionsInfo, IDisposable {
		readonly DisposableBag disposableBag_;
		readonly ObservableList<EngineInfoDetailsItem> engineInfoDetails_;

		public VersionsInfo( ICommunicationInvalidatedActions communicationInvalidatedActions, ICallbackObservable callbackObservable ) {
			Check.NotNull( callbackObservable, nameof( callbackObservable ) );
			Check.NotNull( communicationInvalidatedActions, nameof( communicationInvalidatedActions ) );

			disposableBag_ = new DisposableBag( 1 );

			engineInfoDetails_ = new ObservableList<EngineInfoDetailsItem>();

			var avEngineInfoCallbackObservable = callbackObservable.GetObservable<AvEngineInfoCallback>();
			disposableBag_.Add( avEngineInfoCallbackObservable.Subscribe( OnAvEngineInfo ) );

			// The action's task completes only when the next AvEngineInfoCallback arrives, not at
			// once, so waiting on it means waiting for fresh engine details.
			disposableBag_.Add( communicationInvalidatedActions.RegisterRootAction( async () => {
				await avEngineInfoCallbackObservable.GetNextAsync().ConfigureAwait( false );
			} ) );
		}


		public IObservableReadOnlyCollection<EngineInfoDetailsItem> EngineInfoDetails => engineInfoDetails_;

		/// <summary>
		/// The callback's whole Details collection goes to Reset in one call, instead of items
		/// being added one by one.
		/// </summary>
		void OnAvEngineInfo( AvEngineInfoCallback e ) {
			engineInfoDetails_.Reset( e.Details );
		}

		public void Dispose() {
			disposableBag_.Dispose();
		}
	}
}
