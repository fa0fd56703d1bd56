/*
 * Turns each resume from sleep reported by the power mode events into a TriggerRefreshAuthSession
 * event with the ResumeFromSleep reason. Initialize subscribes to Resumed and Cleanup
 * unsubscribes. Both run under a lock and check the _initialized flag, so repeated calls do
 * nothing and the handler is never attached twice. Event subscribers are managed apart from that
 * lock.
 */
using System;
using Foundation.Common;
using Foundation.Annotations;
using Foundation.Common.Power;


namespace Suite.Service.Account.Auth
{
	sealed internal class RefreshAuthSessionByResumeFromSleepTrigger : IRefreshAuthSessionTrigger
	{
		////////////
		// FIELDS //
		////////////

		readonly IPowerModeEvents _powerModeEvents;
		readonly object           _syncObject;
		
		/// <summary>
		/// Backing delegate for the event, changed only by the compare-and-swap loops in the
		/// accessors.
		/// </summary>
		EventHandler<RefreshAuthSessionTriggerEventArgs>? _triggerRefreshAuthSession;
		bool _initialized;

		////////////////
		// CONSTRUCTS //
		////////////////

		public RefreshAuthSessionByResumeFromSleepTrigger(IPowerModeEvents powerModeEvents)
		{
			Check.NotNull(powerModeEvents, nameof(powerModeEvents));

			_powerModeEvents = powerModeEvents;
			_syncObject      = new();
		}

		/////////////
		// EVENTS //
		///////////

		public event EventHandler<RefreshAuthSessionTriggerEventArgs>? TriggerRefreshAuthSession
		{
			add
			{
				EventHandler<RefreshAuthSessionTriggerEventArgs>? prevHandler;
				EventHandler<RefreshAuthSessionTriggerEventArgs>? currHandler = _triggerRefreshAuthSession;
				// Retries until no other thread replaced the delegate between the read and the
				// swap. A failed exchange returns the newer value, which becomes the next base, so
				// no concurrent change is lost.
				do
				{
					prevHandler = currHandler;
					var newHandler = (EventHandler<RefreshAuthSessionTriggerEventArgs>?)Delegate.Combine(prevHandler, value);
					currHandler = System.Threading.Interlocked.CompareExchange(ref _triggerRefreshAuthSession, newHandler, prevHandler);
				} while (currHandler != prevHandler);
			}
			remove
			{
				EventHandler<RefreshAuthSessionTriggerEventArgs>? prevHandler;
				EventHandler<RefreshAuthSessionTriggerEventArgs>? currHandler = _triggerRefreshAuthSession;
				do
				{
					prevHandler = currHandler;
					// Delegate.Remove drops the last occurrence of value and leaves the list
					// unchanged if value is absent.
					var newHandler = (EventHandler<RefreshAuthSessionTriggerEventArgs>?)Delegate.Remove(prevHandler, value);
					currHandler = System.Threading.Interlocked.CompareExchange(ref _triggerRefreshAuthSession, newHandler, prevHandler);
				} while (currHandler != prevHandler);
			}
		}

		////////////////////
		// PUBLIC METHODS //
		////////////////////

		public void Initialize()
		{
			lock (_syncObject)
			{
				if (_initialized)
				{
					return;
				}

				_powerModeEvents.Resumed += OnResumed;
				_initialized = true;
			}
		}

		public void Cleanup()
		{
			lock (_syncObject)
			{
				if (!_initialized)
				{
					return;
				}

				_powerModeEvents.Resumed -= OnResumed;
				_initialized = false;
			}
		}

		///////////////////////
		// PRIVATE:: METHODS //
		///////////////////////

		void OnResumed(object? sender, EventArgs e)
		{
			// The field is read once for the call, so handlers added or removed during a resume
			// affect only later resumes.
			_triggerRefreshAuthSession.SafeInvoke(this, new RefreshAuthSessionTriggerEventArgs(RefreshAuthSessionTriggerReason.ResumeFromSleep));
		}
	}
}
