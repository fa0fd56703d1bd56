using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Time;
using Foundation.Vpn;
using Foundation.Vpn.BandwidthLimit;

namespace Suite.Service.Vpn.Statistics
{
	/// <summary>
	/// The user's VPN traffic by day: each ended session's counters are added to the day it ended.
	/// </summary>
	internal sealed class UserTrafficService : IUserTrafficService, IDisposable
	{
		/// <summary>
		/// Subscribed in the constructor and removed in Dispose, so totals are only gathered while
		/// this instance is alive.
		/// </summary>
		private readonly IVpnSessionEvents m_SessionEvents;
		private readonly ICalendarTimeService m_CalendarTimeService;
		/// <summary>
		/// Keyed by calendar date with no time part, so there is one entry per day and the entries
		/// stay in ascending date order.
		/// </summary>
		private readonly SortedDictionary<DateTime, UserTrafficStatistics> m_Days = new SortedDictionary<DateTime, UserTrafficStatistics>();

		public UserTrafficService(IVpnSessionEvents sessionEvents, ICalendarTimeService calendarTimeService)
		{
			m_SessionEvents = Check.NotNull(sessionEvents, nameof(sessionEvents));
			m_CalendarTimeService = Check.NotNull(calendarTimeService, nameof(calendarTimeService));
			m_SessionEvents.SessionEnded += OnSessionEnded;
		}

		public event EventHandler<ValueEventArgs<UserTrafficStatistics[]>> TrafficStatisticsChanged;

		public UserTrafficStatistics[] GetGroupedTrafficStatistics()
		{
			lock (m_Days)
			{
				// The copy is taken under the lock, so callers can read the array while another
				// session's totals are being added.
				return m_Days.Values.ToArray();
			}
		}

		public void Dispose()
		{
			m_SessionEvents.SessionEnded -= OnSessionEnded;
		}

		private void OnSessionEnded(object sender, ValueEventArgs<IVpnConnectionInfo> e)
		{
			// A session that has no info or no statistics adds nothing, and no change event is
			// raised for it.
			var counters = e.Value?.GetStatistics();
			if (counters == null)
			{
				return;
			}

			// The whole session counts toward the day this event is handled. A session that runs
			// past midnight therefore goes to the later day.
			var day = m_CalendarTimeService.GetCurrent().Date;
			lock (m_Days)
			{
				m_Days.TryGetValue(day, out var traffic);
				// A new entry replaces the old one instead of changing it. For example, 100
				// received earlier plus 50 in this session stores Rx 150.
				m_Days[day] = new UserTrafficStatistics(day, (traffic?.Rx ?? 0) + counters.Received, (traffic?.Tx ?? 0) + counters.Sent);
			}

			// Raised outside the lock with a fresh snapshot, so handlers may call back into this
			// service without deadlocking.
			TrafficStatisticsChanged.SafeInvoke(this, new ValueEventArgs<UserTrafficStatistics[]>(GetGroupedTrafficStatistics()));
		}
	}
}
