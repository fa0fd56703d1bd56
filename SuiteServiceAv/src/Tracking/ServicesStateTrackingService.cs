/*
 * Sends a single snapshot of on-access driver states as an av_services_state tracking event.
 * ServicesStateEvent is a plain data carrier whose flags serialize under the JSON names set on its
 * properties. ServicesStateTrackingService builds that event on a thread-pool task started from
 * Initialize, so Initialize returns without waiting for the state provider. The flags are read
 * once per Initialize call and never refreshed.
 */
using Calvotor.Common;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Tracking;
using Foundation.Tracking.Declarative;
using Foundation.Interop.Service;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Suite.Service.Av.Tracking
{
	[EventMetadata("av_services_state")]
	public class ServicesStateEvent
	{
		private bool _onAccessMiniFilterDriverRunning;

		private bool _onAccessSecurityDriverRunning;

		private bool _onAccessManagerDriverRunning;

		/// <summary>
		/// The JsonProperty names set the serialized field names, so renaming the C# property
		/// leaves the reported key unchanged.
		/// </summary>
		[JsonProperty("on_access_minifilter_driver_running")]
		public bool OnAccessMiniFilterDriverRunning
		{
			get
			{
				return _onAccessMiniFilterDriverRunning;
			}
			set
			{
				_onAccessMiniFilterDriverRunning = value;
			}
		}

		[JsonProperty("on_access_security_driver_running")]
		public bool OnAccessSecurityDriverRunning
		{
			get
			{
				return _onAccessSecurityDriverRunning;
			}
			set
			{
				_onAccessSecurityDriverRunning = value;
			}
		}

		[JsonProperty("on_access_manager_driver_running")]
		public bool OnAccessManagerDriverRunning
		{
			get
			{
				return _onAccessManagerDriverRunning;
			}
			set
			{
				_onAccessManagerDriverRunning = value;
			}
		}

		public ServicesStateEvent()
		{
			j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN();
		}
	}

	internal sealed class ServicesStateTrackingService : IContainerScopeService
	{
		private readonly IMetaEventTracker _eventTracker;

		private readonly IServicesDetailedStateProvider _serviceStateProvider;

		public ServicesStateTrackingService(IServicesDetailedStateProvider serviceStateProvider, IMetaEventTracker eventTracker)
		{
			j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN();
			_serviceStateProvider = Check.NotNull(serviceStateProvider, SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(1976194830 ^ 1976195670));
			_eventTracker = Check.NotNull(eventTracker, SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(35699438 ^ 35698228));
		}

		public void Initialize()
		{
			// The returned task is discarded, so an exception thrown by the provider or the
			// tracker stays on that task and never reaches the caller of Initialize.
			Task.Run(() => TrackServicesState());
		}

		private void TrackServicesState()
		{
			ServicesStateEvent servicesStateEvent = new ServicesStateEvent();
			// A flag is true only for ServiceState.Running; any other state value gives false.
			servicesStateEvent.OnAccessMiniFilterDriverRunning = (_serviceStateProvider.OnAccessMiniFilterDriverState == ServiceState.Running);
			servicesStateEvent.OnAccessSecurityDriverRunning = (_serviceStateProvider.OnAccessSecurityDriverState == ServiceState.Running);
			_eventTracker.Track(servicesStateEvent, null);
		}
	}
}
