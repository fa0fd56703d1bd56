/*
 * Logs the running on-demand scan's progress once a minute. Initialize subscribes to scan events:
 * Started starts a shared timer, and Canceled or Completed stop it. Paused and Resumed toggle a
 * flag that mutes ticks without stopping the timer. Dispose unsubscribes and waits for pending
 * timer callbacks.
 */
using System;
using System.Globalization;
using System.Threading;

using Calvotor.Abstractions.OnDemandScan;

using Foundation.Annotations;
using Foundation.Composition;

using NLog;

namespace Suite.Service.Av.Internal
{
	internal class CurrentScanInfoLoggingService : IContainerScopeService, IDisposable
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		private static readonly TimeSpan LoggingInterval = TimeSpan.FromMinutes( 1.0 );

		private readonly ICurrentScanInfoService m_CurrentScanInfoService;
		private readonly IOnDemandScanEvents m_OnDemandScanEvents;

		private readonly Timer m_LoggingTimer;

		/// <summary>
		/// Set by Paused and cleared by Resumed; while it is true the timer keeps ticking but logs
		/// nothing.
		/// </summary>
		private bool m_PauseRequested = false;
		/// <summary>
		/// An int so that Dispose can flip it atomically with Interlocked.Exchange; 0 means live
		/// and 1 means disposed.
		/// </summary>
		private int m_IsDisposed = 0;

		public CurrentScanInfoLoggingService( ICurrentScanInfoService currentScanInfoService, IOnDemandScanEvents onDemandScanEvents )
		{
			m_CurrentScanInfoService = Check.NotNull( currentScanInfoService, nameof( currentScanInfoService ) );
			m_OnDemandScanEvents = Check.NotNull( onDemandScanEvents, nameof( onDemandScanEvents ) );
			// The single-argument Timer constructor leaves the timer stopped until StartLogging
			// sets a schedule.
			m_LoggingTimer = new Timer( LoggingTimerTick );
		}

		public void Initialize()
		{
			m_OnDemandScanEvents.Started += HandleScanStarted;
			m_OnDemandScanEvents.Resumed += HandleScanResumed;
			m_OnDemandScanEvents.Paused += HandleScanPaused;
			m_OnDemandScanEvents.Canceled += HandleScanCanceled;
			m_OnDemandScanEvents.Completed += HandleScanCompleted;
		}

		public void Dispose()
		{
			// Exchange returns the old value, so only the first Dispose call runs the teardown.
			if( Interlocked.Exchange( ref m_IsDisposed, 1 ) == 0 )
			{
				m_OnDemandScanEvents.Started -= HandleScanStarted;
				m_OnDemandScanEvents.Resumed -= HandleScanResumed;
				m_OnDemandScanEvents.Paused -= HandleScanPaused;
				m_OnDemandScanEvents.Canceled -= HandleScanCanceled;
				m_OnDemandScanEvents.Completed -= HandleScanCompleted;

				using( var handle = new ManualResetEvent( false ) )
				{
					// The handle is signaled once queued callbacks finish, so waiting on it means
					// no tick runs after Dispose returns.
					m_LoggingTimer.Dispose( handle );

					handle.WaitOne();
				}
			}
		}

		private void HandleScanStarted( object sender, OnDemandScanStartedEventArgs e )
		{
			StartLogging();
		}

		private void HandleScanResumed( object sender, OnDemandScanResumedEventArgs e )
		{
			m_PauseRequested = false;
		}

		private void HandleScanPaused( object sender, OnDemandScanPausedEventArgs e )
		{
			m_PauseRequested = true;
		}

		private void HandleScanCanceled( object sender, OnDemandScanDetailsEventArgs e )
		{
			EndLogging();
		}

		private void HandleScanCompleted( object sender, OnDemandScanDetailsEventArgs e )
		{
			EndLogging();
		}

		private void LoggingTimerTick( object state )
		{
			if( !m_PauseRequested )
			{
				CurrentScanInfo scanInfo = m_CurrentScanInfoService.CurrentScanInfo;

				// P2 in the invariant culture renders a Progress of 0.5 as "50.00 %".
				Logger.Info( CultureInfo.InvariantCulture, "{0}: {1:P2}, {2}: {3}, {4}: {5}", "Scan progress", scanInfo.Progress, "processed files", scanInfo.FilesScannedCount, "elapsed time", scanInfo.ElapsedTime );
			}
		}

		private void StartLogging()
		{
			// The first log comes one minute after the scan starts and then every minute; calling
			// this again restarts that schedule.
			m_LoggingTimer.Change( LoggingInterval, LoggingInterval );
		}

		private void EndLogging()
		{
			// Infinite due time and period stop the timer but keep it, so the next Started reuses
			// it.
			m_LoggingTimer.Change( Timeout.Infinite, Timeout.Infinite );
		}
	}
}
