/*
 * Keeps the single in-progress VPN session in a secure data container under one fixed key. Loading
 * returns the stored value, or default when the key is absent. Saving stamps the current calendar
 * time as EndTime before writing. Resetting overwrites the key with default. The static
 * constructor registers a data-contract codec for VpnSessionInfo before any instance is used.
 */
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Diagnostics;
using Foundation.Common.Security;
using Foundation.Common.Serialization;
using Foundation.Common.Time;
using Suite.Common.Vpn.Statistics;

namespace Suite.Service.Vpn.Statistics
{
	internal sealed class VpnActiveSessionInfoStorage : IVpnActiveSessionInfoStorage
	{
		static VpnActiveSessionInfoStorage()
		{
			BitCodec.RegisterCodec( DataContractCodec.Create< VpnSessionInfo >() );
		}

		public VpnActiveSessionInfoStorage(IDataContainer dataContainer, ICalendarTimeService calendarTimeService)
		{
			Check.NotNull(dataContainer, nameof(dataContainer));
			Check.NotNull(calendarTimeService, nameof(calendarTimeService));
			m_DataContainer = dataContainer;
            m_CalendarTimeService = calendarTimeService;
		}

		public VpnSessionInfo LoadSession()
		{
			return m_DataContainer.ReadSecure<VpnSessionInfo>(VpnStatisticsContainerKeys.ActiveSession, default);
		}

		public void SaveSession(VpnSessionInfo sessionInfo)
		{
			// The with expression writes a copy, so the caller's record keeps its old EndTime.
			// After reload, EndTime is the time of the last save.
			m_DataContainer.TryWriteSecure(VpnStatisticsContainerKeys.ActiveSession, sessionInfo with {EndTime = m_CalendarTimeService.GetCurrent()});
		}

		public void ResetSession()
		{
			m_DataContainer.TryWriteSecure<VpnSessionInfo>(VpnStatisticsContainerKeys.ActiveSession, default);
		}

		private readonly IDataContainer m_DataContainer;
		private readonly ICalendarTimeService m_CalendarTimeService;
	}
}
